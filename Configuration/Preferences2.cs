/*
 * Keeps the program's settings in memory and round-trips them through an XML file whose root is
 * prefs, with one child element per setting holding its text in a value attribute. Load reads the
 * file into the fields, but it calls ResetToDefaults instead when the file is missing, is stamped
 * 0, or gets -1 from CompareVersions against CurrentVersion; ResetToDefaults fills defaults and
 * then calls Save. Save writes the fields back under the same element names, so every element Load
 * reads must stay in step with Save. CurrentVersion and ColorDepth need their values before Load
 * runs, since a reset copies CurrentVersion into FileVersion and picks the bit depth from
 * ColorDepth. The recent-file and recent-url lists change only through AddRecentFile, AddRecentUrl
 * and the Clear methods, which keep them most-recent-first and capped.
 */
using System;

namespace Configuration
{
    /// <summary>
    /// Window bounds for two aspect ratios
    /// </summary>
    public class WindowLayout
    {
        /// <summary>
        /// Bounds for the first aspect ratio
        /// </summary>
        public WindowBounds Primary;
        /// <summary>
        /// Bounds for the second aspect ratio
        /// </summary>
        public WindowBounds Secondary;
    }

    /// <summary>
    /// Contains all information about belvatia program settings
    /// </summary>
    internal class Preferences2
    {
        /// <summary>
        /// If true, lines are shown.
        /// </summary>
        internal bool LinesOn;
        /// <summary>
        /// If true, background is drawn.
        /// </summary>
        internal bool BackgroundOn;
        /// <summary>
        /// Transition time.
        /// </summary>
        internal float TransTime;
        /// <summary>
        /// Clear cache mode
        /// </summary>
        internal Spots.AutoSaveMode ClearCache;
        /// <summary>
        /// If true, low bit depth is used.
        /// </summary>
        internal bool LowBitDepth;
        /// <summary>
        /// If true, window size is limited.
        /// </summary>
        internal bool LimitWindowSize;
        /// <summary>
        /// If true, low dithering is used.
        /// </summary>
        internal bool LowDithering;
        /// <summary>
        /// If true, v-sync on
        /// </summary>
        internal bool VSync;
        /// <summary>
        /// If true, show startup screen
        /// </summary>
        internal bool ShowStartupScreen;
        internal bool ReservedFlag;
        /// <summary>
        /// If true, check for updates
        /// </summary>
        internal bool CheckUpdate;
        /// <summary>
        /// Version of the running program.
        /// </summary>
        internal string CurrentVersion = null;
        /// <summary>
        /// Records which version of belvatia that last saved prefs file.
        /// </summary>
        internal string FileVersion = null;
        /// <summary>
        /// Color depth of the screen in bits per pixel.
        /// </summary>
        internal int ColorDepth = 0;
        /// <summary>
        /// List of most recently loaded files.
        /// </summary>
        internal System.Collections.ArrayList RecentFiles = new System.Collections.ArrayList();
        /// <summary>
        /// How many files to remember.
        /// </summary>
        internal int MaxRecentFiles;
        /// <summary>
        /// List of most recently loaded urls.
        /// </summary>
        internal System.Collections.ArrayList RecentUrls = new System.Collections.ArrayList();
        /// <summary>
        /// How many urls to remember.
        /// </summary>
        internal int MaxRecentUrls;
        /// <summary>
        /// If true, smart cache is on
        /// </summary>
        internal bool SmartCache;
        /// <summary>
        /// Latest update that the user has decided to ignore.
        /// </summary>
        internal string IgnoredUpdate = null;
        /// <summary>
        /// Records the bounds of the browser window for both aspect ratios.
        /// </summary>
        internal WindowLayout BrowserWindow = new WindowLayout();
        /// <summary>
        /// Records the bounds of the map window for both aspect ratios.
        /// </summary>
        internal WindowLayout MapWindow = new WindowLayout();
        /// <summary>
        /// Records the bounds of the comment window for both aspect ratios.
        /// </summary>
        internal WindowLayout CommentWindow = new WindowLayout();

        /// <summary>
        /// Leaves every setting at its field initializer or type default until Load or
        /// ResetToDefaults runs.
        /// </summary>
        internal Preferences2()
        {
        }

