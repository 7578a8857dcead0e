/*
 * Holds a project: settings such as its name, background image and box, GPS flag, map and image
 * sizes, aspect ratio, compression values and a default record and direction, plus the
 * ProjectRecord objects kept in a list parallel to their names and a count. Load parses XML from a
 * byte buffer or a file into these fields, and Save writes them back as indented UTF-8 XML without
 * its byte-order mark, returning the bytes and optionally writing a file. Setters and the record
 * add, remove and rename calls set a modified flag, which HasUnsavedChanges combines with each
 * record shape's dirty state. Renaming or removing a record goes through ReplaceLinks, which
 * rewrites references to that name in the other records' values and point hot spots.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

using App.Preferences;
using Navigation;
using Layout;
using Spots;
using Controls;
using Configuration;

namespace Mapping.Documents
{
  internal class ProjectDocument
  {
    // the file version number of the latest project file format.
    public const string Version = "1.0";

    private int recordCount;
    private bool gpsEnabled;
    private string name;
    private string backgroundFile;
    private string defaultName;
    private Direction defaultDirection;
    private AspectRatio aspectRatio;

    private int mapSize;
    private int imageSize;
    /// <summary>
    /// The constructor leaves both compression values at 0, while Load sets -1 when their elements
    /// are absent.
    /// </summary>
    private int qtCompressionLevel;
    private int qtCompressionSize;

    /// <summary>
    /// Set by every setter except SetFileVersion and by adding, removing or renaming a record; read
    /// by HasUnsavedChanges.
    /// </summary>
    private bool modified;
    /// <summary>
    /// Filled by Load, which uses "0.0" when the file has no version text; IsVersionSupported
    /// compares it.
    /// </summary>
    private string fileVersion;

    /// <summary>
    /// records and recordNames must stay in step, so index i names the same record in both lists.
    /// FindRecord, JoinRecordNames, Save and Clone only visit the first recordCount entries.
    /// </summary>
    private ArrayList recordNames = new ArrayList(10);
    private ArrayList records = new ArrayList(10);

    /// <summary>
    /// The file stores each edge negated, and both Load and Save negate, so the value in memory
    /// round-trips unchanged.
    /// </summary>
    private HitBox background = new HitBox();

    #region public functions...
    internal ProjectDocument()
    {
      recordCount = 0;
      name = null;
      backgroundFile = null;
      // Stays true after Load unless a gps element with text is found.
      gpsEnabled = true;
      defaultName = null;
      defaultDirection = Direction.North;
      // These match the fallbacks Load uses when mapsize, imagesize or aspectratio are missing.
      imageSize = 800;
      mapSize = 5280;
      aspectRatio = AspectRatio.Ratio3By2;

      recordNames = new ArrayList();
      records = new ArrayList();
    }


    /// <summary>
    /// Like the other setters here, this also marks the document modified.
    /// </summary>
    internal bool SetName(string value)
    {
      try
      {
        name = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    /// <summary>
    /// Appends to both lists and returns the new index, so the first call on an empty document
    /// returns 0. Duplicate names are not checked; lookups then find the earliest one.
    /// </summary>
    internal int AddRecord(ProjectRecord record)
    {
      records.Add(record);
      recordNames.Add(record.GetName());
      recordCount++;
      this.SetModified(true);
      return (recordCount - 1);
    }

    /// <summary>
    /// An unknown name returns false and changes nothing. On success, the entry leaves both lists
    /// at the same index.
    /// </summary>
    internal bool RemoveRecord(string recordName)
    {
      int index;

      index = this.FindRecord(recordName);
      if (index >= 0)
      {

        records.RemoveAt(index);
        recordNames.RemoveAt(index);
        recordCount--;
        // Runs after the removal and after recordCount drops, so only the remaining records are
        // scanned, and their links to the removed name become this fixed string.
        this.ReplaceLinks(recordName, "99999999N99999999W");
        this.SetModified(true);

        return true;
      }
      else
        return false;
    }


    /// <summary>
    /// Each name is followed by one space, so names A and B give "A B ", and an empty document
    /// gives an empty string.
    /// </summary>
    internal string JoinRecordNames()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();


      for (int i = 0; i < recordCount; i++)
      {
        sb.Append((string)(recordNames[i]) + " ");
      }

      return sb.ToString();
    }


    internal int IndexOfRecord(string recordName)
    {
      return FindRecord(recordName);
    }

    internal ProjectRecord GetRecordByName(string recordName)
    {
      int i = FindRecord(recordName);

      return (i < 0) ? null : (ProjectRecord)(records[i]);
    }


    /// <summary>
    /// A negative index or one past the end makes the ArrayList indexer throw, and the catch turns
    /// that into null.
    /// </summary>
    internal ProjectRecord GetRecordAt(int index)
    {
      try
      {
        return (ProjectRecord)(records[index]);
      }
      catch (Exception me)
      {
        return (null);
      }
    }


    /// <summary>
    /// Unlike GetRecordAt, a bad index yields a fresh empty ProjectRecord, which is not added to
    /// the document.
    /// </summary>
    internal ProjectRecord GetRecordOrNew(int index)
    {
      try
      {
        return (ProjectRecord)(records[index]);
      }
      catch (Exception me)
      {
        return (new ProjectRecord());
      }
    }


    internal int GetRecordCount()
    {
      return recordCount;
    }

    internal string GetName()
    {
      return name;
    }

    /// <summary>
    /// Fails when another record already uses newName. Renaming a record to its own name passes,
    /// because FindRecord then returns index itself. Any exception inside returns false.
    /// </summary>
    internal bool RenameRecord(int index, string newName)
    {
      int i;

      try
      {
        if (index > recordCount)
          return (false);

        i = this.FindRecord(newName);
        if (i != index && i != -1)
          return (false);
        else
        {
          // Links are rewritten while recordNames still holds the old name; the record and its
          // name entry take the new name afterwards. ProjectRecord.Rename also marks the record's
          // Shape dirty.
          this.ReplaceLinks((string)(recordNames[index]), newName);
          ((ProjectRecord)(records[index])).Rename(newName);
          recordNames[index] = newName;
          this.SetModified(true);

          return (true);
        }
      }
      catch
      {
        return false;
      }
    }

    internal bool GetGpsEnabled()
    {
      return gpsEnabled;
    }


    internal bool SetGpsEnabled(bool value)
    {
      try
      {
        gpsEnabled = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal int GetMapSize()
    {
      return mapSize;
    }


    internal bool SetMapSize(int value)
    {
      try
      {
        mapSize = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal AspectRatio GetAspectRatio()
    {
      return aspectRatio;
    }


    internal bool SetAspectRatio(AspectRatio value)
    {
      try
      {
        aspectRatio = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal int GetImageSize()
    {
      return imageSize;
    }


    internal bool SetImageSize(int value)
    {
      try
      {
        imageSize = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }



    internal string GetBackgroundFile()
    {
      return backgroundFile;
    }


    internal bool SetBackgroundFile(string value)
    {
      try
      {
        backgroundFile = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal HitBox GetBackground()
    {
      return background;
    }


    internal bool SetBackground(HitBox value)
    {
      try
      {
        background = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal string GetDefaultName()
    {
      if (defaultName != null)
        return ((string)defaultName.Clone());
      else
        return null;
    }


    internal Direction GetDefaultDirection()
    {
      return (defaultDirection);
    }

    /// <summary>
    /// Returns the name and direction together; the name is null when no default is set.
    /// </summary>
    internal void GetDefault(out string recordName, out Direction direction)
    {
      recordName = (defaultName == null) ? null : (string)defaultName.Clone();
      direction = defaultDirection;
    }


    /// <summary>
    /// Save writes the default only when direction is not NoDirection and recordName is non-null.
    /// </summary>
    internal bool SetDefault(string recordName, Direction direction)
    {
      try
      {
        defaultName = recordName;
        defaultDirection = direction;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal int GetQtCompressionLevel()
    {
      return qtCompressionLevel;
    }


    internal bool SetQtCompressionLevel(int value)
    {
      try
      {
        qtCompressionLevel = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal int GetQtCompressionSize()
    {
      return qtCompressionSize;
    }


    internal bool SetQtCompressionSize(int value)
    {
      try
      {
        qtCompressionSize = value;
        this.SetModified(true);
        return true;
      }
      catch (Exception me)
      {
        return false;
      }
    }


    internal string GetFileVersion()
    {
      return fileVersion;
    }


    /// <summary>
    /// Unlike the other setters, this does not mark the document modified.
    /// </summary>
    internal void SetFileVersion(string value)
    {
      fileVersion = value;
    }


    /// <summary>
    /// Reads the buffer when it is non-null, otherwise the file, and sets length to the byte count
    /// used. Returns false if the file cannot be read or the root is not a project whose filetype
    /// is "project". Exceptions from LoadXml or from the number parses are not caught here and
    /// reach the caller.
    /// </summary>
    internal bool Load(string fileName, byte[] buffer, ref int length)
    {
      XmlDocument xmlDoc = new XmlDocument();
      // With no resolver, the parser fetches no external resources such as DTDs.
      xmlDoc.XmlResolver = null;
      byte[] data = new byte[0];

      //  if no data was passed in, then read the data from the file...
      if (buffer != null)
      {
        // Works on a copy, so later changes to the caller's buffer do not affect this load.
        data = (byte[])buffer.Clone();
        length = data.Length; // unit32 -> int - should be OK...

      }
      else //load from file...
      {

        try
        {
          FileStream fs = new FileStream(fileName, FileMode.Open);
          BinaryReader br = new BinaryReader(fs);

          length = (int)fs.Length;  // long -> unit32 - should be OK...
          data = new byte[length];

          br.Read(data, 0, length);

          br.Close();
          fs.Close();
        }
        catch (Exception fe)
        {
          return false;
        }
      }

      // pass the data to the compression utility
      // then read it into a byte[]
      IntPtr returnData = ReadOnlyBuffer.WrapUnmanagedMemory(data, (uint)length, false);
      byte[] stringData = new byte[length];
      // Copies length bytes from the returned pointer into a managed array, which is then decoded
      // as UTF-8.
      Marshal.Copy(returnData, stringData, 0, length);

      // write the string to an XML object...
      string xmlString = Encoding.UTF8.GetString(stringData);
      xmlDoc.LoadXml(xmlString);


      // read the document into the project object...
      XmlNode rootnode = xmlDoc.SelectSingleNode("/project");

      // Save writes filetype as "project", so files it produces pass this check.
      if (rootnode == null || rootnode.SelectSingleNode("filetype") == null || !rootnode.SelectSingleNode("filetype").FirstChild.Value.Equals("project"))
        return false; // hmm... this is not a project file... 


      // read version first, as all other node access can change, based 
      // on version number - sure, it would be nice if this was a constant,
      // but as more versions are released, this constant would need to
      // change in each function...
      XmlNode verNode = rootnode.SelectSingleNode("version");
      if (verNode != null && verNode.HasChildNodes)
        fileVersion = verNode.FirstChild.Value;
      else
        fileVersion = "0.0";


      XmlNode bkgND = rootnode.SelectSingleNode("background");
      if ((bkgND != null) && (bkgND.HasChildNodes))
        backgroundFile = bkgND.FirstChild.Value;
      else
        backgroundFile = null;

      // The box is read only when a background file name was found; otherwise background keeps its
      // previous value.
      if (backgroundFile != null)
      {
        // now get the background box...
        XmlNode bkgBox = rootnode.SelectSingleNode("backgroundbox");
        if ((bkgBox != null) && (bkgBox.HasChildNodes))
        {

          // For example, x1 text "-12.5" gives Left 12.5, and Save writes -Left, which gives
          // "-12.5" again.
          background.Left = ((float)
            (-1.0 *
          float.Parse(bkgBox.SelectSingleNode("x1").FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture)));
          background.Top = ((float)
            (-1.0 *
          float.Parse(bkgBox.SelectSingleNode("y1").FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture)));
          background.Right = ((float)
            (-1.0 *
          float.Parse(bkgBox.SelectSingleNode("x2").FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture)));
          background.Bottom = ((float)
            (-1.0 *
          float.Parse(bkgBox.SelectSingleNode("y2").FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture)));
        }

      }


      XmlNode gpsND = rootnode.SelectSingleNode("gps");
      if ((gpsND != null) && (gpsND.HasChildNodes))
      {
        // Only the text "1" enables GPS, and any other text disables it. Save writes 1 or 0
        // through Convert.ToInt32.
        if (gpsND.FirstChild.Value.Equals("1"))
          gpsEnabled = true;
        else
          gpsEnabled = false;
      }

      XmlNode nameND = rootnode.SelectSingleNode("name");
      if ((nameND != null) && (nameND.HasChildNodes))
        name = nameND.FirstChild.Value;


      XmlNode numND = rootnode.SelectSingleNode("number");
      // recordCount comes from this element, not from how many record nodes follow, so the two
      // must agree for the lists and the count to stay in step.
      if ((numND != null) && (numND.HasChildNodes))
        recordCount = int.Parse(numND.FirstChild.Value);


      XmlNode defND = rootnode.SelectSingleNode("default");

      if ((defND != null) && (defND.HasChildNodes))
      {
        XmlNode rN = defND.SelectSingleNode("name");
        if ((rN != null) && (rN.HasChildNodes))
          defaultName = rN.FirstChild.Value;

        // The direction element is parsed only when a default name was read, and it must exist in
        // that case.
        if (defaultName != null)
          defaultDirection = Direction.FromOrdinal(int.Parse(defND.SelectSingleNode("direction").FirstChild.Value));
        else
          defaultDirection = Direction.NoDirection;
      }
      else
      {
        defaultName = null;
        defaultDirection = Direction.NoDirection;
      }


      // A missing mapsize or imagesize falls back to 5280 or 800.
      XmlNode mapND = rootnode.SelectSingleNode("mapsize");
      if ((mapND != null) && (mapND.HasChildNodes))
        mapSize = int.Parse(mapND.FirstChild.Value);
      else
        mapSize = 5280;

      XmlNode imageND = rootnode.SelectSingleNode("imagesize");
      if ((imageND != null) && (imageND.HasChildNodes))
        imageSize = int.Parse(imageND.FirstChild.Value);
      else
        imageSize = 800;

      // Stored as a slot number; Save writes AspectRatio.SlotOf, so FromSlot restores the same
      // ratio.
      XmlNode aspectND = rootnode.SelectSingleNode("aspectratio");
      if ((aspectND != null) && (aspectND.HasChildNodes))
        aspectRatio = AspectRatio.FromSlot(int.Parse(aspectND.FirstChild.Value));
      else
        aspectRatio = AspectRatio.Ratio3By2;

      XmlNode compressND = rootnode.SelectSingleNode("qtcompressionsize");
      if ((compressND != null) && (compressND.HasChildNodes))
        qtCompressionSize = int.Parse(compressND.FirstChild.Value);
      else
        qtCompressionSize = -1;

      XmlNode compressLevelND = rootnode.SelectSingleNode("qtcompressionlevel");
      if ((compressLevelND != null) && (compressLevelND.HasChildNodes))
        qtCompressionLevel = int.Parse(compressLevelND.FirstChild.Value);
      else
        qtCompressionLevel = -1;


      // now read out all the records...
      XmlNodeList recordsND = rootnode.SelectNodes("records/record");
      ProjectRecord newrec;
      // Each record is rebuilt from the text that Serialize wrote. The name attribute that Save
      // adds is not read here, and records are appended to whatever the lists already hold.
      foreach (XmlNode nd in recordsND)
      {
        newrec = new ProjectRecord();
        newrec.Deserialize(nd.FirstChild.Value);

        records.Add(newrec);
        recordNames.Add(newrec.GetName());
      }

      return true;
    }


    /// <summary>
    /// Builds the XML in memory and sets length to the byte count returned. A null fileName skips
    /// the file, and FileMode.Create overwrites any existing file.
    /// </summary>
    internal byte[] Save(string fileName, ref int length)
    {
      MemoryStream ms = new MemoryStream();

      XmlTextWriter writer = new XmlTextWriter(ms, Encoding.UTF8);
      writer.Formatting = Formatting.Indented;

      writer.WriteStartDocument();

      // start with the attributes that deal with the map itself...
      writer.WriteStartElement("project");
      {
        // The background and its box are written unless backgroundFile is exactly "empty"; the
        // edges are negated to match Load.
        if (backgroundFile != "empty")
        {
          writer.WriteElementString("background", backgroundFile);

          writer.WriteStartElement("backgroundbox");
          {
            writer.WriteElementString("x1", (-background.Left).ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString("y1", (-background.Top).ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString("x2", (-background.Right).ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString("y2", (-background.Bottom).ToString(System.Globalization.CultureInfo.InvariantCulture));
          }
          writer.WriteEndElement(); // backgroundbox
        }

        writer.WriteElementString("gps", Convert.ToInt32(gpsEnabled).ToString());
        writer.WriteElementString("name", name);
        writer.WriteElementString("number", recordCount.ToString());
        writer.WriteElementString("filetype", "project");
        writer.WriteElementString("mapsize", mapSize.ToString());
        writer.WriteElementString("imagesize", imageSize.ToString());
        writer.WriteElementString("aspectratio", AspectRatio.SlotOf(aspectRatio).ToString());
        writer.WriteElementString("qtcompressionlevel", qtCompressionLevel.ToString());
        writer.WriteElementString("qtcompressionsize", qtCompressionSize.ToString());

        // Direction is written as its ordinal, which Load turns back into a Direction with
        // FromOrdinal.
        if ((EnumBase.NotEqual(defaultDirection, Direction.NoDirection)) && (defaultName != null))
        {
          writer.WriteStartElement("default");
          {
            writer.WriteElementString("name", defaultName);
            writer.WriteElementString("direction", Direction.OrdinalOf(defaultDirection).ToString());
          }
          writer.WriteEndElement();
        }


        // now, for each element in the class, output the record...
        writer.WriteStartElement("records");
        {
          // Each record element carries the name as an attribute and the Serialize string as its
          // text.
          for (int i = 0; i < recordCount; i++)
          {
            writer.WriteStartElement("record");
            {
              writer.WriteAttributeString("name", (string)(recordNames[i]));
              writer.WriteString(((ProjectRecord)(records[i])).Serialize());
            }
            writer.WriteEndElement();
          }
        }
        writer.WriteEndElement();
      }
      writer.WriteEndElement();

      writer.WriteEndDocument();
      writer.Close();
      ms.Close();

      byte[] txtblk = ms.ToArray();
      byte[] uftblk = new byte[txtblk.Length - 3];

      // this is done to remove the UTF-8 BOM block, which is a header 
      // not removable in the C# API for the XMLWriter class.
      // the problem is that when the block is re-read later, there is a 
      // spurious "" character in the block, and the XML parser chokes.
      // with a little memory manipulation, we can copy the data block
      // over in this case, skipping the first three characters. Seems to
      // work OK...
      System.Buffer.BlockCopy(txtblk,
                                 3,
                                 uftblk,
                                 0,
                                 txtblk.Length - 3);

      // length now counts only the bytes after the byte-order mark, which form the buffer Load can
      // take back.
      length = uftblk.Length;

      // get a pointer to the UTF-8 string...		
      IntPtr returnData = ReadOnlyBuffer.WrapUnmanagedMemory(uftblk, (uint)length, true);
      byte[] stringData = new byte[length];
      Marshal.Copy(returnData, stringData, 0, length);

      // write out the data to file only if a file name has been passed in
      if (fileName != null)
      {
        FileStream fs = new FileStream(fileName, FileMode.Create);
        BinaryWriter br = new BinaryWriter(fs);

        br.Write(stringData, 0, length);
        br.Close();
        fs.Close();
      }

      return stringData;
    }


    /// <summary>
    /// The new lists hold the same ProjectRecord objects, so a change made to a record shows in
    /// both documents. modified and fileVersion are not copied, so the clone starts unmodified and
    /// with no version.
    /// </summary>
    internal ProjectDocument Clone()
    {
      ProjectDocument newProject = new ProjectDocument();

      for (int i = 0; i < recordCount; i++)
      {
        newProject.recordNames.Add(recordNames[i]);
        newProject.records.Add(records[i]);
      }

      newProject.recordCount = this.recordCount;
      newProject.gpsEnabled = gpsEnabled;
      newProject.name = name;
      newProject.backgroundFile = backgroundFile;
      newProject.background = background;
      newProject.defaultName = defaultName;
      newProject.defaultDirection = defaultDirection;
      newProject.aspectRatio = aspectRatio;
      newProject.mapSize = mapSize;
      newProject.imageSize = imageSize;

      newProject.qtCompressionLevel = qtCompressionLevel;
      newProject.qtCompressionSize = qtCompressionSize;

      return newProject;
    }


    internal bool HasUnsavedChanges()
    {
      // check the project's modified flag, and the flags of its records.
      // the project remembers only if an add, delete, or modify operation
      // occurred...
      if (modified)
        return true;
      else
      {
        for (int i = 0; i < recordCount; i++)
        {
          // Every counted record needs a Shape here, because IsDirty is called on each one.
          if (((ProjectRecord)(records[i])).Shape.IsDirty())
            return true;
        }
      }

      // there are no modifications
      return false;
    }



    /// <summary>
    /// Returns false only when Preferences2.CompareVersions(fileVersion, Version) yields 1; any
    /// other result counts as supported.
    /// </summary>
    internal bool IsVersionSupported()
    {
      // can this file version be read?
      return ((Preferences2.CompareVersions(fileVersion, ProjectDocument.Version) == 1)) ? false : true;
    }


    public override string ToString()
    {
      return "";
    }
    #endregion

    #region private functions...

    // find the number of the record by name... 
    // returns -1 on error
    // performance: O(k)
    private int FindRecord(string recordName)
    {
      for (int i = 0; i < recordCount; i++)
      {
        // String == compares values exactly and case-sensitively, and with duplicate names the
        // first index wins.
        if ((string)(recordNames[i]) == recordName)
          return i;
      }

      // not found...
      return (-1);
    }

    private void SetModified(bool value)
    {
      modified = value;
    }

    /// <summary>
    /// For each record and each direction ordinal from 1 up to below DirectionCount, directional
    /// values equal to oldName become newName. Hot spots whose Facing is one of the four point-spot
    /// types have their matching links changed too; other spot kinds are left alone.
    /// </summary>
    private void ReplaceLinks(string oldName, string newName)
    {
      for (int i = 0; i < recordCount; i++)
      {
        FlyFile shape = ((ProjectRecord)(records[i])).Shape;

        for (int j = 1; j < Direction.DirectionCount; j++)
        {
          if (((ProjectRecord)(records[i])).GetValue(Direction.FromOrdinal(j)) == oldName)
            ((ProjectRecord)(records[i])).SetValue(Direction.FromOrdinal(j), newName);

          HotSpot[] spots = shape.GetHotSpots(Direction.FromOrdinal(j));

          // k is the shape's box count for this direction and bounds the index into spots.
          for (int k = shape.GetBoxCount(Direction.FromOrdinal(j)), l = 0; l < k; l++)
          {
            if ((EnumBase.Equal(spots[l].Facing, SpotType.PointSpotNorth)) ||
                (EnumBase.Equal(spots[l].Facing, SpotType.PointSpotEast)) ||
                (EnumBase.Equal(spots[l].Facing, SpotType.PointSpotSouth)) ||
                (EnumBase.Equal(spots[l].Facing, SpotType.PointSpotWest)))
            {
              if (spots[l].Link != null && spots[l].Link == oldName)
                spots[l].Link = (string)newName.Clone();
            }
          }

        }

      }
    }


    #endregion
  }
}
