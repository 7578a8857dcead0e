/*
 * Defines integer-backed enumeration classes for directions, aspect ratios and auto-save modes on
 * a shared base, a rectangle type with a hotspot subclass, and two persistence types.
 * ResourceArchive keeps named byte blobs in three parallel lists and reads or writes them as one
 * file: a big-endian header followed by the blobs placed back to back. FlyFile holds one point's
 * data for four directions (image, hotspots, comment, view name, sound, move), indexed by
 * Direction ordinal minus one, and converts it to and from a UTF-8 XML document. Each FlyFile
 * setter raises a dirty flag, and Serialize clears it.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using Controls;
using Navigation;
using Spots;
using Layout;
using DocViewer;
using System.Globalization;

using System.Collections;
using System.Xml;

namespace Controls
{
    /// <summary>
    /// Base for class-style enumerations. Each instance carries an int Value, and instances built
    /// through the int constructor are recorded in the shared Instances list so FromValue can find
    /// them by value.
    /// </summary>
    public class EnumBase
    {
        /// <summary>
        /// Declared before Unset so the list exists when Unset's constructor adds to it, because
        /// static fields initialize in textual order. Subclass constructors call the parameterless
        /// base constructor, so subclass instances are not added here.
        /// </summary>
        protected static ArrayList Instances = new ArrayList();
        protected static readonly string[] Names = new string[] { "Not Set" };
        public static readonly int Limit = 0;
        public static readonly EnumBase Unset = new EnumBase(-1);

        protected int Value;

        /// <summary>
        /// Used by subclasses; it leaves Value at 0 and registers nothing.
        /// </summary>
        protected EnumBase() { }

        protected EnumBase(int val)
        {
            Value = val;
            Instances.Add(this);
        }

        public static string GetName(EnumBase e)
        {
            // Value must lie in (-2, Limit) to index Names at Value + 1. With Limit at 0, only
            // Unset (-1) passes and maps to Names[0], "Not Set"; Value 0 or higher returns an
            // empty string.
            if (e.Value < Limit && e.Value > -2)
                return Names[e.Value + 1];
            else
                return "";
        }
        public override string ToString() { return GetName(this); }

        /// <summary>
        /// Reference comparison, since Equals falls through to object.Equals: two distinct
        /// instances with the same Value are not equal. A null first argument returns false instead
        /// of throwing.
        /// </summary>
        public static bool Equal(EnumBase e1, EnumBase e2)
        {
            if ((object)e1 == null) return false;
            return e1.Equals(e2);
        }

        /// <summary>
        /// Unlike Equal, a null first argument throws NullReferenceException here.
        /// </summary>
        public static bool NotEqual(EnumBase e1, EnumBase e2)
        {
            return !e1.Equals(e2);
        }
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Virtual, so subclasses such as Direction can change the code returned through an
        /// EnumBase reference; CodeOf always returns the raw Value.
        /// </summary>
        public virtual int ToCode() { return CodeOf(this); }
        public static int CodeOf(EnumBase e) { return e.Value; }

        /// <summary>
        /// Linear scan over Instances that returns the first match, or null when no registered
        /// instance has that value.
        /// </summary>
        public static EnumBase FromValue(int id)
        {
            foreach (EnumBase en in Instances)
                if (en.Value == id) return en;
            return null;
        }

        protected enum Code
        {
            NotSet = -1,
            Count = 0
        }
    }
}

namespace Layout
{
    /// <summary>
    /// Aspect-ratio enumeration. Value indexes Labels and Ratios at Value + 1, so NotSet (-1) maps
    /// to slot 0 and a ratio of 0.
    /// </summary>
    internal class AspectRatio : EnumBase
    {
        /// <summary>
        /// Must stay declared above the instances below so it is initialized before their
        /// constructors add to it.
        /// </summary>
        protected static ArrayList AllRatios = new ArrayList();
        public static readonly int RatioCount = 2;
        internal static readonly AspectRatio NotSet = new AspectRatio(-1);
        internal static readonly AspectRatio Ratio4By3 = new AspectRatio(0);
        internal static readonly AspectRatio Ratio3By2 = new AspectRatio(1);
        protected static readonly string[] Labels = new string[] { "Not Set", "4:3", "3:2" };
        protected static readonly float[] Ratios = new float[] { 0f, 1.3333334f, 1.5f };

        protected AspectRatio() { }

        protected AspectRatio(int val)
        {
            Value = val;
            AllRatios.Add(this);
        }

        /// <summary>
        /// Example: Ratio3By2 has Value 1, so RatioOf returns Ratios[2], which is 1.5. A Value
        /// outside -1..1 throws IndexOutOfRangeException.
        /// </summary>
        public static float RatioOf(AspectRatio e) { return Ratios[e.Value + 1]; }

        /// <summary>
        /// Hides ToCode instead of overriding it. Called on an AspectRatio reference it returns the
        /// float ratio, but through an EnumBase reference it returns the int Value.
        /// </summary>
        public new float ToCode() { return RatioOf(this); }

        public static int SlotOf(AspectRatio e) { return e.Value; }

        /// <summary>
        /// Searches AllRatios, not EnumBase.Instances, and returns null for an unknown slot.
        /// </summary>
        public static AspectRatio FromSlot(int id)
        {
            foreach (AspectRatio ratio in AllRatios)
                if (ratio.Value == id) return ratio;
            return null;
        }

        public static string LabelOf(AspectRatio e) { return ""; }

        public override string ToString() { return LabelOf(this); }

        protected enum RatioChoice
        {
            NotSet = -1,
            Ratio_4_3 = 0,
            Ratio_3_2 = 1,
            Count = 2
        }
    }

    /// <summary>
    /// Axis-aligned rectangle stored as its four edges. Width and height are derived, so they are
    /// negative when Right &lt; Left or Bottom &lt; Top.
    /// </summary>
    internal class HitBox
    {
        internal Single Left;
        internal Single Right;
        internal Single Top;
        internal Single Bottom;

        internal Single GetWidth()
        {
            return Right - Left;
        }

        /// <summary>
        /// Keeps Left fixed and moves Right; SetHeight likewise keeps Top and moves Bottom.
        /// </summary>
        internal void SetWidth(Single newWidth)
        {
            Right = Left + newWidth;
        }

        internal Single GetHeight()
        {
            return Bottom - Top;
        }

        internal void SetHeight(Single newHeight)
        {
            Bottom = Top + newHeight;
        }

        public HitBox() { }

        public HitBox(Single left, Single top, Single right, Single bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }


        /// <summary>
        /// Edges are inclusive, and Top is expected to be no greater than Bottom. For a box (0, 0,
        /// 10, 5) the point (10, 5) is inside, but with Top and Bottom swapped no point is.
        /// </summary>
        public virtual bool Contains(Single x, Single y)
        {
            return (Left <= x
                && x <= Right
                && Top <= y
                && y <= Bottom);
        }

        public override String ToString()
        {
            return "";
        }
    }
}

namespace Spots
{
    /// <summary>
    /// Static UTF-8 helpers; the private constructor prevents instances.
    /// </summary>
    public class Utf8Text
    {
        private Utf8Text() { }

        /// <summary>
        /// Decodes the bytes, then drops the first character of the result, so text decoding to
        /// "xabc" returns "abc". The decoded string must have at least one character or Substring
        /// throws.
        /// </summary>
        public static string Decode(byte[] data)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            string text = encoding.GetString(data);
            text = text.Substring(1, text.Length - 1);
            return text;
        }

        /// <summary>
        /// GetBytes never emits a byte-order mark, so Decode(Encode("abc")) returns "bc".
        /// </summary>
        public static byte[] Encode(string text)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] bytes = encoding.GetBytes(text);
            return bytes;
        }
    }

    /// <summary>
    /// Auto-save timing enumeration. The values skip 3, so ModeFor(3) finds nothing and returns
    /// null.
    /// </summary>
    internal class AutoSaveMode : EnumBase
    {
        /// <summary>
        /// Declared above the instances so it exists when their constructors add to it. The public
        /// int constructor adds every new instance, so ModeFor returns the earliest one created
        /// with a given value.
        /// </summary>
        protected static ArrayList Modes = new ArrayList();
        public static readonly int ModeCount = 5;
        internal static readonly AutoSaveMode NoMode = new AutoSaveMode(-1);
        internal static readonly AutoSaveMode Never = new AutoSaveMode(0);
        internal static readonly AutoSaveMode OnQuit = new AutoSaveMode(1);
        internal static readonly AutoSaveMode OnProjectClose = new AutoSaveMode(2);
        internal static readonly AutoSaveMode FirstRun = new AutoSaveMode(4);
        protected static readonly string[] ModeLabels = new string[] { "Not Set", "Never", "On Quit", "On Project Close", "", "First Run" };

        public AutoSaveMode() { }

        public AutoSaveMode(int val)
        {
            Value = val;
            Modes.Add(this);
        }

        public static int ValueOf(AutoSaveMode e) { return e.Value; }

        public static AutoSaveMode ModeFor(int id)
        {
            foreach (AutoSaveMode mode in Modes)
                if (mode.Value == id) return mode;
            return null;
        }

        protected enum Timing
        {
            NotSet = -1,
            Never = 0,
            OnQuit = 1,
            OnProjectClose = 2,
            FirstRun = 4,
            Count = 5
        }
    }
}

namespace Configuration
{
    /// <summary>
    /// In-memory archive of named byte blobs. Index i of entryNames, entryData and entrySizes
    /// describes one entry, so every add or replace touches all three lists together.
    /// </summary>
    class ResourceArchive
    {
        #region Member Fields
        private string archivePath;
        /// <summary>
        /// Names can repeat when entries are added through AddFileEntry; lookups return the first
        /// match.
        /// </summary>
        private ArrayList entryNames = new ArrayList();
        private ArrayList entryData = new ArrayList();
        /// <summary>
        /// Recorded byte counts. Save writes this many bytes of each blob, so a size must not
        /// exceed its array's length.
        /// </summary>
        private ArrayList entrySizes = new ArrayList();
        #endregion

        internal ResourceArchive(string path)
        {
            this.archivePath = path;
        }

        internal string GetPath()
        {
            return this.archivePath;
        }

        /// <summary>
        /// Only stores the path; LoadArchive and Save use it on their next call.
        /// </summary>
        internal bool SetPath(string path)
        {
            try
            {
                this.archivePath = path;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first entry whose name ends with ".flys" (ordinal, case-sensitive) and puts
        /// its recorded size in length. The stored array itself is returned, not a copy. With no
        /// match, length is 0 and the result is null.
        /// </summary>
        internal byte[] FindFlyData(out int length)
        {
            int index;
            bool found = false;

            for (index = 0; index < entryNames.Count; index++)
            {
                if (((string)entryNames[index]).EndsWith(".flys", StringComparison.Ordinal))
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                length = (int)entrySizes[index];
                return (byte[])entryData[index];
            }
            else
            {
                length = 0;
                return null;
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match, with the same result rules as FindFlyData.
        /// </summary>
        internal byte[] FindEntry(String entryName, out int length)
        {
            int index;
            bool found = false;

            for (index = 0; index < entryNames.Count; index++)
            {
                if (((string)entryNames[index]).Equals(entryName))
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                length = (int)entrySizes[index];

                return (byte[])entryData[index];
            }
            else
            {
                length = 0;
                return null;
            }
        }

        /// <summary>
        /// Reads the whole file at filePath and appends it under entryName without checking for an
        /// existing entry of that name. The lists change only after the read succeeds, so a failure
        /// returns false and leaves the archive as it was.
        /// </summary>
        internal bool AddFileEntry(string filePath, String entryName)
        {
            FileStream stream = null;
            try
            {
                BinaryReader reader;
                int size;

                stream = new FileStream(filePath, FileMode.Open);

                reader = new BinaryReader(stream);
                size = (int)stream.Length;
                byte[] bytes = new Byte[size];
                reader.Read(bytes, 0, size);
                reader.Close();
                stream.Close();

                this.entryNames.Add(entryName);
                this.entrySizes.Add(size);
                this.entryData.Add(bytes);
                return true;
            }
            catch (Exception)
            {
                if (stream != null) stream.Close();
                return false;
            }
        }

        /// <summary>
        /// Replaces the data and size of the first entry named entryName, or appends a new entry.
        /// The array is stored as given, so later changes by the caller show up in the archive.
        /// </summary>
        internal bool PutEntry(byte[] data, int size, string entryName)
        {
            try
            {
                int index;
                bool found = false;

                for (index = 0; index < entryNames.Count; index++)
                {
                    if (((string)entryNames[index]).Equals(entryName))
                    {
                        entrySizes[index] = size;
                        entryData[index] = data;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    this.entryNames.Add(entryName);
                    this.entrySizes.Add(size);
                    this.entryData.Add(data);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fails when newName is already used, which includes newName equal to oldName, or when
        /// oldName is absent; otherwise it renames the first match.
        /// </summary>
        internal bool RenameEntry(string oldName, string newName)
        {
            int index;

            for (index = 0; index < entryNames.Count; index++)
            {
                if (((string)entryNames[index]).Equals(newName))
                {
                    return false;
                }
            }

            for (index = 0; index < entryNames.Count; index++)
            {
                if (((string)entryNames[index]).Equals(oldName))
                {
                    entryNames[index] = newName;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sum of the recorded sizes, which equals the number of payload bytes Save writes after
        /// the header.
        /// </summary>
        internal int TotalSize()
        {
            int index;

            int total = 0;

            for (index = 0; index < entrySizes.Count; index++)
            {
                total += (int)entrySizes[index];
            }
            return total;
        }

        /// <summary>
        /// Writes each entry except "assetdict" to folder + name. The strings are joined without a
        /// separator, so folder should end with one. A target whose full path does not start with
        /// the root from ExtractRoot is skipped. Any exception returns false and leaves already
        /// written files in place.
        /// </summary>
        internal bool ExtractAll(string folder)
        {
            try
            {
                string root = ExtractRoot(folder);

                for(int index= 0; index<entryNames.Count; index++)
                {
                    if(!((String)entryNames[index]).Equals("assetdict"))
                    {
                        FileStream stream;
                        BinaryWriter writer;

                        // Example: folder "C:\out" gives root "C:\" and, for entry "a.png", target
                        // "C:\outa.png"; folder "C:\out\" gives target "C:\out\a.png".
                        string target = Path.GetFullPath(folder + (string)entryNames[index]);
                        if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        stream = new FileStream(target, FileMode.Create);

                        writer = new BinaryWriter(stream);
                        writer.Write((byte[])entryData[index]);
                        writer.Close();
                        stream.Close();
                    }
                }
            
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces all entries with the contents of the file at archivePath. Every integer is
        /// 4-byte big-endian. The layout is: header length (counting its own 4 bytes), then per
        /// entry name length, UTF-8 name, offset and size, then the blobs back to back. There is no
        /// exception handling here, so I/O or format errors reach the caller.
        /// </summary>
        internal bool LoadArchive()
        {
            FileStream stream;
            BinaryReader reader;
            stream = new FileStream(this.archivePath, FileMode.Open);

            reader = new BinaryReader(stream);
            int wordSize = 4;

            byte[] buffer = new byte[wordSize];
            reader.Read(buffer, 0, wordSize);
            int headerLength = BitConverter.ToInt32(buffer, 0);
            // NetworkToHostOrder converts the big-endian value to host order, swapping bytes on
            // little-endian machines.
            headerLength = System.Net.IPAddress.NetworkToHostOrder(headerLength);
            buffer = null;
            // Subtracts the length word already read, leaving the size of the entry records.
            // Example: one entry named "a.flys" takes 4 + 6 + 4 + 4 = 18 bytes, so the file stores
            // 22 and 18 bytes are read here.
            headerLength = headerLength - wordSize;

            buffer = new byte[headerLength];
            reader.Read(buffer, 0, headerLength);

            // Cleared only after the header is read. An exception before this point leaves the old
            // entries; one after it leaves the archive partly filled.
            entryNames.Clear();
            entryData.Clear();
            entrySizes.Clear();

            ArrayList offsets = new ArrayList();

            string entryName;

            // Each record advances position by 12 plus its name length, and the loop expects the
            // records to end exactly at headerLength.
            int position = 0;
            while(position < headerLength)
            {
                int nameLength = BitConverter.ToInt32(buffer, position);
                nameLength = System.Net.IPAddress.NetworkToHostOrder(nameLength);
                position += wordSize;

				entryName = System.Text.Encoding.UTF8.GetString(buffer, position, nameLength);

                position += nameLength;
                int entryOffset = BitConverter.ToInt32(buffer, position);
                entryOffset = System.Net.IPAddress.NetworkToHostOrder(entryOffset);
                position += wordSize;

                int entrySize = BitConverter.ToInt32(buffer, position);
                entrySize = System.Net.IPAddress.NetworkToHostOrder(entrySize);
                position += wordSize;


                this.entryNames.Add(entryName);
                this.entrySizes.Add(entrySize);
                offsets.Add(entryOffset);
            }


            entryName = null;
            buffer = null;




            // Blobs are read one after another in header order, which is the order Save writes
            // them; each read takes the entry's recorded size.
            for (int index = 0; index < offsets.Count; index++)
            {
                buffer = new byte[(int)entrySizes[index]];
                reader.Read(buffer, 0, (int)entrySizes[index]);
                this.entryData.Add(buffer);
            }

            reader.Close();
            stream.Close();
            return true;
        }

        /// <summary>
        /// Writes the header and then each blob to archivePath, overwriting any existing file. The
        /// header is built in a growable buffer that starts at 4096 bytes. Its first 4 bytes are
        /// reserved for the total header length, which is filled in once all records are written.
        /// </summary>
        internal bool Save()
        {
            FileStream stream = null;
            try
            {
                // Running payload offset. Each entry's offset is the sum of the sizes before it,
                // counted from the start of the payload, not from the start of the file.
                int offset = 0;
                int wordSize = 4;
                int idx = wordSize;
                

                byte[] buffer = new byte[4096];
                int buflen = buffer.Length;
                for (int i = 0; i < entryNames.Count; i++)
                {
                    byte[] nameChars = System.Text.Encoding.UTF8.GetBytes((String)entryNames[i]);
                    int netLength;
                    int nameLength = nameChars.Length;
                    int entryOffset = offset;
                    int entrySize = (int)entrySizes[i];
                    offset += entrySize;

                    // Each field is preceded by a capacity check, and GrowBuffer enlarges the
                    // buffer by half per check, for example from 4096 to 6144 bytes.
                    if (idx + wordSize > buflen)
                    {
                        buffer = GrowBuffer(buffer, out buflen);
                    }

                    netLength = System.Net.IPAddress.HostToNetworkOrder(nameLength);
                    Buffer.BlockCopy(BitConverter.GetBytes(netLength), 0, buffer, idx, wordSize);
                    idx += wordSize;

                    if (idx + nameLength > buflen)
                    {
                        buffer = GrowBuffer(buffer, out buflen);
                    }
                    Buffer.BlockCopy(nameChars, 0, buffer, idx, nameLength);
                    idx += nameLength;

                    if (idx + wordSize > buflen)
                    {
                        buffer = GrowBuffer(buffer, out buflen);
                    }
                    entryOffset = System.Net.IPAddress.HostToNetworkOrder(entryOffset);
                    Buffer.BlockCopy(BitConverter.GetBytes(entryOffset), 0, buffer, idx, wordSize);
                    idx += wordSize;

                    if (idx + wordSize > buflen)
                    {
                        buffer = GrowBuffer(buffer, out buflen);
                    }
                    entrySize = System.Net.IPAddress.HostToNetworkOrder(entrySize);
                    Buffer.BlockCopy(BitConverter.GetBytes(entrySize), 0, buffer, idx, wordSize);
                    idx += wordSize;


                    
                }

                // idx now counts the length word plus all records, the same total LoadArchive
                // reads first.
                int headerLength = idx;
                headerLength = System.Net.IPAddress.HostToNetworkOrder(headerLength);
                Buffer.BlockCopy(BitConverter.GetBytes(headerLength), 0, buffer, 0, wordSize);

                // FileMode.Create truncates the file, so a failure while writing leaves it
                // incomplete; the catch only closes the stream and returns false.
                stream = new FileStream(this.archivePath, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(buffer, 0, idx);

                for (int index = 0; index < entryData.Count; index++)
                {
                    writer.Write((byte[])entryData[index], 0, (int)entrySizes[index]);
                }

                writer.Close();
                stream.Close();
                buffer = null;
                return true;
            }
            catch (Exception)
            {
                if (stream != null) stream.Close();
                return false;
            }
        }

        /// <summary>
        /// Builds the absolute directory, with a trailing separator, that extracted paths must stay
        /// under. An empty or null folder means the current directory. A folder without a trailing
        /// separator is treated as a file path, so its parent directory is used.
        /// </summary>
        private static string ExtractRoot(string folder)
        {
            string separator = Path.DirectorySeparatorChar.ToString();
            if (string.IsNullOrEmpty(folder))
            {
                folder = "." + separator;
            }
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(separator))
            {
                root = Path.GetDirectoryName(root) ?? root;
            }
            if (!root.EndsWith(separator))
            {
                root += separator;
            }
            return root;
        }

        private byte[] AllocateBuffer(uint size)
        {
            return new byte[(long)size];
        }

        /// <summary>
        /// Returns a copy 1.5 times larger and reports the new length. If that size would exceed 10
        /// MiB (10,485,760 bytes), it shows a message box and ends the process with exit code 0.
        /// </summary>
        private byte[] GrowBuffer(byte[] coll, out int newlen)
        {
            
            int oldLength = coll.Length;
            if ((float)oldLength*1.5 > (1024 * 1024 * 10))
            {
                MessageBox.Show("Unceremoniously Exiting do to trying to assign too much memory.");
                Environment.Exit(0);
            }
            
            byte[] ret = new byte[(int)((float)oldLength * 1.5f)];
            Buffer.BlockCopy(coll, 0, ret, 0, oldLength);
            newlen = ret.Length;

            return ret;
        }
    }

    /// <summary>
    /// One point's data for four directions. Each per-direction array is indexed by Direction
    /// ordinal minus one, from North at 0 to West at 3, which is also the order of the north, east,
    /// south and west elements in the XML.
    /// </summary>
    class FlyFile
    {
        #region Constant Definitions

        internal const string FormatVersion = "1.0";

        #endregion

        #region Member Fields

        /// <summary>
        /// Set by the constructor, by every setter and by GetHotSpots. Cleared only by Serialize or
        /// SetDirty(false).
        /// </summary>
        private bool dirty;
        private string version;
        private string name;
		private uint reservedA;
		private uint reservedB;
        private string[] images = new string[Direction.DirectionCount];
        private HotSpot[][] hotSpots = new HotSpot[Direction.DirectionCount][];
        /// <summary>
        /// -1 means no box list for that side, so Serialize writes no clr element. Load sets the
        /// count from the clr number attribute.
        /// </summary>
        private int[] boxCounts = new int[Direction.DirectionCount];
        private string[] comments = new string[Direction.DirectionCount];
        private string[] viewNames = new string[Direction.DirectionCount];
        private string[] sounds = new string[Direction.DirectionCount];
        private string[] moves = new string[Direction.DirectionCount];
        bool reservedFlag = false;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Starts dirty with version "1.5", every string null, and HotSpot.MaxBoxes blank hotspots
        /// per side, so Load can fill boxes in place without allocating.
        /// </summary>
        internal FlyFile()
        {
            this.dirty = true;
            this.version = "1.5";
            this.name = null;

            for (int side = 0; side < Direction.DirectionCount; side++)
            {
                this.images[side] = null;
                this.hotSpots[side] = new HotSpot[HotSpot.MaxBoxes];

                for (int idx = 0; idx < HotSpot.MaxBoxes; idx++)
                {
                    this.hotSpots[side][idx] = new HotSpot();
                    this.hotSpots[side][idx].Link = null;
                    this.hotSpots[side][idx].Text = null;
                    this.hotSpots[side][idx].Comments = null;
                    this.hotSpots[side][idx].Facing = SpotType.NotSet;
                }

                boxCounts[side] = -1;
                this.comments[side] = null;
                this.sounds[side] = null;
                this.moves[side] = null;
                this.viewNames[side] = null;
            }

			this.reservedA = 4;
            this.reservedB = 4;
            reservedFlag = false;
        
        }
        #endregion

        #region Acessers


        internal bool IsDirty()
        {
            return this.dirty;
        }

        internal void SetDirty(bool value)
        {
            this.dirty = value;
        }

        internal bool SetVersion(string value)
        {
            try
            {
                SetDirty(true);
                this.version = value;
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Each setter marks the object dirty before storing. A direction without a slot, such as
        /// NoDirection (ordinal 0, index -1), or a null direction throws inside the try and returns
        /// false, but the dirty flag is already set by then.
        /// </summary>
        internal bool SetImage(string value, Direction dir)
        {
            try
            {
                SetDirty(true);
                this.images[Direction.OrdinalOf(dir) - 1] = value;
                return true;
            }
            catch (Exception) { return false; }
        }


        internal bool SetHotSpots(HotSpot[] spots, Direction dir)
        {
            return false;
        }

        internal bool SetBoxCount(int count, Direction dir)
        {

            try
            {
                SetDirty(true);
                this.boxCounts[Direction.OrdinalOf(dir) - 1] = count;
                return true;
            }
            catch (Exception) { return false; }
        }

        internal bool SetComment(string comment, Direction dir)
        {
            try
            {
                SetDirty(true);
                this.comments[Direction.OrdinalOf(dir) - 1] = comment;
                return true;
            }
            catch (Exception) { return false; }

        }

        internal bool SetSound(string sound, Direction dir)
        {
            try
            {
                SetDirty(true);
                this.sounds[Direction.OrdinalOf(dir) - 1] = sound;
                return true;
            }
            catch (Exception) { return false; }

        }

        internal bool SetMove(string move, Direction dir)
        {
            try
            {
                SetDirty(true);
                this.moves[Direction.OrdinalOf(dir) - 1] = move;
                return true;
            }
            catch (Exception) { return false; }

        }

        internal bool SetViewName(string viewName, Direction dir)
        {
            try
            {
                SetDirty(true);
                this.viewNames[Direction.OrdinalOf(dir) - 1] = viewName;
                return true;
            }
            catch (Exception) { return false; }
        }

        internal bool SetName(string value)
        {
            try
            {
                SetDirty(true);
                this.name = value;
                return true;
            }
            catch (Exception) { return false; }
        }

        internal string GetVersion()
        {
            return this.version;
        }

        internal string GetImage(Direction dir)
        {
            try
            {
                return this.images[Direction.OrdinalOf(dir) - 1];
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Sets the dirty flag although it only reads. It returns the stored array itself, so
        /// changes made by the caller land in this object.
        /// </summary>
        internal HotSpot[] GetHotSpots(Direction dir)
        {
            try
            {
                SetDirty(true);
                return this.hotSpots[Direction.OrdinalOf(dir) - 1];
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Returns -2 for an invalid direction, distinct from -1, which means no boxes were ever
        /// set.
        /// </summary>
        internal int GetBoxCount(Direction dir)
        {
            try
            {
                return this.boxCounts[Direction.OrdinalOf(dir) - 1];
            }
            catch (Exception) { return -2; }
        }

        internal string GetComment(Direction dir)
        {
            try
            {
                return this.comments[Direction.OrdinalOf(dir) - 1];
            }
            catch (Exception) { return null; }
        }

        internal string GetSound(Direction dir)
        {
            try
            {
                return this.sounds[Direction.OrdinalOf(dir) - 1];
            }
            catch (Exception) { return null; }
        }

        internal string GetMove(Direction dir)
        {
            try
            {
                return this.moves[Direction.OrdinalOf(dir) - 1];
            }
            catch (Exception) { return null; }
        }

        internal string GetViewName(Direction dir)
        {
            try
            {
                return this.viewNames[Direction.OrdinalOf(dir) - 1];
            }
            catch (Exception) { return null; }

        }

        internal string GetName()
        {
            return this.name;
        }

        #endregion

        #region File I/O

        /// <summary>
        /// Returns false only when Preferences2.CompareVersions gives exactly 1 for this version
        /// against FormatVersion; any other result counts as not current.
        /// </summary>
        internal bool IsNotCurrentVersion()
        {
            if (Preferences2.CompareVersions(this.version, FormatVersion) == 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills this object from XML bytes. A non-null data array is copied and sets length;
        /// otherwise the file at filePath is read and length becomes its size. Only a failed file
        /// read returns false without throwing; malformed XML, a missing point, filetype or
        /// direction element, or a bad number throws. Fields the XML omits keep their current
        /// values, and the dirty flag is not changed.
        /// </summary>
        internal bool Load(string filePath, byte[] data, ref int length)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, the XML parser does not fetch external DTDs or entities.
            document.XmlResolver = null;

            byte[] raw = new Byte[0];
            if (data != null)
            {
                raw = (byte[])data.Clone();
                length = raw.Length;
            }
            else
            {
                FileStream stream = null;
                try
                {
                    stream = new FileStream(filePath, FileMode.Open);

                    BinaryReader reader = new BinaryReader(stream);
                    length = (int)stream.Length;
                    raw = new Byte[length];
                    reader.Read(raw, 0, length);
                    reader.Close();
                    stream.Close();
                }
                catch (Exception)
                {
                    if (stream != null) stream.Close();
                    return false;
                }
            }

            // The raw bytes pass through ReadOnlyBuffer.WrapUnmanagedMemory with false. The length
            // bytes at the returned pointer are copied back and decoded as UTF-8 text.
            IntPtr buffer = ReadOnlyBuffer.WrapUnmanagedMemory(raw, (uint)length, false);
            Byte[] plain = new Byte[length];
            System.Runtime.InteropServices.Marshal.Copy(buffer, plain, 0, length);
            String xml = System.Text.Encoding.UTF8.GetString(plain);
            document.LoadXml(xml.ToString());

            XmlNode point = document.SelectSingleNode("/point");


            // Any document whose filetype text is not exactly "flyfile" is rejected with false.
            if (!point.SelectSingleNode("filetype").FirstChild.Value.Equals("flyfile"))
            {
                return false;
            }

            XmlNode nameNode = point.SelectSingleNode("name");

            if ((nameNode != null) && (nameNode.HasChildNodes))
            {
                this.name = nameNode.FirstChild.Value;
            }

            XmlNode versionNode = point.SelectSingleNode("version");
            if ((versionNode != null) && (versionNode.HasChildNodes))
            {
                this.version = (string)versionNode.FirstChild.Value.Clone();
                // A missing version or the literal "empty" becomes "0.0", which
                // IsNotCurrentVersion then compares.
                if (version == "empty")
                {
                    version = "0.0";
                }
            }
            else
            {
                version = "0.0";
            }


            // Same order as Direction values 0 to 3 and as Serialize writes them. Each of the four
            // elements must exist.
            string[] sideNames = new string[] { "north", "east", "south", "west" };

            for (int side = 0; side < Direction.DirectionCount; side++)
            {
                XmlNode sideNode = point.SelectSingleNode(sideNames[side]);

                XmlNode node = sideNode.SelectSingleNode("img");
                if ((node != null) && (node.HasChildNodes))
                {
                    this.images[side] = (string)node.FirstChild.Value.Clone();
                    // The text "empty" is stored as null.
                    if (images[side] == "empty")
                    {
                        images[side] = null;
                    }
                }
                node = sideNode.SelectSingleNode("com");
                if ((node != null) && (node.HasChildNodes))
                {
                    this.comments[side] = (string)node.FirstChild.Value.Clone();
                }

                XmlNode boxesNode = sideNode.SelectSingleNode("clr");
                if ((boxesNode != null) && (boxesNode.HasChildNodes))
                {


                    // The number attribute sets how many box elements, box0 up to boxN-1, are
                    // read, and each must exist. A count above HotSpot.MaxBoxes (250) runs past
                    // the preallocated array and throws.
                    this.boxCounts[side] = Int32.Parse(boxesNode.Attributes.GetNamedItem("number").Value);
                    for (int idx = 0; idx < this.boxCounts[side]; idx++)
                    {
                        XmlNode boxNode = boxesNode.SelectSingleNode("box" + idx);
                        this.hotSpots[side][idx].Left = Single.Parse(boxNode.SelectSingleNode("x1").FirstChild.Value, CultureInfo.InvariantCulture);
                        // Y values are negated on load and again in Serialize: a file y1 of 12.5
                        // becomes Top -12.5 and is written back as 12.5. Numbers use the invariant
                        // culture, so the decimal separator is a period.
                        this.hotSpots[side][idx].Top = (-1) * Single.Parse(boxNode.SelectSingleNode("y1").FirstChild.Value, CultureInfo.InvariantCulture);
                        this.hotSpots[side][idx].Right = Single.Parse(boxNode.SelectSingleNode("x2").FirstChild.Value, CultureInfo.InvariantCulture);
                        this.hotSpots[side][idx].Bottom = (-1) * Single.Parse(boxNode.SelectSingleNode("y2").FirstChild.Value, CultureInfo.InvariantCulture);

                        XmlNode linkNode = boxNode.SelectSingleNode("link");
                        if ((linkNode != null) && (linkNode.HasChildNodes))
                        {
                            this.hotSpots[side][idx].Link = (string)linkNode.FirstChild.Value.Clone();
                        }

                        XmlNode dirNode = boxNode.SelectSingleNode("dir");
                        if ((dirNode != null) && (dirNode.HasChildNodes))
                        {
                            // dir holds the SpotType value as an integer, mapped back through
                            // SpotType.FromValue. A missing dir resets Facing to NotSet.
                            this.hotSpots[side][idx].Facing = SpotType.FromValue(Int32.Parse(dirNode.FirstChild.Value));
                        }
                        else
                        {
                            this.hotSpots[side][idx].Facing = SpotType.NotSet;
                        }



                        XmlNode textNode = boxNode.SelectSingleNode("text");
                        if ((textNode != null) && (textNode.HasChildNodes))
                        {
                            this.hotSpots[side][idx].Text = (string)textNode.FirstChild.Value.Clone();
                        }

                        textNode = boxNode.SelectSingleNode("comments");
                        if ((textNode != null) && (textNode.HasChildNodes))
                        {
                            this.hotSpots[side][idx].Comments = (string)textNode.FirstChild.Value.Clone();
                        }
                    }



                }

                node = sideNode.SelectSingleNode("snd");
                if ((node != null) && (node.HasChildNodes))
                {
                    this.sounds[side] = (string)node.FirstChild.Value.Clone();
                }
                node = sideNode.SelectSingleNode("mov");
                if ((node != null) && (node.HasChildNodes))
                {
                    this.moves[side] = (string)node.FirstChild.Value.Clone();
                }
                node = sideNode.SelectSingleNode("viewname");
                if ((node != null) && (node.HasChildNodes))
                {
                    this.viewNames[side] = (string)node.FirstChild.Value.Clone();
                }
            }


            return true;
        }

        /// <summary>
        /// Writes this object as indented UTF-8 XML and returns the bytes. It also writes them to
        /// filePath when that is not null, sets length to the byte count and clears the dirty flag.
        /// Per side, elements come out in the order img, clr, com, viewname, snd, mov; Load finds
        /// them by name, so the order does not matter to it.
        /// </summary>
        internal byte[] Serialize(string filePath, ref int length)
        {


            MemoryStream memory = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(memory, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();
            writer.WriteStartElement("point");


            // WriteElementString with a null value writes an empty element, which Load skips
            // because it has no child nodes.
            writer.WriteElementString("version", this.version);
            writer.WriteElementString("name", this.name);
            writer.WriteElementString("filetype", "flyfile");

            string[] sideNames;
            sideNames = new string[] { "north", "east", "south", "west" };

            for (int side = 0; side < Direction.DirectionCount; side++)
            {
                writer.WriteStartElement(sideNames[side]);
                writer.WriteElementString("img", this.images[side]);


                // A side never given a count keeps -1 and gets no clr element. A count of 0 writes
                // an empty clr, which Load skips, leaving its count unchanged.
                if (boxCounts[side] != -1)
                {
                    writer.WriteStartElement("clr");
                    writer.WriteAttributeString("number", this.boxCounts[side].ToString());
                    for (int idx = 0; idx < this.boxCounts[side]; idx++)
                    {
                        writer.WriteStartElement("box" + idx);
                        writer.WriteElementString("x1", this.hotSpots[side][idx].Left.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("y1", (-this.hotSpots[side][idx].Top).ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("x2", this.hotSpots[side][idx].Right.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("y2", (-this.hotSpots[side][idx].Bottom).ToString(CultureInfo.InvariantCulture));
                        if ((this.hotSpots[side][idx].Link != null) && (this.hotSpots[side][idx].Link != ""))
                        {
                            writer.WriteElementString("link", this.hotSpots[side][idx].Link);
                        }

                        // Reference comparison against SpotType.NotSet; dir is omitted when Facing
                        // is NotSet.
                        if (EnumBase.NotEqual(this.hotSpots[side][idx].Facing, SpotType.NotSet))
                        {
                            writer.WriteElementString("dir", SpotType.ValueOf(this.hotSpots[side][idx].Facing).ToString());
                        }


                        // Text and comments are written when non-null, even if empty, whereas link
                        // needs a non-empty value.
                        if (this.hotSpots[side][idx].Text != null)
                        {
                            writer.WriteElementString("text", this.hotSpots[side][idx].Text);
                        }

                        if (this.hotSpots[side][idx].Comments != null)
                        {
                            writer.WriteElementString("comments", this.hotSpots[side][idx].Comments);
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                if ((this.comments[side] != null) && (this.comments[side] != ""))
                {
                    writer.WriteElementString("com", this.comments[side]);
                }

                if ((this.viewNames[side] != null) && (this.viewNames[side] != ""))
                {
                    writer.WriteElementString("viewname", this.viewNames[side]);
                }

                if ((this.sounds[side] != null) && (this.sounds[side] != ""))
                {
                    writer.WriteElementString("snd", this.sounds[side]);
                }

                if ((this.moves[side] != null) && (this.moves[side] != ""))
                {
                    writer.WriteElementString("mov", this.moves[side]);
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
            // MemoryStream.ToArray still works after Close, so the buffer can be read below.
            memory.Close();

            byte[] withBom;
            byte[] withoutBom;

            withBom = memory.ToArray();
            IntPtr buffer;

            // With Encoding.UTF8 the writer emits the 3-byte UTF-8 byte-order mark (EF BB BF). It
            // is removed here so the result starts with the XML declaration.
            withoutBom = new byte[withBom.Length - 3];
            Buffer.BlockCopy(withBom, 3, withoutBom, 0, withBom.Length - 3);

            length = withoutBom.Length;
            // Passes through ReadOnlyBuffer.WrapUnmanagedMemory with true, the opposite flag from
            // Load, then copies length bytes from the returned pointer into the result.
            buffer = ReadOnlyBuffer.WrapUnmanagedMemory(withoutBom, (uint)length, true);
            byte[] result = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(buffer, result, 0, length);


            // File errors here are not caught, and the dirty flag then stays set.
            if (filePath != null)
            {
                FileStream stream = new FileStream(filePath, FileMode.Create);

                BinaryWriter fileWriter = new BinaryWriter(stream);
                fileWriter.Write(result, 0, length);

                fileWriter.Close();
                stream.Close();
            }
            SetDirty(false);
            return result;
        }
        #endregion

        public override string ToString()
        {
            return "";
        }
    }
}// end namespace


namespace Navigation
{
    /// <summary>
    /// Compass enumeration whose ordinal is Value + 1: NoDirection 0, North 1, East 2, South 3,
    /// West 4. FlyFile subtracts one from the ordinal to index its per-side arrays.
    /// </summary>
    public class Direction : EnumBase
    {
        /// <summary>
        /// Must precede the instances so it exists when their constructors add to it.
        /// </summary>
        protected static ArrayList Directions = new ArrayList();
        public static readonly int DirectionCount = 4;
        internal static readonly Direction NoDirection = new Direction(-1);
        internal static readonly Direction North = new Direction(0);
        internal static readonly Direction East = new Direction(1);
        internal static readonly Direction South = new Direction(2);
        internal static readonly Direction West = new Direction(3);
        protected static readonly string[] Labels = new string[] { "Not Set", "North", "East", "South", "West" };

        protected Direction() { }

        protected Direction(int val)
        {
            Value = val;
            Directions.Add(this);
        }

        /// <summary>
        /// Overrides the virtual ToCode, so the ordinal is returned even through an EnumBase
        /// reference.
        /// </summary>
        public override int ToCode() { return OrdinalOf(this); }

        public static int OrdinalOf(Direction e) { return e.Value + 1; }

        /// <summary>
        /// Inverse of OrdinalOf: FromOrdinal(1) returns North, and an ordinal with no instance
        /// returns null.
        /// </summary>
        public static Direction FromOrdinal(int ordinal)
        {
            foreach (Direction dir in Directions)
                if (dir.Value == ordinal - 1) return dir;
            return null;
        }

        public static string LabelOf(Direction e) { return ""; }

        public override string ToString() { return LabelOf(this); }

        protected enum Compass
        {
            NotSet = -1,
            North = 0,
            East = 1,
            South = 2,
            West = 3,
            Count = 4
        }
    }

    /// <summary>
    /// Clickable rectangle with its target and texts. When saving, Facing is compared by reference
    /// with SpotType.NotSet.
    /// </summary>
    internal class HotSpot : HitBox
    {
        internal String Link;
        internal SpotType Facing;
        internal String Text;
        internal String Comments;

        /// <summary>
        /// Number of hotspots FlyFile preallocates for every side; box counts above it cannot be
        /// loaded.
        /// </summary>
        internal static readonly uint MaxBoxes = 250;

        public HotSpot() { }
    }

}// end namespace
