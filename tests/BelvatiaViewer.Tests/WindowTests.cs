/*
 * Tests the side windows. It covers the map's current point, highlight and trail, including
 * clearing the trail and how project coordinates map to the window. It also covers View menu
 * toggles staying in step with the windows, and Arrange saving its layout into the prefs file and
 * restoring it. Input is blocked during a page transition, and the host toolbar form follows and
 * owns the view.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Configuration;
using Layout;
using Xunit;

public class WindowTests
{
    const string FountainSquare = "37774000N122419000W";
    const string NorthGate = "37774500N122419000W";

    [Fact]
    public void TheMapMarksTheCurrentPointHighlightsTargetsAndKeepsATrail()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            App.Preferences.MapForm map = viewer.Controller.mapForm;
            Assert.Equal(FountainSquare, map.current);
            viewer.Controller.SetMapHighlight(NorthGate);
            Assert.Equal(NorthGate, map.highlight);
            // A name with no matching point clears the highlight to "" instead of keeping the old
            // one.
            viewer.Controller.SetMapHighlight("12345678N123456789E");
            Assert.Equal("", map.highlight);

            viewer.Click(0f, 0f);
            Assert.True(viewer.Shows("Belvatia Viewer - North Gate - North"));
            Assert.Equal(NorthGate, map.current);
            // The trail lists visited points oldest first. The second Edit item empties it.
            Assert.Equal(new object[] { FountainSquare, NorthGate }, map.history.ToArray());
            viewer.View.Menu.MenuItems[1].MenuItems[1].PerformClick();
            Assert.Empty(map.history);

            // Both positions share X. North has the smaller project Y and lands higher in the
            // window, so ToWindow keeps the Y order.
            PointF south = map.ToWindow(new PointF(-122419000f, -37774000f));
            PointF north = map.ToWindow(new PointF(-122419000f, -37774500f));
            Assert.True(north.Y < south.Y);
            Assert.Equal(north.X, south.X);
        }
    }

    [Fact]
    public void TheViewMenuShowsAndHidesTheSideWindows()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            // Each menu click shows its window and checks the item.
            viewer.View.mapWindowMenu.PerformClick();
            viewer.View.commentWindowMenu.PerformClick();
            Assert.True(viewer.Controller.mapForm.Visible && viewer.View.mapWindowMenu.Checked);
            Assert.True(viewer.Controller.commentForm.Visible && viewer.View.commentWindowMenu.Checked);

            // Closing a window from the form itself also unchecks its menu item.
            viewer.Controller.mapForm.Close();
            viewer.Controller.commentForm.Close();
            Assert.False(viewer.Controller.mapForm.Visible || viewer.View.mapWindowMenu.Checked);
            Assert.False(viewer.Controller.commentForm.Visible || viewer.View.commentWindowMenu.Checked);
        }
    }

    [Fact]
    public void ArrangeLaysTheWindowsOutAndKeepsTheLayoutForTheAspectRatio()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            // The first item of the first View submenu arranges the windows.
            viewer.View.Menu.MenuItems[2].MenuItems[0].MenuItems[0].PerformClick();
            Assert.True(viewer.Controller.mapForm.Visible && viewer.Controller.commentForm.Visible);
            // The map sits against the view's right edge, and the comment window shares its left
            // edge.
            Assert.Equal(viewer.View.Right, viewer.Controller.mapForm.Left);
            Assert.Equal(viewer.Controller.mapForm.Left, viewer.Controller.commentForm.Left);

            Preferences2 saved = new Preferences2();
            saved.CurrentVersion = viewer.Controller.Version;
            Assert.True(saved.Load(viewer.Controller.preferencesPath));
            // Arrange stored the layout in the Secondary slot and left Primary null.
            Assert.Null(saved.MapWindow.Primary);
            Assert.Equal(viewer.Controller.mapForm.Left, saved.MapWindow.Secondary.X);

            Rectangle arranged = viewer.Controller.mapForm.Bounds;
            viewer.Controller.mapForm.Bounds = new Rectangle(5, 5, 200, 200);
            // Reapplying 3:2 moves the map back from the test's bounds to the arranged ones.
            // Applying 4:3 leaves them as arranged.
            viewer.Controller.ApplyLayout(AspectRatio.Ratio3By2);
            Assert.Equal(arranged, viewer.Controller.mapForm.Bounds);
            viewer.Controller.ApplyLayout(AspectRatio.Ratio4By3);
            Assert.Equal(arranged, viewer.Controller.mapForm.Bounds);
        }
    }

    [Fact]
    public void WindowsRefuseInputWhileAPageLoads()
    {
        using (Viewer viewer = new Viewer())
        {
            viewer.Open();
            Assert.True(viewer.View.IsInteractive() && viewer.Controller.commentForm.IsInteractive());
            viewer.Controller.preferences.TransTime = 1f;
            // ApplySettings passes the 1 s transition to the view, long enough to observe the
            // loading state.
            viewer.Controller.ApplySettings();
            viewer.Click(0f, 0f);
            // While the page loads, both windows refuse input. The next click is dropped, so the
            // title stays at North instead of turning East.
            Assert.False(viewer.View.IsInteractive() || viewer.Controller.commentForm.IsInteractive());
            viewer.Click(0.9f, 0f);
            Assert.True(viewer.Shows("Belvatia Viewer - North Gate - North"));
            Assert.True(viewer.Controller.commentForm.IsInteractive());
            // Suspending the view also turns off its hotspot display.
            viewer.View.SetSuspended(true);
            Assert.False((bool)Viewer.Field(viewer.View.glViewport, "showHotspots"));
        }
    }

    [Fact]
    public void TheHostWindowFollowsTheViewer()
    {
        using (Viewer viewer = new Viewer())
        {
            // Moving the view moves the toolbar form to the same place. The form matches the
            // view's width and owns it.
            viewer.View.Location = new Point(40, 60);
            Assert.Equal(new Point(40, 60), viewer.Controller.toolbarForm.Location);
            Assert.Equal(viewer.View.Width, viewer.Controller.toolbarForm.Width);
            Assert.Same(viewer.Controller.toolbarForm, viewer.View.Owner);
        }
    }
}
