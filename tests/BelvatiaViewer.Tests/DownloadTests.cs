/*
 * Tests the download path end to end. A local HttpListener serves the sample archive, and the
 * tests drive the viewer's address dialog, the web-start relay and the Downloader directly. They
 * then check the progress bar, the recent-URL list in the prefs file, the cached copy and its
 * removal. In every test the server is the outer using, so the viewer is disposed while the server
 * still listens.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using App.Preferences;
using Xunit;

/// <summary>
/// The sample archive served over HTTP on 127.0.0.1 by the test itself; any other path answers 404.
/// </summary>
public class SampleServer : IDisposable
{
    /// <summary>
    /// Shared by three members: the constructor starts it, the Serve thread blocks on it, and
    /// Dispose closes it, which ends that thread.
    /// </summary>
    readonly HttpListener listener = new HttpListener();
    public readonly string Root;

    public SampleServer()
    {
        // Random.Next excludes its upper bound, so the port is 20000 to 39999. Root ends with '/',
        // which HttpListener prefixes require and which lets tests append "sample.bvp" directly.
        int port = new Random().Next(20000, 40000);
        Root = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Root);
        listener.Start();
        // A background thread does not keep the test process alive if Dispose is never reached.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // After Dispose closes the listener, GetContext throws, and returning here ends the
            // serving thread.
            try { context = listener.GetContext(); } catch (Exception) { return; }
            // Only the path is compared, so "sample.bvp?session=1" still gets the archive.
            if (context.Request.Url.AbsolutePath == "/sample.bvp")
            {
                byte[] data = File.ReadAllBytes(Viewer.Sample);
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
            else
            {
                // The body stays empty; the failed-request test only needs the status code to show
                // up in Downloader.Error.
                context.Response.StatusCode = 404;
            }
            // Closing the response sends it; without this the client would wait for the body.
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}

public class DownloadTests
{
    [Fact]
    public void ADownloadedProjectOpensFromTheCacheAndItsAddressIsRemembered()
    {
        using (SampleServer server = new SampleServer())
        using (Viewer viewer = new Viewer())
        {
            string url = server.Root + "sample.bvp?session=1";
            viewer.Controller.locationDialog.OpenAddress(url);
            // The bar is visible as soon as OpenAddress returns, so the download continues in the
            // background. Shows then waits for the project title, by which time the bar is hidden
            // again.
            Assert.True(viewer.View.IsProgressVisible());
            Assert.True(viewer.Shows("Belvatia Viewer - Fountain Square - North"));
            Assert.False(viewer.View.IsProgressVisible());
            // The full address, query included, becomes the newest recent URL. A downloaded
            // project adds nothing to RecentFiles.
            Assert.Equal(url, viewer.Controller.preferences.RecentUrls[0]);
            Assert.Contains(url, File.ReadAllText(viewer.Controller.preferencesPath));
            Assert.Empty(viewer.Controller.preferences.RecentFiles);
            // The cached name is the last path segment without the query, as
            // TheLocalNameDropsTheQueryString checks.
            string cached = Path.Combine(viewer.Controller.projectManager.cacheDirectory, "sample.bvp");
            Assert.True(File.Exists(cached));

            // The first item of the second top-level menu (Edit, per the menu order in StartTests)
            // deletes the cached archive.
            viewer.View.Menu.MenuItems[1].MenuItems[0].PerformClick();
            Assert.False(File.Exists(cached));
        }
    }

    [Fact]
    public void TheWebStartArgumentDownloadsAndOpens()
    {
        using (SampleServer server = new SampleServer())
        using (Viewer viewer = new Viewer())
        {
            // Feeds the relay the same event args a web start would deliver, with the FOT_WebPath
            // type.
            viewer.Controller.toolbarForm.RelayData(this, new DocViewer.DocLoaderEventArgs(server.Root + "sample.bvp", DocViewer.DocLoaderEventArgs.FileOpenType.FOT_WebPath));
            Assert.True(viewer.Shows("Belvatia Viewer - Fountain Square - North"));
        }
    }

    [Fact]
    public void AFailedRequestIsReportedAndNothingIsSaved()
    {
        using (SampleServer server = new SampleServer())
        using (Viewer viewer = new Viewer())
        {
            DownloadEventArgs done = null;
            Downloader downloader = new Downloader();
            downloader.Completed += (sender, e) => done = e;
            // Used on its own, with the viewer's folder as the destination, so the test can check
            // that nothing lands there.
            downloader.Start(server.Root + "missing.bvp", viewer.Folder, viewer.Controller.projectManager);
            Assert.True(Viewer.Pump(() => done != null));
            // A 404 is reported as cancelled, not completed, and no partial file is kept.
            Assert.True(done.isCancelled);
            Assert.False(done.isCompleted);
            Assert.Contains("404", downloader.Error);
            Assert.False(File.Exists(Path.Combine(viewer.Folder, "missing.bvp")));
        }
    }

    [Fact]
    public void TheLocalNameDropsTheQueryString()
    {
        // localPath is the cache folder joined with the last URL segment, query stripped.
        // Path.Combine makes the expected separator match the platform.
        Assert.Equal(Path.Combine("/cache", "sample.bvp"), new DownloadInfo("http://127.0.0.1/p/sample.bvp?a=1&b=2", "/cache").localPath);
        Assert.Equal(Path.Combine("/cache", "sample.bvp"), new DownloadInfo("http://127.0.0.1/p/sample.bvp", "/cache").localPath);
    }

    [Fact]
    public void ProgressStaysWithinTheBar()
    {
        using (Viewer viewer = new Viewer())
        {
            ProgressBar bar = (ProgressBar)Viewer.Field(viewer.View, "downloadProgressBar");
            // SetProgress clamps to 0..100: 150 gives 100 and -5 gives 0.
            viewer.View.SetProgress(150);
            Assert.Equal(100, bar.Value);
            viewer.View.SetProgress(-5);
            Assert.Equal(0, bar.Value);
            // AdvanceProgress adds to the current value: 0+60 = 60, then 60+60 = 120, clamped to
            // 100.
            viewer.View.AdvanceProgress(60);
            viewer.View.AdvanceProgress(60);
            Assert.Equal(100, bar.Value);
        }
    }
}
