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
        /// The constructor sets nothing, so every setting stays at its type default until Load or
        /// ResetToDefaults runs; CurrentVersion and ColorDepth are meant to be assigned before
        /// Load, since both are read there.
        /// </summary>
        internal Preferences2()
        {
        }

        /// <summary>
        /// Returns true when settings were read or defaults were written, and false on any
        /// exception, including a missing element or attribute, a malformed value or a failed
        /// default save; fields set before the failure keep their new values.
        /// </summary>
        internal bool Load(string f)
        {
            System.Xml.XmlTextReader h = null;
            try
            {
                // A missing file is not an error: defaults are applied and written to the same
                // path, and the result is true even if that save fails.
                if (!System.IO.File.Exists(f))
                {
                    ResetToDefaults(f);
                    return true;
                }
                System.Xml.XmlDocument g = new System.Xml.XmlDocument();
                h = new System.Xml.XmlTextReader(f);
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched while it is read.
                h.XmlResolver = null;
                h.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                h.MoveToContent();
                g.Load(h);
                h.Close();
                System.Xml.XmlNode i = g.SelectSingleNode("/prefs");
                // The version element is required; if it is absent the following null dereference
                // throws and Load returns false.
                FileVersion = i.SelectSingleNode("versionnumber").Attributes.GetNamedItem("value").Value;

                //Support for early versions
                if (FileVersion == "0")
                {
                    ResetToDefaults(f);
                    return true;
                }
                // A file written by an older version is discarded and replaced by defaults, so any
                // new setting added here needs no migration code. A newer or equal file version is
                // read as is.
                if (CompareVersions(FileVersion, CurrentVersion) == -1)
                {
                    ResetToDefaults(f);
                    return true;
                }

                LinesOn = Boolean.Parse(i.SelectSingleNode("lineson").Attributes.GetNamedItem("value").Value);
                BackgroundOn = Boolean.Parse(i.SelectSingleNode("backgroundon").Attributes.GetNamedItem("value").Value);
                // Parsed with the invariant culture to match Save, so a value like 1.5 survives a
                // locale that uses a comma as decimal separator.
                TransTime = float.Parse(i.SelectSingleNode("transtime").Attributes.GetNamedItem("value").Value, System.Globalization.CultureInfo.InvariantCulture);
                // The file stores the integer code from ToCode and maps it back with ModeFor, so
                // those two must stay inverse for the round trip to hold.
                ClearCache = global::Spots.AutoSaveMode.ModeFor(Int32.Parse(i.SelectSingleNode("clearcache").Attributes.GetNamedItem("value").Value));
                LowBitDepth = Boolean.Parse(i.SelectSingleNode("lowbitdepth").Attributes.GetNamedItem("value").Value);
                LimitWindowSize = Boolean.Parse(i.SelectSingleNode("limitwindowsize").Attributes.GetNamedItem("value").Value);
                LowDithering = Boolean.Parse(i.SelectSingleNode("lowdithering").Attributes.GetNamedItem("value").Value);
                VSync = Boolean.Parse(i.SelectSingleNode("vsync").Attributes.GetNamedItem("value").Value);
                ShowStartupScreen = Boolean.Parse(i.SelectSingleNode("showstartupscreen").Attributes.GetNamedItem("value").Value);
                SmartCache = Boolean.Parse(i.SelectSingleNode("smartcache").Attributes.GetNamedItem("value").Value);

                // Window bounds are optional: a missing ratio element leaves that bound as it was,
                // which is null on a fresh instance, and Save then omits it as well.
                i = g.SelectSingleNode("/prefs/browserwindow/ratio0");
                if (i != null)
                {
                    BrowserWindow.Primary = new WindowBounds();
                    BrowserWindow.Primary.X = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    BrowserWindow.Primary.Y = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    BrowserWindow.Primary.Width = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    BrowserWindow.Primary.Height = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                i = g.SelectSingleNode("/prefs/browserwindow/ratio1");
                if (i != null)
                {
                    BrowserWindow.Secondary = new WindowBounds();
                    BrowserWindow.Secondary.X = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    BrowserWindow.Secondary.Y = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    BrowserWindow.Secondary.Width = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    BrowserWindow.Secondary.Height = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                i = g.SelectSingleNode("/prefs/mapwindow/ratio0");
                if (i != null)
                {
                    MapWindow.Primary = new WindowBounds();
                    MapWindow.Primary.X = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    MapWindow.Primary.Y = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    MapWindow.Primary.Width = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    MapWindow.Primary.Height = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                i = g.SelectSingleNode("/prefs/mapwindow/ratio1");
                if (i != null)
                {
                    MapWindow.Secondary = new WindowBounds();
                    MapWindow.Secondary.X = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    MapWindow.Secondary.Y = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    MapWindow.Secondary.Width = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    MapWindow.Secondary.Height = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                i = g.SelectSingleNode("/prefs/commentwindow/ratio0");
                if (i != null)
                {
                    CommentWindow.Primary = new WindowBounds();
                    CommentWindow.Primary.X = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    CommentWindow.Primary.Y = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    CommentWindow.Primary.Width = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    CommentWindow.Primary.Height = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }
                i = g.SelectSingleNode("/prefs/commentwindow/ratio1");
                if (i != null)
                {
                    CommentWindow.Secondary = new WindowBounds();
                    CommentWindow.Secondary.X = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("x").Value);
                    CommentWindow.Secondary.Y = Int32.Parse(i.SelectSingleNode("location").Attributes.GetNamedItem("y").Value);
                    CommentWindow.Secondary.Width = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("width").Value);
                    CommentWindow.Secondary.Height = Int32.Parse(i.SelectSingleNode("size").Attributes.GetNamedItem("height").Value);
                }

                //Clear the recent lists before filling them
                ClearRecentLists();

                i = g.SelectSingleNode("/prefs/recentfiles");
                if (i != null)
                {
                    // The limit is read before the entries so that AddRecentFile trims against the
                    // stored limit and not a stale one.
                    MaxRecentFiles = Int32.Parse(i.Attributes.GetNamedItem("value").Value);
                    // Children are walked from last to first because AddRecentFile inserts at the
                    // front; this restores the saved order, newest first. Every child must have a
                    // path attribute or Load fails.
                    System.Xml.XmlNode i2 = i.LastChild;
                    while (i2 != null)
                    {
                        AddRecentFile(i2.Attributes.GetNamedItem("path").Value);
                        i2 = i2.PreviousSibling;
                    }
                }
                i = g.SelectSingleNode("/prefs/recenturls");
                if (i != null)
                {
                    // The same ordering rule as for recent files applies here, with the url
                    // attribute.
                    MaxRecentUrls = Int32.Parse(i.Attributes.GetNamedItem("value").Value);
                    System.Xml.XmlNode i2 = i.LastChild;
                    while (i2 != null)
                    {
                        AddRecentUrl(i2.Attributes.GetNamedItem("url").Value);
                        i2 = i2.PreviousSibling;
                    }
                }
                // Update settings are optional, so files that lack them still load and keep the
                // current field values.
                i = g.SelectSingleNode("/prefs/checkupdate");
                if (i != null)
                {
                    CheckUpdate = Boolean.Parse(i.Attributes.GetNamedItem("value").Value);
                }
                i = g.SelectSingleNode("/prefs/ignoredupdate");
                if (i != null)
                {
                    IgnoredUpdate = i.Attributes.GetNamedItem("value").Value;
                }

                //Analysing XML data went ok
                return true;

            }
            catch (Exception)
            {
                if (h != null) h.Close();
            }
            return false;
        }

        /// <summary>
        /// The whole document is built in memory first, so an exception while writing XML leaves
        /// the existing file untouched; only the final write replaces it. Returns false on any
        /// exception.
        /// </summary>
        internal bool Save(string f)
        {
            try
            {
                System.IO.MemoryStream g = new System.IO.MemoryStream();
                System.Xml.XmlTextWriter h = new System.Xml.XmlTextWriter(g, System.Text.Encoding.UTF8);
                h.Formatting = System.Xml.Formatting.Indented;
                h.WriteStartDocument();
                h.WriteStartElement("prefs");
                h.WriteStartElement("versionnumber");
                // FileVersion is written, not CurrentVersion, so saving a file loaded from a newer
                // version keeps that newer number.
                h.WriteAttributeString("value", FileVersion);
                h.WriteEndElement();
                h.WriteStartElement("lineson");
                h.WriteAttributeString("value", LinesOn.ToString());
                h.WriteEndElement();
                h.WriteStartElement("backgroundon");
                h.WriteAttributeString("value", BackgroundOn.ToString());
                h.WriteEndElement();
                h.WriteStartElement("transtime");
                // Invariant culture keeps the decimal point readable by Load on every locale.
                h.WriteAttributeString("value", TransTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
                h.WriteEndElement();
                h.WriteStartElement("clearcache");
                h.WriteAttributeString("value", ClearCache.ToCode().ToString());
                h.WriteEndElement();
                h.WriteStartElement("lowbitdepth");
                h.WriteAttributeString("value", LowBitDepth.ToString());
                h.WriteEndElement();
                h.WriteStartElement("limitwindowsize");
                h.WriteAttributeString("value", LimitWindowSize.ToString());
                h.WriteEndElement();
                h.WriteStartElement("lowdithering");
                h.WriteAttributeString("value", LowDithering.ToString());
                h.WriteEndElement();
                h.WriteStartElement("vsync");
                h.WriteAttributeString("value", VSync.ToString());
                h.WriteEndElement();
                h.WriteStartElement("showstartupscreen");
                h.WriteAttributeString("value", ShowStartupScreen.ToString());
                h.WriteEndElement();
                h.WriteStartElement("smartcache");
                h.WriteAttributeString("value", SmartCache.ToString());
                h.WriteEndElement();
                h.WriteStartElement("browserwindow");
                if (BrowserWindow.Primary != null)
                {
                    h.WriteStartElement("ratio0");
                    h.WriteStartElement("location");
                    h.WriteAttributeString("x", BrowserWindow.Primary.X.ToString());
                    h.WriteAttributeString("y", BrowserWindow.Primary.Y.ToString());
                    h.WriteEndElement();
                    h.WriteStartElement("size");
                    h.WriteAttributeString("width", BrowserWindow.Primary.Width.ToString());
                    h.WriteAttributeString("height", BrowserWindow.Primary.Height.ToString());
                    h.WriteEndElement();
                    h.WriteEndElement();
                }
                if (BrowserWindow.Secondary != null)
                {
                    h.WriteStartElement("ratio1");
                    h.WriteStartElement("location");
                    h.WriteAttributeString("x", BrowserWindow.Secondary.X.ToString());
                    h.WriteAttributeString("y", BrowserWindow.Secondary.Y.ToString());
                    h.WriteEndElement();
                    h.WriteStartElement("size");
                    h.WriteAttributeString("width", BrowserWindow.Secondary.Width.ToString());
                    h.WriteAttributeString("height", BrowserWindow.Secondary.Height.ToString());
                    h.WriteEndElement();
                    h.WriteEndElement();
                }
                h.WriteEndElement();
                h.WriteStartElement("mapwindow");
                if (MapWindow.Primary != null)
                {
                    h.WriteStartElement("ratio0");
                    h.WriteStartElement("location");
                    h.WriteAttributeString("x", MapWindow.Primary.X.ToString());
                    h.WriteAttributeString("y", MapWindow.Primary.Y.ToString());
                    h.WriteEndElement();
                    h.WriteStartElement("size");
                    h.WriteAttributeString("width", MapWindow.Primary.Width.ToString());
                    h.WriteAttributeString("height", MapWindow.Primary.Height.ToString());
                    h.WriteEndElement();
                    h.WriteEndElement();
                }
                if (MapWindow.Secondary != null)
                {
                    h.WriteStartElement("ratio1");
                    h.WriteStartElement("location");
                    h.WriteAttributeString("x", MapWindow.Secondary.X.ToString());
                    h.WriteAttributeString("y", MapWindow.Secondary.Y.ToString());
                    h.WriteEndElement();
                    h.WriteStartElement("size");
                    h.WriteAttributeString("width", MapWindow.Secondary.Width.ToString());
                    h.WriteAttributeString("height", MapWindow.Secondary.Height.ToString());
                    h.WriteEndElement();
                    h.WriteEndElement();
                }
                h.WriteEndElement();
                h.WriteStartElement("commentwindow");
                if (CommentWindow.Primary != null)
                {
                    h.WriteStartElement("ratio0");
                    h.WriteStartElement("location");
                    h.WriteAttributeString("x", CommentWindow.Primary.X.ToString());
                    h.WriteAttributeString("y", CommentWindow.Primary.Y.ToString());
                    h.WriteEndElement();
                    h.WriteStartElement("size");
                    h.WriteAttributeString("width", CommentWindow.Primary.Width.ToString());
                    h.WriteAttributeString("height", CommentWindow.Primary.Height.ToString());
                    h.WriteEndElement();
                    h.WriteEndElement();
                }
                if (CommentWindow.Secondary != null)
                {
                    h.WriteStartElement("ratio1");
                    h.WriteStartElement("location");
                    h.WriteAttributeString("x", CommentWindow.Secondary.X.ToString());
                    h.WriteAttributeString("y", CommentWindow.Secondary.Y.ToString());
                    h.WriteEndElement();
                    h.WriteStartElement("size");
                    h.WriteAttributeString("width", CommentWindow.Secondary.Width.ToString());
                    h.WriteAttributeString("height", CommentWindow.Secondary.Height.ToString());
                    h.WriteEndElement();
                    h.WriteEndElement();
                }
                h.WriteEndElement();
                h.WriteStartElement("recentfiles");
                // The count attribute is written only for information; Load ignores it and counts
                // the child elements.
                h.WriteAttributeString("count", RecentFiles.Count.ToString());
                // The value attribute holds the list limit, not the number of entries.
                h.WriteAttributeString("value", MaxRecentFiles.ToString());
                foreach (string i in RecentFiles)
                {
                    h.WriteStartElement("recentfile");
                    h.WriteAttributeString("path", i);
                    h.WriteEndElement();
                }
                h.WriteEndElement();
                h.WriteStartElement("recenturls");
                h.WriteAttributeString("count", RecentUrls.Count.ToString());
                h.WriteAttributeString("value", MaxRecentUrls.ToString());
                foreach (string j in RecentUrls)
                {
                    h.WriteStartElement("recenturl");
                    h.WriteAttributeString("url", j);
                    h.WriteEndElement();
                }
                h.WriteEndElement();
                h.WriteStartElement("checkupdate");
                h.WriteAttributeString("value", CheckUpdate.ToString());
                h.WriteEndElement();
                h.WriteStartElement("ignoredupdate");
                // IgnoredUpdate is written as an attribute value; Load reads it back only when the
                // element exists.
                h.WriteAttributeString("value", IgnoredUpdate);
                h.WriteEndElement();
                h.WriteEndElement();
                h.WriteEndDocument();
                h.Close();



                //Save array to file
                //Make sure that directory exists
                string k = System.IO.Path.GetDirectoryName(f);
                // GetDirectoryName returns an empty string or null for a bare file name, which
                // makes these calls throw and the save return false.
                if (!System.IO.Directory.Exists(k))
                {
                    System.IO.Directory.CreateDirectory(k);
                }

                //Create or overwrite file
                System.IO.StreamWriter l = new System.IO.StreamWriter(f, false, System.Text.Encoding.UTF8);
                // The buffered bytes are turned back into text and written through a UTF-8 writer,
                // replacing any earlier content of the file.
                l.Write(global::Spots.Utf8Text.Decode(g.ToArray()));
                l.Close();

                //Save has been successful
                return true;

            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Reset settings
        /// </summary>
        internal bool ResetToDefaults(string f)
        {
            // Stamping the running version means the defaults written now will not be reset again
            // by the version check in Load.
            FileVersion = CurrentVersion;

            //Settings values
            LinesOn = false;
            BackgroundOn = true;
            // Transition time defaults to one and a half, in whatever unit the renderer uses.
            TransTime = 1.5f;
            ClearCache = global::Spots.AutoSaveMode.FirstRun;
            // Screens below 32 bits per pixel default to low bit depth; VSync ends up on in both
            // branches.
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
            return Save(f);
        }

        /// <summary>
        /// Insert emtry at the top of the list of most recently loaded files.
        /// </summary>
        internal void AddRecentFile(string f)
        {
            // At most one existing copy is removed, which is enough because the list never holds
            // duplicates; the loop breaks at once, so changing the list while enumerating does not
            // throw.
            foreach (string g in RecentFiles)
            {
                if (g == f)
                {
                    RecentFiles.Remove(g);
                    break;
                }
            }
            // The newest entry is at index zero. With a limit of 5 and 5 entries, adding a sixth
            // new path drops the entry at index 5, the oldest. A limit of zero or less leaves the
            // list empty after each add.
            RecentFiles.Insert(0, f);

            //Limit size
            while (RecentFiles.Count > MaxRecentFiles)
            {
                RecentFiles.RemoveAt(RecentFiles.Count - 1);
            }
        }

        /// <summary>
        /// Insert emtry at the top of the list of most recently loaded urls.
        /// </summary>
        internal void AddRecentUrl(string f)
        {
            // Same rule as AddRecentFile: one matching entry is moved to the front, and the oldest
            // entries are trimmed beyond MaxRecentUrls.
            foreach (string g in RecentUrls)
            {
                if (g == f)
                {
                    RecentUrls.Remove(g);
                    break;
                }
            }
            RecentUrls.Insert(0, f);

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
        public static int CompareVersions(string f, string g)
        {
            // Each version is wrapped in a two-item array with an empty second item, the shape the
            // comparer takes; a result of -1 means the first version is older.
            string[] h = new string[2] { f, "" };
            string[] i = new string[2] { g, "" };
            global::Controls.VersionComparer j = new global::Controls.VersionComparer();
            return j.Compare(h, i);
        }
    }
}
