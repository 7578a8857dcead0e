/*
 * xUnit tests of the viewer's controls, line-ending helpers and shared enumeration values. Each
 * test builds its control, passes a non-public handler's name and event arguments to Viewer.Call
 * so the handler runs without real input, and asserts on the results. Behaviour that happens
 * later, such as the tooltip fading or the hover, is awaited by passing Viewer.Pump a condition
 * that must become true.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Controls;
using Layout;
using Navigation;
using Spots;
using Xunit;

public class ControlsTests
{
    [Fact]
    public void CounterTakesDigitsWithinItsRangeFromTextAndArrows()
    {
        using (CounterUpDown counter = new CounterUpDown())
        {
            counter.Minimum = 1;
            counter.Maximum = 10;
            counter.Value = 5;
            TextBox box = counter.Controls.OfType<TextBox>().First();
            KeyPressEventArgs letter = new KeyPressEventArgs('x');
            KeyPressEventArgs digit = new KeyPressEventArgs('7');
            // HandleTextKeyPress marks a letter as handled, which keeps it out of the box, and
            // leaves a digit unhandled.
            Viewer.Call(counter, "HandleTextKeyPress", box, letter);
            Viewer.Call(counter, "HandleTextKeyPress", box, digit);
            Assert.True(letter.Handled);
            Assert.False(digit.Handled);

            box.Text = "8";
            Viewer.Call(counter, "HandleTextKeyDown", box, new KeyEventArgs(Keys.Enter));
            Assert.Equal(8, counter.Value);
            // 80 is above Maximum 10, so leaving the box keeps the previous value 8 rather than
            // clamping it to 10.
            box.Text = "80";
            Viewer.Call(counter, "HandleTextLeave", box, EventArgs.Empty);
            Assert.Equal(8, counter.Value);
            box.Text = "3";
            Viewer.Call(counter, "HandleTextLeave", box, EventArgs.Empty);
            Assert.Equal(3, counter.Value);

            VScrollBar arrows = counter.Controls.OfType<VScrollBar>().First();
            // SmallDecrement comes from the scroll bar's up arrow and raises the counter from 3 to
            // 4. Each SmallIncrement lowers it by one, so three of them take 4 to 1, and the box
            // text follows the value.
            Viewer.Call(counter, "HandleScroll", arrows, new ScrollEventArgs(ScrollEventType.SmallDecrement, 0));
            Assert.Equal(4, counter.Value);
            Viewer.Call(counter, "HandleScroll", arrows, new ScrollEventArgs(ScrollEventType.SmallIncrement, 0));
            Viewer.Call(counter, "HandleScroll", arrows, new ScrollEventArgs(ScrollEventType.SmallIncrement, 0));
            Viewer.Call(counter, "HandleScroll", arrows, new ScrollEventArgs(ScrollEventType.SmallIncrement, 0));
            Assert.Equal(1, counter.Value);
            Assert.Equal("1", box.Text);
        }
    }

    [Fact]
    public void ComboBoxReportsDropDownCommitAndCancel()
    {
        using (NotifyingComboBox combo = new NotifyingComboBox())
        {
            int committed = 0, cancelled = 0;
            combo.Committed += (s, e) => committed++;
            combo.Cancelled += (s, e) => cancelled++;
            foreach (int code in new[] { 9, 10, 8 })
            {
                // Each code is shifted into the high word of WParam, so 9 becomes 9 << 16. Across
                // the three direct messages and the one sent as 8465, the test expects two commits
                // and one cancel.
                object[] message = { Message.Create(combo.Handle, 273, new IntPtr(code << 16), IntPtr.Zero) };
                Viewer.Call(combo, "WndProc", message);
            }
            object[] reflected = { Message.Create(combo.Handle, 8465, new IntPtr(9 << 16), IntPtr.Zero) };
            Viewer.Call(combo, "WndProc", reflected);
            Assert.Equal(2, committed);
            Assert.Equal(1, cancelled);
        }
    }

    [Fact]
    public void TooltipFadesInAboveThePointAndOutWhenMoved()
    {
        using (FloatingTooltip tip = new FloatingTooltip())
        {
            bool hidden = false;
            tip.Hidden += (s, e) => hidden = true;
            // The tip appears above the point: its bottom edge is at y 300, and its width for this
            // text lies between 20 and 253.
            tip.ShowAt(200, 300, "Carved in 1890.");
            Assert.True(Viewer.Pump(() => tip.Opacity >= 1));
            Assert.True(tip.Visible);
            Assert.Equal(300, tip.Bottom);
            Assert.InRange(tip.Width, 20, 253);
            // A second ShowAt while the first tip is fully shown leaves the first text in place.
            tip.ShowAt(10, 10, "Another tip");
            Assert.Equal("Carved in 1890.", tip.Controls[0].Text);

            // Moving away from the shown point fades the tip out and raises Hidden.
            tip.MoveTo(250, 300);
            Assert.True(Viewer.Pump(() => hidden));
            Assert.False(tip.Visible);
        }
    }

    [Fact]
    public void LogWriterWritesToItsWindowAndFile()
    {
        string file = Path.GetTempFileName();
        LogWriter log = new LogWriter();
        Form window = log.GetViewer();
        window.Show();
        ListBox lines = window.Controls.OfType<ListBox>().First();
        // Before FilePath is set, each line goes to the window's list.
        log.WriteLine("first");
        Assert.Equal(new object[] { "first" }, lines.Items.Cast<object>());
        log.FilePath = file;
        log.WriteLine("second");
        // Once a file is set, "second" goes to the file, and RefreshViewer leaves the list empty.
        // An empty FilePath then keeps "third" out of the file, so after Dispose the file holds
        // only "second" and a newline.
        log.RefreshViewer();
        Assert.Empty(lines.Items);
        log.FilePath = "";
        log.WriteLine("third");
        log.Dispose();
        window.Dispose();
        Assert.Equal("second" + Environment.NewLine, File.ReadAllText(file));
        File.Delete(file);
    }

    [Fact]
    public void DebugWindowKeepsAboutFiveHundredLines()
    {
        using (DebugWindow window = new DebugWindow())
        {
            window.Show();
            for (int i = 0; i < 600; i++)
                window.AppendLines("line " + i + "\n");
            ListBox lines = window.Controls.OfType<ListBox>().First();
            Assert.Equal(501, lines.Items.Count);
            Assert.Equal("line 99", lines.Items[0]);
            Assert.Equal("line 599", lines.Items[500]);
        }
    }

    [Fact]
    public void GlPanelAttachesAndReportsMouseHoverClicksFramesAndItsDisplay()
    {
        // Creating and disposing a panel that was never attached must not throw.
        new GlPanel().Dispose();
        using (Form form = new Form())
        {
            GlPanel panel = new GlPanel();
            panel.Dock = DockStyle.Fill;
            form.Controls.Add(panel);
            form.Show();
            panel.Attach();
            GlMouseEventArgs moved = null, hovered = null, clicked = null;
            ClickArgs rendered = null;
            panel.AddGlMouseMove((s, e) => moved = e);
            System.Threading.Thread hoverThread = null;
            panel.AddGlHovering((s, e) => { hovered = e; hoverThread = System.Threading.Thread.CurrentThread; });
            panel.AddGlClick((s, e) => clicked = e);
            panel.AddGlFrameRendered((s, e) => rendered = e);

            Control canvas = (Control)Viewer.Field(panel, "Canvas");
            Viewer.Call(canvas, "OnMouseEnter", EventArgs.Empty);
            // With a fresh panel's pan and zoom, the pointer at half the width and a quarter of
            // the height maps to x 0 and y -0.5, since 2 * (H / 4) / H - 1 = -0.5. The one-decimal
            // precision absorbs the integer rounding of odd sizes.
            Viewer.Call(canvas, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, panel.Width / 2, panel.Height / 4, 0));
            Assert.Equal(0f, moved.GetGlX(), 1);
            Assert.Equal(-0.5f, moved.GetGlY(), 1);
            // Hover arrives later, once the pointer rests, and is raised on the thread that drives
            // the panel.
            Assert.True(Viewer.Pump(() => hovered != null));
            Assert.Same(System.Threading.Thread.CurrentThread, hoverThread);
            Viewer.Call(canvas, "OnClick", EventArgs.Empty);
            Assert.NotNull(clicked);
            // Refresh paints synchronously, so FrameRendered has fired before it returns.
            panel.Refresh();
            Assert.NotNull(rendered);

            ScreenInfo display = panel.GetDisplayProfile();
            Assert.Equal(Screen.PrimaryScreen.Bounds.Width, display.Width);
            Assert.Equal(Screen.PrimaryScreen.BitsPerPixel, display.BitDepth);
        }
    }

    [Fact]
    public void MediaLibraryStarts()
    {
        Assert.True(qtmedialayer.Initialize());
    }

    [Fact]
    public void LineEndingsConvert()
    {
        // \n, a lone \r and \r\n each become \r\n, while ToLf turns both \r\n and a lone \r into
        // \n.
        Assert.Equal("a\r\nb\r\nc\r\nd", LineEndings.ToCrLf("a\nb\rc\r\nd"));
        Assert.Equal("a\nb\nc", LineEndings.ToLf("a\r\nb\rc"));
        Assert.Equal("a" + Environment.NewLine + "b", LineEndings.ToLocalNewLine("a\r\nb"));
    }

    [Fact]
    public void EnumerationsFindTheirSharedValues()
    {
        // The lookups return the shared instances, so Assert.Same holds, and they return null for
        // a value that has no instance. EnumBase.Equal gives false when one side is null.
        Assert.Same(SpotType.WebSpot, SpotType.FromValue(5));
        Assert.Null(SpotType.FromValue(9));
        Assert.Same(Direction.North, Direction.FromOrdinal(1));
        Assert.Equal(4, Direction.OrdinalOf(Direction.West));
        Assert.Same(AutoSaveMode.FirstRun, AutoSaveMode.ModeFor(4));
        Assert.Null(AutoSaveMode.ModeFor(3));
        Assert.Same(AspectRatio.Ratio4By3, AspectRatio.FromSlot(0));
        Assert.Equal(1.5f, AspectRatio.Ratio3By2.ToCode());
        Assert.Same(NavigationAction.Forward, NavigationAction.FromValue(3));
        Assert.True(EnumBase.NotEqual(Direction.North, Direction.South));
        Assert.False(EnumBase.Equal(null, Direction.North));
    }
}