        /// <summary>
        /// Returns true when the file was parsed or when defaults were written in its place, and
        /// false when any step throws; the exception is swallowed, and fields assigned before the
        /// failing read keep their new values.
        /// </summary>
        internal bool Load(string path)
        {
            // Declared outside the try so the catch can close the reader when parsing fails part
            // way.
            System.Xml.XmlTextReader reader = null;
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    ResetToDefaults(path);
                    return true;
                }
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                reader = new System.Xml.XmlTextReader(path);
                // With no resolver, the reader does not fetch external DTDs or entities named in
                // the file.
                reader.XmlResolver = null;
                // Dropping whitespace keeps Save's indentation out of the tree, so LastChild and
                // PreviousSibling in the recent-list loops land only on elements that carry the
                // path or url attribute.
                reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                reader.MoveToContent();
                document.Load(reader);
                reader.Close();
                System.Xml.XmlNode node = document.SelectSingleNode("/prefs");
                // versionnumber is required; if it or its value attribute is missing, the chain
                // throws and Load returns false.
                FileVersion = node.SelectSingleNode("versionnumber").Attributes.GetNamedItem("value").Value;

                //Support for early versions
                if (FileVersion == "0")
                {
                    // A file stamped "0" is not parsed further; it is replaced with defaults
                    // stamped with CurrentVersion.
                    ResetToDefaults(path);
                    return true;
                }
                // Only a result of -1 leads to a reset, so any other result, including one for a
                // file from a newer version, goes on to parsing and keeps that file's FileVersion.
                if (CompareVersions(FileVersion, CurrentVersion) == -1)
                {
                    ResetToDefaults(path);
                    return true;
                }

                // Each of these ten elements is required, and a missing element or an unparsable
                // value throws into the catch. Boolean.Parse ignores case, so the "True" and
                // "False" written by bool.ToString in Save read back correctly.
                LinesOn = Boolean.Parse(node.SelectSingleNode("lineson").Attributes.GetNamedItem("value").Value);
                BackgroundOn = Boolean.Parse(node.SelectSingleNode("backgroundon").Attributes.GetNamedItem("value").Value);
                // Parsing with the invariant culture matches Save, so 1.5 is stored as "1.5" and
                // read back the same under a culture that uses a comma for decimals.
                TransTime = float.Parse(node.SelectSingleNode("transtime").Attributes.GetNamedItem("value").Value, System.Globalization.CultureInfo.InvariantCulture);
                // The integer written by ToCode in Save is turned back into a mode by ModeFor.
                ClearCache = global::Spots.AutoSaveMode.ModeFor(Int32.Parse(node.SelectSingleNode("clearcache").Attributes.GetNamedItem("value").Value));
                LowBitDepth = Boolean.Parse(node.SelectSingleNode("lowbitdepth").Attributes.GetNamedItem("value").Value);
                LimitWindowSize = Boolean.Parse(node.SelectSingleNode("limitwindowsize").Attributes.GetNamedItem("value").Value);
                LowDithering = Boolean.Parse(node.SelectSingleNode("lowdithering").Attributes.GetNamedItem("value").Value);
                VSync = Boolean.Parse(node.SelectSingleNode("vsync").Attributes.GetNamedItem("value").Value);
                ShowStartupScreen = Boolean.Parse(node.SelectSingleNode("showstartupscreen").Attributes.GetNamedItem("value").Value);
                SmartCache = Boolean.Parse(node.SelectSingleNode("smartcache").Attributes.GetNamedItem("value").Value);

