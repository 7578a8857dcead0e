/*
 * Tests opening the sample project and moving through it: the startup view, the recent menu,
 * centre and edge clicks, arrow keys, hotspots, FollowLink, the startup point, project facts, and
 * closing and reopening. It checks the ProjectManager.Load messages on altered archives built by
 * Variant, and that a failed load leaves the open project in place. Point files, project documents
 * and records must keep their values through a save and load under a culture that writes decimal
 * commas. It also checks image decoding into square pixel pages.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Configuration;
using Controls;
using Layout;
using Mapping.Documents;
using Navigation;
using Spots;
using Xunit;

public class ProjectTests
{
    /// <summary>
    /// Point names serve as archive entry names and as keys for FindNode, FollowLink,
    /// GetRecordByName and the startup point.
    /// </summary>
    const string FountainSquare = "37774000N122419000W";
    const string EastGarden = "37774500N122418500W";

    [Fact]
    public void OpeningAProjectShowsItsStartupViewAndAddsItToTheRecentMenu()
    {
        using (Viewer viewer = new Viewer())
        {
            // The hidden view gets its window while the welcome panel shows (its canvas paints).
            Viewer.Pump(() => viewer.View.glViewport.IsHandleCreated);
            viewer.Open();
            Assert.Equal("Belvatia Viewer - Fountain Square - North", viewer.Title);
            Assert.Equal("The fountain, with the north gate behind it.", viewer.Comment);
            Assert.True(viewer.View.AreMenusEnabled());
            Assert.True(viewer.View.glViewport.Visible);
            Assert.True(viewer.View.glViewport.HasHardwareSupport());
            // Real clicks reach the canvas only when its window lies in the view's, below the menu bar.
            Control canvas = (Control)Viewer.Field(viewer.View.glViewport, "Canvas");
            Assert.True(Viewer.Pump(() => viewer.View.glViewport.PointToScreen(Point.Empty).Y > 0));
            // The canvas must start at the viewport's screen origin, not be offset inside it.
            Assert.Equal(viewer.View.glViewport.PointToScreen(Point.Empty), canvas.PointToScreen(Point.Empty));
            Assert.Equal(Viewer.Sample, viewer.Controller.preferences.RecentFiles[0]);
            MenuItem recent = viewer.View.Menu.MenuItems[0].MenuItems[2];
            // The first file entry sits at menu index 2, and its access-key prefix counts from 1.
            Assert.Equal("&1 - " + Viewer.Sample, recent.MenuItems[2].Text);
        }
    }

    [Fact]
    public void ForwardClicksTurnsAndKeysWalkThroughTheProject()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            // A centre click steps forward from North to the North Gate.
            viewer.Click(0f, 0f);
            Assert.True(viewer.Shows("Belvatia Viewer - North Gate - North"));
            // A click near the right edge turns in place: North becomes East.
            viewer.Click(0.9f, 0f);
            Assert.True(viewer.Shows("Belvatia Viewer - North Gate - East"));
            // Keys go straight to the controller's handler: Up steps forward, Left turns from East
            // back to North.
            viewer.Controller.HandleKeyDown(viewer.View, new KeyEventArgs(Keys.Up));
            Assert.True(viewer.Shows("Belvatia Viewer - East Garden - East"));
            Assert.Equal("Tulips.", viewer.Comment);
            viewer.Controller.HandleKeyDown(viewer.View, new KeyEventArgs(Keys.Left));
            Assert.True(viewer.Shows("Belvatia Viewer - East Garden - North"));
        }
    }

    [Fact]
    public void HotspotsShowCommentsJumpToPointsAndOpenLinks()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            // (-0.45, -0.45) lies inside the North hotspot rectangle -0.6..-0.3 read back in
            // PointAndProjectFilesKeepTheirValuesThroughASaveAndLoad. The comment keeps its CRLF
            // line break.
            viewer.Click(-0.45f, -0.45f);
            Assert.Equal("Belvatia Viewer - Fountain Square - Fountain detail", viewer.Title);
            Assert.Equal("Carved in 1890.\r\nRestored in 1990.", viewer.Comment);

            viewer.Click(0f, 0.45f);
            // A link hotspot records its URL in viewer.Links instead of changing the view.
            Assert.Equal(new[] { "http://www.example.com/fountain.html" }, viewer.Links);

            viewer.Click(0.45f, -0.45f);
            Assert.True(viewer.Shows("Belvatia Viewer - East Garden - North"));
        }
    }

    [Fact]
    public void AViewWithoutATargetCannotStepForward()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            // Switches straight to the East view, which has no forward target, so the centre click
            // below must leave the title at East.
            viewer.View.SetDocumentAndLayer(viewer.Controller.FindNode(FountainSquare), Direction.East);
            Assert.Equal("Belvatia Viewer - Fountain Square - East", viewer.Title);
            viewer.Click(0f, 0f);
            viewer.View.GoToStartupPoint();
            Assert.False(Viewer.Pump(() => viewer.Title != "Belvatia Viewer - Fountain Square - East"));
        }
    }

    [Fact]
    public void StartupPointInfoCloseAndRecentReopen()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            // The spot type selects the view shown at the target point, here West.
            viewer.Controller.FollowLink(EastGarden, Spots.SpotType.PointSpotWest);
            Assert.True(viewer.Shows("Belvatia Viewer - East Garden - West"));
            viewer.Controller.GoToStartupPoint();
            // Checked without waiting, so the jump to the startup view takes effect at once.
            Assert.Equal("Belvatia Viewer - Fountain Square - North", viewer.Title);

            string facts = viewer.Controller.projectInfo.GetFacts();
            Assert.Contains("Name: Sample Walk", facts);
            Assert.Contains("Points: 3", facts);
            Assert.Contains("File version: 1.0", facts);
            Assert.Contains("Aspect ratio: 1.5", facts);

            // Called as an event handler, with the view as sender.
            viewer.View.CloseDocument(viewer.View, EventArgs.Empty);
            Assert.Null(viewer.Controller.projectManager.GetCurrentProject());
            Assert.False(viewer.View.AreMenusEnabled());
            Assert.Equal("Belvatia Viewer", viewer.Title);
            Assert.True(((Panel)Viewer.Field(viewer.View, "welcomePanel")).Visible);

            MenuItem recent = viewer.View.Menu.MenuItems[0].MenuItems[2];
            // Item 2, the file entry, reopens the project at its startup view.
            recent.MenuItems[2].PerformClick();
            Assert.Equal("Belvatia Viewer - Fountain Square - North", viewer.Title);

            // Item 0 clears RecentFiles, and the prefs file is rewritten at once without the
            // sample path.
            recent.MenuItems[0].PerformClick();
            Assert.Empty(viewer.Controller.preferences.RecentFiles);
            Assert.DoesNotContain(Viewer.Sample, File.ReadAllText(viewer.Controller.preferencesPath));
        }
    }

    /// <summary>A copy of the sample archive with one entry replaced or renamed.</summary>
    static string Variant(string folder, string entry, string xml, string rename)
    {
        // The sample is loaded into memory, and SetPath below redirects the save, so the sample
        // file itself is never changed.
        ResourceArchive archive = new ResourceArchive(Viewer.Sample);
        archive.LoadArchive();
        // When both are given, the old entry survives under the new name and the XML goes in under
        // the old name, so the archive holds both. The last load in
        // FilesThatAreNotProjectsAreRefusedAndTheOpenProjectStays depends on this.
        if (rename != null) archive.RenameEntry(entry, rename);
        if (xml != null)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(xml);
            archive.PutEntry(data, data.Length, entry);
        }
        // A GUID name keeps variants in the shared folder from overwriting each other.
        string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".bvp");
        archive.SetPath(path);
        Assert.True(archive.Save());
        return path;
    }

    static string ProjectXml(string version)
    {
        ResourceArchive archive = new ResourceArchive(Viewer.Sample);
        archive.LoadArchive();
        int length;
        // FindFlyData returns the project XML. Only the version element changes, e.g. 1.0 becomes
        // 2.0 or 0.9.
        return System.Text.Encoding.UTF8.GetString(archive.FindFlyData(out length)).Replace("<version>1.0</version>", "<version>" + version + "</version>");
    }

    [Fact]
    public void FilesThatAreNotProjectsAreRefusedAndTheOpenProjectStays()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            App.Preferences.ProjectManager manager = viewer.Controller.projectManager;
            object open = manager.GetCurrentProject();

            // Both a missing file and a file that isn't an archive, the prefs XML, give the same
            // "could not be read" message.
            Assert.Contains("could not be read", manager.Load(Path.Combine(viewer.Folder, "missing.bvp")));
            Assert.Contains("could not be read", manager.Load(viewer.Controller.preferencesPath));
            Assert.Contains("is not a Belvatia project", manager.Load(Variant(viewer.Folder, "sample.flys", "<point><filetype>flyfile</filetype></point>", null)));
            Assert.Contains("newer version", manager.Load(Variant(viewer.Folder, "sample.flys", ProjectXml("2.0"), null)));
            // Renames the startup point's record to a name that matches no point, so the project's
            // startup point has no record.
            Assert.Contains("has no startup point", manager.Load(Variant(viewer.Folder, "sample.flys", ProjectXml("1.0").Replace("<name>" + FountainSquare, "<name>" + EastGarden + "X"), null)));
            // Renaming East Garden's entry leaves its record without a point file.
            Assert.Contains("lacks the file of point " + EastGarden, manager.Load(Variant(viewer.Folder, EastGarden, null, "elsewhere")));
            // None of the refused loads replaced the project that was already open.
            Assert.Same(open, manager.GetCurrentProject());

            // A null result means success: an older version 0.9 is accepted.
            Assert.Null(manager.Load(Variant(viewer.Folder, "sample.flys", ProjectXml("0.9"), null)));
            // An entry whose name is shorter than ".flys" comes before the project document.
            Assert.Null(manager.Load(Variant(viewer.Folder, "sample.flys", ProjectXml("1.0"), "p")));
        }
    }

    [Fact]
    public void PointAndProjectFilesKeepTheirValuesThroughASaveAndLoad()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // de-DE writes 1,5 for 1.5, so these round trips pass only if values such as -0.6 and 2.25
        // are written and parsed independent of the current culture.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            ResourceArchive archive = new ResourceArchive(Viewer.Sample);
            archive.LoadArchive();
            int length;
            byte[] data = archive.FindEntry(FountainSquare, out length);
            FlyFile point = new FlyFile(), pointCopy = new FlyFile();
            // Load and Serialize pass the byte count by ref along with the buffer.
            Assert.True(point.Load(null, data, ref length));
            Assert.True(point.SetViewName("Hedge", Direction.West));
            data = point.Serialize(null, ref length);
            Assert.True(pointCopy.Load(null, data, ref length));
            Assert.Equal("Hedge", pointCopy.GetViewName(Direction.West));
            // The South view, never renamed, keeps its name through the round trip.
            Assert.Equal("South", pointCopy.GetViewName(Direction.South));
            HotSpot spot = pointCopy.GetHotSpots(Direction.North)[0];
            Assert.Equal(new[] { -0.6f, -0.6f, -0.3f, -0.3f }, new[] { spot.Left, spot.Top, spot.Right, spot.Bottom });

            ProjectDocument project = new ProjectDocument(), projectCopy = new ProjectDocument();
            data = archive.FindFlyData(out length);
            Assert.True(project.Load(null, data, ref length));
            project.SetDefault(EastGarden, Direction.West);
            project.SetAspectRatio(AspectRatio.Ratio4By3);
            project.GetRecordByName(EastGarden).SetDescription("rose garden");
            data = project.Save(null, ref length);
            Assert.True(projectCopy.Load(null, data, ref length));
            Assert.True(projectCopy.GetGpsEnabled());
            HitBox box = projectCopy.GetBackground();
            // The background rectangle is stored with large negative coordinates that must come
            // back exactly as floats.
            Assert.Equal(new[] { -122419500f, -37775000f, -122418000f, -37773500f }, new[] { box.Left, box.Top, box.Right, box.Bottom });
            Assert.Same(Direction.West, projectCopy.GetDefaultDirection());
            Assert.Same(AspectRatio.Ratio4By3, projectCopy.GetAspectRatio());
            ProjectRecord garden = projectCopy.GetRecordByName(EastGarden);
            Assert.Equal("rose garden", garden.GetDescription());
            Assert.Same(Direction.East, garden.GetDirection(Direction.East));

            // "b" and "f" come second in their arrays and are read back for East, so East is the
            // second slot of both value arrays. The '%' in the comment checks that it survives
            // serialization.
            ProjectRecord record = new ProjectRecord("", new[] { "a", "b", "c", "d" }, "", new[] { "e", "f", "g", "h" }, 1f, "a 100% note", "");
            // SetValue replaces the West value given in the constructor.
            record.SetValue(Direction.West, "w");
            ProjectRecord recordCopy = new ProjectRecord();
            recordCopy.Deserialize(record.Serialize());
            Assert.Equal("b", recordCopy.GetValue(Direction.East));
            Assert.Equal("w", recordCopy.GetValue(Direction.West));
            Assert.Equal("f", recordCopy.GetAltValue(Direction.East));
            Assert.Equal("a 100% note", recordCopy.GetComment());
            Assert.Same(Direction.North, recordCopy.GetDirection(Direction.North));
        }
        finally
        {
            // Restores the thread's culture so later tests on this thread run as before.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ImagesDecodeToSquarePagesOfEitherDepth()
    {
        byte[] png = File.ReadAllBytes(Path.Combine(Viewer.Repo, "App/Preferences/Images/logo.png"));
        byte[] pixels;
        ImageDecoder decoder = new ImageDecoder();
        // Pages are square: 64×64 at 32 bits is 64*64*4 = 16384 bytes, and at 16 bits 64*64*2 =
        // 8192 bytes.
        Assert.True(decoder.Decode(png, "logo.png", out pixels, 64, 32));
        Assert.Equal(64 * 64 * 4, pixels.Length);
        // The logo's first pixel is all ones in both depths: four 255 bytes, or two 0xFF bytes.
        Assert.Equal(new byte[] { 255, 255, 255, 255 }, pixels.Take(4));
        Assert.True(decoder.Decode(png, "logo.png", out pixels, 64, 16));
        Assert.Equal(64 * 64 * 2, pixels.Length);
        Assert.Equal(new byte[] { 0xFF, 0xFF }, pixels.Take(2));
        // Undecodable data and a missing file both give false instead of throwing.
        Assert.False(decoder.Decode(new byte[] { 1, 2, 3 }, "broken", out pixels, 64, 32));
        Assert.False(decoder.DecodeFile(Path.Combine(Viewer.Repo, "no-such.png"), out pixels, 64, 32));
    }
}
