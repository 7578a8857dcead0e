/*
 * Tests startup. The controller shows the welcome window with menus disabled and writes the prefs
 * file tagged with its version. The About dialog shows that version. A full program run under mono
 * with a temporary home opens a start file, then exits cleanly when its host window is closed.
 * Version strings compare part by part as numbers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Preferences;
using Configuration;
using Controls;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Native import used only to post a message to the child process's host window.
    /// </summary>
    [DllImport("libuser32.so")]
    static extern IntPtr PostMessage(IntPtr window, int message, int wParam, int lParam);

    [Fact]
    public void ControllerStartsTheWelcomeWindowAndWritesThePrefsFile()
    {
        using (Viewer viewer = new Viewer())
        {
            Assert.True(viewer.View.Visible);
            Assert.Equal("Belvatia Viewer", viewer.Title);
            Assert.True(((Panel)Viewer.Field(viewer.View, "welcomePanel")).Visible);
            Assert.False(viewer.View.AreMenusEnabled());
            // Other tests reach menus by position, so they rely on this order: File, Edit, View,
            // Help.
            Assert.Equal(new[] { "&File", "&Edit", "&View", "&Help" }, viewer.View.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));

            Preferences2 saved = new Preferences2();
            saved.CurrentVersion = viewer.Controller.Version;
            Assert.True(saved.Load(viewer.Controller.preferencesPath));
            Assert.Equal(viewer.Controller.Version, saved.FileVersion);
        }
    }

    [Fact]
    public void AboutDialogShowsTheControllersVersion()
    {
        using (Viewer viewer = new Viewer())
        using (AboutDialog about = new AboutDialog(viewer.Controller))
        {
            about.Show();
            Assert.Equal("v" + viewer.Controller.Version, about.Controls.Cast<Control>().First(c => c.Name == "lblVersion").Text);
        }
    }

    /// <summary>
    /// The program as a user starts it: the start file reaches the host window as a posted message
    /// and opens, and closing the host window ends the process with the prefs file written.
    /// </summary>
    [Fact]
    public void ProgramOpensTheStartFileAndEndsWhenClosed()
    {
        // A fresh home folder keeps the child's prefs and registry files apart from the user's and
        // from other tests.
        string home = Path.Combine(Path.GetTempPath(), "belvatia-home-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        // The assembly is started under mono with /local and the sample path as the start file.
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(AppController).Assembly.Location + "\" /local \"" + Viewer.Sample + "\"");
        start.UseShellExecute = false;
        start.EnvironmentVariables["HOME"] = home;
        start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
        string prefs = Path.Combine(home, "Belvatia Viewer/prefs.xml");
        string values = Path.Combine(home, ".mono/registry/CurrentUser/software/belvatia/belvatia viewer/1.0.0/values.xml");
        using (Process process = Process.Start(start))
        {
            try
            {
                // The prefs file naming the sample shows that the start file opened. The registry
                // values file carries the host window handle.
                Assert.True(Viewer.Pump(() => File.Exists(prefs) && File.ReadAllText(prefs).Contains(Viewer.Sample) && File.Exists(values)));
                // Takes the integer stored under the name "handle" in the values file.
                int handle = int.Parse(Regex.Match(File.ReadAllText(values), "name=\"handle\"\\s+type=\"int\">([0-9]+)<").Groups[1].Value);
                // After the post, the process must exit within ten seconds with code 0 and delete
                // its registry values.
                PostMessage(new IntPtr(handle), 0x10, 0, 0);
                Assert.True(process.WaitForExit(10000));
                Assert.Equal(0, process.ExitCode);
                Assert.False(File.Exists(values));
            }
            finally
            {
                // Kills a child that is still running so a failed assertion leaves no process
                // behind, then removes the temporary home.
                if (!process.HasExited) process.Kill();
                Directory.Delete(home, true);
            }
        }
    }

    [Fact]
    public void VersionsCompareByNumberPartByPart()
    {
        VersionComparer comparer = new VersionComparer();
        // Parts compare as numbers, not text: 9 < 10 makes 1.9 older than 1.10.
        Assert.Equal(-1, comparer.Compare(new[] { "1.9", "" }, new[] { "1.10", "" }));
        // A missing part counts as equal to zero, so 1.0 equals 1, while 2.0.1 is newer than 2.0.
        Assert.Equal(0, comparer.Compare(new[] { "1.0", "" }, new[] { "1", "" }));
        Assert.Equal(1, comparer.Compare(new[] { "2.0.1", "" }, new[] { "2.0", "" }));
        Assert.Equal(-1, Preferences2.CompareVersions("0.9", "1.0.0"));
    }
}