                // Window bounds are optional: ratio0 fills Primary and ratio1 fills Secondary, and
                // an absent element leaves that side as it was, which is null unless something set
                // it earlier. Once a ratio element exists, its location and size children and all
                // four attributes are required.
                node = document.SelectSingleNode("/prefs/browserwindow/ratio0");
                if (node != null)
                {
                    BrowserWindow.Primary = new WindowBounds();
                    BrowserWindow.Primary.X = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    BrowserWindow.Primary.Y = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    BrowserWindow.Primary.Width = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    BrowserWindow.Primary.Height = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                node = document.SelectSingleNode("/prefs/browserwindow/ratio1");
                if (node != null)
                {
                    BrowserWindow.Secondary = new WindowBounds();
                    BrowserWindow.Secondary.X = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    BrowserWindow.Secondary.Y = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    BrowserWindow.Secondary.Width = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    BrowserWindow.Secondary.Height = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                node = document.SelectSingleNode("/prefs/mapwindow/ratio0");
                if (node != null)
                {
                    MapWindow.Primary = new WindowBounds();
                    MapWindow.Primary.X = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    MapWindow.Primary.Y = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    MapWindow.Primary.Width = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    MapWindow.Primary.Height = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                node = document.SelectSingleNode("/prefs/mapwindow/ratio1");
                if (node != null)
                {
                    MapWindow.Secondary = new WindowBounds();
                    MapWindow.Secondary.X = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    MapWindow.Secondary.Y = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    MapWindow.Secondary.Width = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    MapWindow.Secondary.Height = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                // Same optional pattern for the comment window; a missing ratio element is skipped
                // rather than treated as an error.
                node = document.SelectSingleNode("/prefs/commentwindow/ratio0");
                if (node != null)
                {
                    CommentWindow.Primary = new WindowBounds();
                    CommentWindow.Primary.X = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    CommentWindow.Primary.Y = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    CommentWindow.Primary.Width = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    CommentWindow.Primary.Height = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                node = document.SelectSingleNode("/prefs/commentwindow/ratio1");
                if (node != null)
                {
                    CommentWindow.Secondary = new WindowBounds();
                    CommentWindow.Secondary.X = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    CommentWindow.Secondary.Y = Int32.Parse(node.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    CommentWindow.Secondary.Width = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    CommentWindow.Secondary.Height = Int32.Parse(node.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }

                //Clear the recent lists before filling them
                ClearRecentLists();

                // MaxRecentFiles is read before any entry is added, because AddRecentFile trims
                // the list to that limit as it goes.
                node = document.SelectSingleNode("/prefs/recentfiles");
                if (node != null)
                {
                    MaxRecentFiles = Int32.Parse(node.Attributes.GetNamedItem("value").Value);
                    // Children are walked from last to first and each is inserted at the top, so
                    // the saved order comes back unchanged: stored a, b, c are added as c, then b,
                    // then a, giving a, b, c. With a saved maximum of 2 the result is a, b, so
                    // entries from the end of the saved list are the ones dropped.
                    System.Xml.XmlNode child = node.LastChild;
                    while (child != null)
                    {
                        // Each child needs a path attribute; one without it throws and Load
                        // returns false.
                        AddRecentFile(child.Attributes.GetNamedItem("path").Value);
                        child = child.PreviousSibling;
                    }
                }
                node = document.SelectSingleNode("/prefs/recenturls");
                if (node != null)
                {
                    MaxRecentUrls = Int32.Parse(node.Attributes.GetNamedItem("value").Value);
                    // Same last-to-first walk as for files, so the saved order of urls is kept and
                    // the excess beyond MaxRecentUrls is cut from the end.
                    System.Xml.XmlNode child = node.LastChild;
                    while (child != null)
                    {
                        AddRecentUrl(child.Attributes.GetNamedItem("url").Value);
                        child = child.PreviousSibling;
                    }
                }
                // checkupdate and ignoredupdate are optional; when absent, whatever values the
                // fields already hold stay.
                node = document.SelectSingleNode("/prefs/checkupdate");
                if (node != null)
                {
                    CheckUpdate = Boolean.Parse(node.Attributes.GetNamedItem("value").Value);
                }
                node = document.SelectSingleNode("/prefs/ignoredupdate");
                if (node != null)
                {
                    IgnoredUpdate = node.Attributes.GetNamedItem("value").Value;
                }

                //Analysing XML data went ok
                return true;

            }
            catch (Exception)
            {
                // Closes the reader when the failure happened before the Close on the normal path,
                // so the file is not left open.
                if (reader != null) reader.Close();
            }
            // Reached only through the catch, since every path in the try returns, so false always
            // means an exception was thrown.
            return false;
        }

        /// <summary>
        /// Writes every setting to path in the layout Load expects and returns true, or false if
        /// any step throws; the exception is swallowed.
        /// </summary>
        internal bool Save(string path)
        {
            try
            {
                // The whole document is built in memory first and the file is opened only after it
                // is complete, so an exception while writing XML leaves an existing file at path
                // untouched.
                System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(buffer, System.Text.Encoding.UTF8);
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("prefs");
                writer.WriteStartElement("versionnumber");
                // FileVersion rather than CurrentVersion is stamped, so saving settings loaded
                // from a file with a newer version keeps that version; ResetToDefaults sets
                // FileVersion to CurrentVersion before calling Save.
                writer.WriteAttributeString("value", FileVersion);
                writer.WriteEndElement();
                writer.WriteStartElement("lineson");
                writer.WriteAttributeString("value", LinesOn.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("backgroundon");
                writer.WriteAttributeString("value", BackgroundOn.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("transtime");
                // Written with the invariant culture to match the parse in Load.
                writer.WriteAttributeString("value", TransTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteEndElement();
                writer.WriteStartElement("clearcache");
                // ToCode gives the integer that ModeFor turns back into a mode when loading.
                writer.WriteAttributeString("value", ClearCache.ToCode().ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("lowbitdepth");
                writer.WriteAttributeString("value", LowBitDepth.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("limitwindowsize");
                writer.WriteAttributeString("value", LimitWindowSize.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("lowdithering");
                writer.WriteAttributeString("value", LowDithering.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("vsync");
                writer.WriteAttributeString("value", VSync.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("showstartupscreen");
                writer.WriteAttributeString("value", ShowStartupScreen.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("smartcache");
                writer.WriteAttributeString("value", SmartCache.ToString());
                writer.WriteEndElement();
                // The three window container elements are always written, but ratio0 and ratio1
                // only for bounds that are non-null, matching the optional reads in Load.
                writer.WriteStartElement("browserwindow");
                if (BrowserWindow.Primary != null)
                {
                    writer.WriteStartElement("ratio0");
                    writer.WriteStartElement("location");
                    writer.WriteAttributeString("x", BrowserWindow.Primary.X.ToString());
                    writer.WriteAttributeString("y", BrowserWindow.Primary.Y.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("size");
                    writer.WriteAttributeString("width", BrowserWindow.Primary.Width.ToString());
                    writer.WriteAttributeString("height", BrowserWindow.Primary.Height.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                if (BrowserWindow.Secondary != null)
                {
                    writer.WriteStartElement("ratio1");
                    writer.WriteStartElement("location");
                    writer.WriteAttributeString("x", BrowserWindow.Secondary.X.ToString());
                    writer.WriteAttributeString("y", BrowserWindow.Secondary.Y.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("size");
                    writer.WriteAttributeString("width", BrowserWindow.Secondary.Width.ToString());
                    writer.WriteAttributeString("height", BrowserWindow.Secondary.Height.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("mapwindow");
                if (MapWindow.Primary != null)
                {
                    writer.WriteStartElement("ratio0");
                    writer.WriteStartElement("location");
                    writer.WriteAttributeString("x", MapWindow.Primary.X.ToString());
                    writer.WriteAttributeString("y", MapWindow.Primary.Y.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("size");
                    writer.WriteAttributeString("width", MapWindow.Primary.Width.ToString());
                    writer.WriteAttributeString("height", MapWindow.Primary.Height.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                if (MapWindow.Secondary != null)
                {
                    writer.WriteStartElement("ratio1");
                    writer.WriteStartElement("location");
                    writer.WriteAttributeString("x", MapWindow.Secondary.X.ToString());
                    writer.WriteAttributeString("y", MapWindow.Secondary.Y.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("size");
                    writer.WriteAttributeString("width", MapWindow.Secondary.Width.ToString());
                    writer.WriteAttributeString("height", MapWindow.Secondary.Height.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("commentwindow");
                if (CommentWindow.Primary != null)
                {
                    writer.WriteStartElement("ratio0");
                    writer.WriteStartElement("location");
                    writer.WriteAttributeString("x", CommentWindow.Primary.X.ToString());
                    writer.WriteAttributeString("y", CommentWindow.Primary.Y.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("size");
                    writer.WriteAttributeString("width", CommentWindow.Primary.Width.ToString());
                    writer.WriteAttributeString("height", CommentWindow.Primary.Height.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                if (CommentWindow.Secondary != null)
                {
                    writer.WriteStartElement("ratio1");
                    writer.WriteStartElement("location");
                    writer.WriteAttributeString("x", CommentWindow.Secondary.X.ToString());
                    writer.WriteAttributeString("y", CommentWindow.Secondary.Y.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("size");
                    writer.WriteAttributeString("width", CommentWindow.Secondary.Width.ToString());
                    writer.WriteAttributeString("height", CommentWindow.Secondary.Height.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("recentfiles");
                // Load does not read count; it takes the length from the children and the cap from
                // the value attribute.
                writer.WriteAttributeString("count", RecentFiles.Count.ToString());
                writer.WriteAttributeString("value", MaxRecentFiles.ToString());
                // Entries are written top first, the order Load's last-to-first walk restores.
                foreach (string recentFile in RecentFiles)
                {
                    writer.WriteStartElement("recentfile");
                    writer.WriteAttributeString("path", recentFile);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("recenturls");
                writer.WriteAttributeString("count", RecentUrls.Count.ToString());
                writer.WriteAttributeString("value", MaxRecentUrls.ToString());
                foreach (string recentUrl in RecentUrls)
                {
                    writer.WriteStartElement("recenturl");
                    writer.WriteAttributeString("url", recentUrl);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("checkupdate");
                writer.WriteAttributeString("value", CheckUpdate.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("ignoredupdate");
                writer.WriteAttributeString("value", IgnoredUpdate);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
                // Closing the writer also closes the MemoryStream, but ToArray still returns its
                // contents after that.
                writer.Close();



                //Save array to file
                //Make sure that directory exists
                string directory = System.IO.Path.GetDirectoryName(path);
                // The settings folder is created on first save so the StreamWriter below can open
                // a file in it.
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }

                //Create or overwrite file
                System.IO.StreamWriter file = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8);
                // The buffered bytes go through Spots.Utf8Text.Decode and are written with a UTF-8
                // StreamWriter opened with append false, which replaces any earlier contents of
                // the file.
                file.Write(global::Spots.Utf8Text.Decode(buffer.ToArray()));
                file.Close();

                //Save has been successful
                return true;

            }
            catch (Exception)
            {
            }
            // Reached only after an exception in the try, which is discarded.
            return false;
        }

        /// <summary>
        /// Reset settings
        /// </summary>
        internal bool ResetToDefaults(string path)
        {
            // Stamping the running program's version means the saved file no longer carries the
            // version that failed the check in Load.
            FileVersion = CurrentVersion;

            //Settings values
            LinesOn = false;
            BackgroundOn = true;
            TransTime = 1.5f;
            ClearCache = global::Spots.AutoSaveMode.FirstRun;
            // Screens below 32 bits per pixel get low bit depth; for example 16 gives true and 32
            // gives false. ColorDepth starts at 0, so unless it is set before a reset, low bit
            // depth is chosen. VSync ends up true either way.
            if (ColorDepth < 32)
            {
                LowBitDepth = true;
                VSync = true;
            }
            else
            {
                LowBitDepth = false;
                VSync = true;
            }
            LimitWindowSize = false;
            LowDithering = false;
            ShowStartupScreen = true;

            //Recent files;
            MaxRecentFiles = 5;

            //Recent urls;
            MaxRecentUrls = 5;

            //Smart cache
            SmartCache = true;

            //Updates
            IgnoredUpdate = "0.0.0.0";
            CheckUpdate = true;

            //Save settings to file
            return Save(path);
        }

        /// <summary>
        /// Insert emtry at the top of the list of most recently loaded files.
        /// </summary>
        internal void AddRecentFile(string path)
        {
            // String equality here is ordinal, so paths that differ only in case count as
            // different entries. The break right after Remove matters: changing an ArrayList while
            // enumerating it makes the next step of the foreach throw.
            foreach (string entry in RecentFiles)
            {
                if (entry == path)
                {
                    RecentFiles.Remove(entry);
                    break;
                }
            }
            // Example with MaxRecentFiles 3 and list a, b, c: adding b gives b, a, c; adding d
            // gives d, b, a, c and the loop trims it to d, b, a. With a maximum of 0 or less the
            // list ends up empty.
            RecentFiles.Insert(0, path);

            //Limit size
            while (RecentFiles.Count > MaxRecentFiles)
            {
                RecentFiles.RemoveAt(RecentFiles.Count - 1);
            }
        }

        /// <summary>
        /// Insert emtry at the top of the list of most recently loaded urls.
        /// </summary>
        internal void AddRecentUrl(string url)
        {
            // Same move-to-top, de-duplication and trim as AddRecentFile, bounded by
            // MaxRecentUrls, with the same break after Remove.
            foreach (string entry in RecentUrls)
            {
                if (entry == url)
                {
                    RecentUrls.Remove(entry);
                    break;
                }
            }
            RecentUrls.Insert(0, url);

            //Limit size
            while (RecentUrls.Count > MaxRecentUrls)
            {
                RecentUrls.RemoveAt(RecentUrls.Count - 1);
            }
        }

        /// <summary>
        /// Clear the lists of recent files and urls
        /// </summary>
        internal void ClearRecentLists()
        {
            // Load calls this before refilling so entries held from an earlier load or session do
            // not mix with the lists read from the file.
            ClearRecentFiles();
            ClearRecentUrls();
        }

        /// <summary>
        /// Clear the list of recent files
        /// </summary>
        internal void ClearRecentFiles()
        {
            RecentFiles.Clear();
        }

        /// <summary>
        /// Clear the list of recent urls
        /// </summary>
        internal void ClearRecentUrls()
        {
            RecentUrls.Clear();
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Compare two version numbers.
        /// </summary>
        public static int CompareVersions(string first, string second)
        {
            // Each version string becomes the first item of a two-item array whose second item is
            // empty, and the arrays go to Controls.VersionComparer.Compare, whose result is
            // returned unchanged; Load resets the settings only when it is -1.
            string[] firstVersion = new string[2] { first, "" };
            string[] secondVersion = new string[2] { second, "" };
            global::Controls.VersionComparer comparer = new global::Controls.VersionComparer();
            return comparer.Compare(firstVersion, secondVersion);
        }
    }
}
