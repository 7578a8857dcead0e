/*
 * Tests Preferences2 and the options dialog. It covers a round trip of every setting through the
 * prefs XML, the reset applied when a newer program version loads an older file, and the refusal
 * of a file that lacks a setting. It also checks the order and limits of the recent lists, and
 * that the Help items and welcome buttons each open a link, which the Viewer helper collects in
 * Links.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Preferences;
using Configuration;
using Spots;
using Xunit;

public class PreferencesTests
{
    [Fact]
    public void OptionsAreSavedAppliedAndTrimTheRecentMenu()
    {
        using (Viewer viewer = new Viewer())
        {
            // Opening adds the sample to the recent files. Re-adding it after the older entry
            // moves it back to the front, so the list is sample then older.bvp.
            viewer.Open();
            viewer.Controller.preferences.AddRecentFile("/elsewhere/older.bvp");
            viewer.Controller.preferences.AddRecentFile(Viewer.Sample);
            viewer.Controller.preferences.TransTime = 1.2f;
            PreferencesForm options = new PreferencesForm(viewer.Controller);
            options.Show();
            // The box shows tenths of a second: 1.2 s appears as 12, and setting 7 saves 0.7 s.
            Assert.Equal(12, options.transTimeBox.Value);
            // Index 3 is the starting choice. Index 1 is saved as AutoSaveMode.OnQuit, as checked
            // below.
            Assert.Equal(3, options.clearCacheBox.SelectedIndex);
            options.transTimeBox.Value = 7;
            options.linesCheck.Checked = true;
            options.clearCacheBox.SelectedIndex = 1;
            // A limit of one trims the list to the sample alone. The recent menu then holds three
            // items: item 0 (which clears the list, see ProjectTests), item 1, and the single file
            // entry.
            options.recentFilesBox.Value = 1;
            options.SaveSettings();
            options.Dispose();

            // The new time reaches the view's private field at once, without reopening the
            // project.
            Assert.Equal(0.7f, (float)Viewer.Field(viewer.View, "transitionTime"));
            MenuItem recent = viewer.View.Menu.MenuItems[0].MenuItems[2];
            Assert.Equal(3, recent.MenuItems.Count);
            Preferences2 saved = new Preferences2();
            // Matching the controller's version makes Load read the file as current, without the
            // upgrade reset shown in EverySettingSurvivesASaveAndLoad.
            saved.CurrentVersion = viewer.Controller.Version;
            Assert.True(saved.Load(viewer.Controller.preferencesPath));
            Assert.Equal(0.7f, saved.TransTime);
            Assert.True(saved.LinesOn);
            Assert.Same(AutoSaveMode.OnQuit, saved.ClearCache);
            Assert.Equal(new object[] { Viewer.Sample }, saved.RecentFiles.ToArray());
        }
    }

    [Fact]
    public void HelpItemsAndWelcomeButtonsOpenTheirLinks()
    {
        using (Viewer viewer = new Viewer())
        {
            MenuItem help = viewer.View.Menu.MenuItems[3];
            // Four help items and the two welcome buttons give the six links compared below. Order
            // is ignored, and Pump waits until all six have been recorded.
            foreach (int item in new[] { 0, 1, 3, 4 })
                help.MenuItems[item].PerformClick();
            Panel welcome = (Panel)Viewer.Field(viewer.View, "welcomePanel");
            welcome.Controls.OfType<Button>().First(b => b.Name == "cmdLearn").PerformClick();
            welcome.Controls.OfType<Button>().First(b => b.Name == "cmdSupport").PerformClick();
            Assert.True(Viewer.Pump(() => viewer.Links.Length == 6));
            Assert.Equal(new[] {
                "http://www.viewer-vendor.example/support/help/mv_win/mv_win_help.html",
                "http://www.viewer-vendor.example/feedback.php",
                "http://www.viewer-vendor.example/product.html",
                "http://www.viewer-vendor.example/support.html",
                "http://www.viewer-vendor.example/product.html",
                "http://www.viewer-vendor.example/support.html" }.OrderBy(l => l), viewer.Links.OrderBy(l => l));
        }
    }

    /// <summary>
    /// Load returns true even when the file and its folder don't exist yet, as the first call in
    /// EverySettingSurvivesASaveAndLoad shows with a fresh temp directory.
    /// </summary>
    static Preferences2 Fresh(string path, string version)
    {
        Preferences2 preferences = new Preferences2();
        preferences.CurrentVersion = version;
        Assert.True(preferences.Load(path));
        return preferences;
    }

    [Fact]
    public void EverySettingSurvivesASaveAndLoad()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "prefs.xml");
        Preferences2 preferences = Fresh(path, "1.0.0");
        preferences.LinesOn = true;
        preferences.BackgroundOn = false;
        preferences.TransTime = 2.25f;
        preferences.ClearCache = AutoSaveMode.OnProjectClose;
        preferences.LowBitDepth = true;
        preferences.LowDithering = true;
        preferences.VSync = false;
        preferences.ShowStartupScreen = false;
        preferences.CheckUpdate = false;
        preferences.SmartCache = false;
        preferences.MaxRecentFiles = 7;
        preferences.MaxRecentUrls = 3;
        preferences.AddRecentFile("/a.bvp");
        preferences.AddRecentFile("/b.bvp");
        preferences.AddRecentUrl("http://127.0.0.1/c.bvp");
        preferences.BrowserWindow.Primary = new WindowBounds { X = 1, Y = 2, Width = 300, Height = 200 };
        Assert.True(preferences.Save(path));

        Preferences2 loaded = Fresh(path, "1.0.0");
        Assert.True(loaded.LinesOn && loaded.LowBitDepth && loaded.LowDithering);
        Assert.False(loaded.BackgroundOn || loaded.VSync || loaded.ShowStartupScreen || loaded.CheckUpdate || loaded.SmartCache);
        Assert.Equal(2.25f, loaded.TransTime);
        Assert.Same(AutoSaveMode.OnProjectClose, loaded.ClearCache);
        Assert.Equal(7, loaded.MaxRecentFiles);
        Assert.Equal(3, loaded.MaxRecentUrls);
        // AddRecentFile puts the newest first: "/a" and then "/b" read back as "/b", "/a".
        Assert.Equal(new object[] { "/b.bvp", "/a.bvp" }, loaded.RecentFiles.ToArray());
        Assert.Equal(new object[] { "http://127.0.0.1/c.bvp" }, loaded.RecentUrls.ToArray());
        Assert.Equal(300, loaded.BrowserWindow.Primary.Width);
        // A window slot that was never set is saved and loaded as null.
        Assert.Null(loaded.BrowserWindow.Secondary);

        // Loading a 1.0.0 file as version 2.0 resets settings: FileVersion becomes 2.0,
        // ShowStartupScreen goes back to true and TransTime to 1.5. The file is rewritten with the
        // new version number.
        Preferences2 newer = Fresh(path, "2.0");
        Assert.Equal("2.0", newer.FileVersion);
        Assert.True(newer.ShowStartupScreen);
        Assert.Equal(1.5f, newer.TransTime);
        Assert.Contains("<versionnumber value=\"2.0\"", File.ReadAllText(path));

        // After the reset the file holds vsync as True. Removing that element makes Load return
        // false, since the file then lacks a setting.
        File.WriteAllText(path, File.ReadAllText(path).Replace("<vsync value=\"True\" />", ""));
        Preferences2 broken = new Preferences2();
        broken.CurrentVersion = "2.0";
        Assert.False(broken.Load(path));
    }

    [Fact]
    public void RecentListsKeepTheNewestFirstWithinTheirLimit()
    {
        Preferences2 preferences = new Preferences2();
        preferences.MaxRecentFiles = 2;
        preferences.AddRecentFile("/a");
        preferences.AddRecentFile("/b");
        // Re-adding "/a" moves it to the front instead of adding a duplicate.
        preferences.AddRecentFile("/a");
        Assert.Equal(new object[] { "/a", "/b" }, preferences.RecentFiles.ToArray());
        // With a limit of 2, adding "/c" drops the oldest entry, "/b".
        preferences.AddRecentFile("/c");
        Assert.Equal(new object[] { "/c", "/a" }, preferences.RecentFiles.ToArray());
        // With a limit of 0 no URL is kept at all.
        preferences.MaxRecentUrls = 0;
        preferences.AddRecentUrl("http://127.0.0.1/x");
        Assert.Empty(preferences.RecentUrls);
    }
}
