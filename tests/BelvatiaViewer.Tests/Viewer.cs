/*
 * Starts the app's controller in-process against a throwaway temp folder, steering config and link
 * logging through environment variables and putting the stubs folder first on PATH. Tests open the
 * sample document, drive the view through reflection (Call invokes non-public handlers, Field
 * reads non-public fields) and wait on results with Pump, which spins the WinForms message loop
 * for up to five seconds. Parallel runs are off for the assembly because environment variables and
 * the message loop are process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Preferences;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A started controller with its windows, its prefs and cache in a folder of its own, and the
/// rundll32.exe stand-in recording links there. Disposing closes the windows.
/// </summary>
public class Viewer : IDisposable
{
    /// <summary>
    /// Repo climbs five folders above the test assembly's folder, and GetFullPath resolves the
    /// "..".
    /// </summary>
    public static readonly string Sample = Path.GetFullPath(Path.Combine(Repo, "tests/data/sample.bvp"));
    /// <summary>
    /// A fresh GUID in "N" form keeps each Viewer's folder apart, so Dispose can delete it whole.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "belvatia-test-" + Guid.NewGuid().ToString("N"));
    internal readonly AppController Controller;

    public static string Repo
    {
        get { return Path.Combine(Path.GetDirectoryName(typeof(Viewer).Assembly.Location), "../../../../.."); }
    }

    public Viewer()
    {
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        Environment.SetEnvironmentVariable("BELVATIA_URL_LOG", Path.Combine(Folder, "urls.log"));
        string stubs = Path.GetFullPath(Path.Combine(Repo, "stubs"));
        // Prepended only when PATH does not already start with it, so many Viewers in one process
        // do not keep growing PATH; ':' is the Unix separator.
        if (!Environment.GetEnvironmentVariable("PATH").StartsWith(stubs))
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        Controller = new AppController();
        Controller.Start();
        Controller.preferences.TransTime = 0.05f;
        Controller.ApplySettings();
    }

    internal MainForm View { get { return Controller.MainView; } }

    public string Title { get { return View.Text; } }

    public string Comment
    {
        get { return Controller.commentForm.Controls.OfType<TextBox>().First().Text; }
    }

    public string[] Links
    {
        get
        {
            string log = Path.Combine(Folder, "urls.log");
            // If the log never appears within the five seconds, an empty array is returned instead
            // of throwing.
            Pump(() => File.Exists(log));
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }
    }

    /// <summary>Runs the window messages until the condition holds, for at most five seconds.</summary>
    public static bool Pump(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!condition() && DateTime.Now < end)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
        // Checked once more after the loop, so a condition that turns true at the deadline still
        // counts as met.
        return condition();
    }

    /// <summary>Waits until the view with this title is shown and the windows take input again.</summary>
    public bool Shows(string title)
    {
        return Pump(() => Title == title && View.IsInteractive());
    }

    public void Open()
    {
        Assert.True(Controller.OpenDocument(Sample, true));
    }

    /// <summary>A left click released at a point of the view, in the -1..1 space it draws in.</summary>
    public void Click(float x, float y)
    {
        Control view = View.glViewport;
        // Maps -1..1 to pixels as (v+1)/2*size with no y flip: on a 400-wide view x=0.5 gives 300,
        // and y=-1 gives row 0.
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, (int)((x + 1) / 2 * view.Width), (int)((y + 1) / 2 * view.Height), 0);
        Call(view, "OnMouseUp", e);
    }

    public static object Call(object target, string method, params object[] arguments)
    {
        // Takes the first method with that name and parameter count, without checking parameter
        // types.
        MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .First(m => m.Name == method && m.GetParameters().Length == arguments.Length);
        return info.Invoke(target, arguments);
    }

    public static object Field(object target, string name)
    {
        // Walks up base types, since GetField on the runtime type does not return private fields
        // declared in a base class.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (info != null) return info.GetValue(target);
        }
        throw new ArgumentException(name);
    }

    public void Dispose()
    {
        foreach (Form form in new Form[] { Controller.commentForm, Controller.mapForm, Controller.MainView, Controller.toolbarForm })
            form.Dispose();
        Directory.Delete(Folder, true);
    }
}
