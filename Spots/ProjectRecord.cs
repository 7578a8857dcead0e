using System;
using System.Text;
using System.Windows.Forms;
using Configuration;
using Navigation;
using Layout;

namespace Spots
{
  internal class ProjectRecord
  {
    private string name;
    private bool hasAltValues;
    private string[] values = new string[Direction.DirectionCount];
    private string description;
    private string[] altValues = new string[Direction.DirectionCount];
    private float weight;
    private string comment;
    private string tag;
    private Direction[] directions = new Direction[Direction.DirectionCount];

    private bool modified = false;


    // maps the current record to the markup language tag set used by the 
    // the drawing engine...
    internal FlyFile Shape = null;


    #region public functions...
    // constructors...
    internal ProjectRecord()
    {
      name = null;
      hasAltValues = false;
      for (int i = 0; i < Direction.DirectionCount; i++)
      {
        values[i] = null;
        altValues[i] = null;
        directions[i] = Direction.FromOrdinal(i + 1);
      }

      description = null;
      weight = 0.0f;
      comment = null;
      tag = null;
      Shape = null;
      modified = false;
    }

    internal ProjectRecord(string recordName, string[] recordValues, string recordDescription, string[] recordAltValues, float recordWeight, string recordComment, string recordTag)
    {
      name = recordName;
      hasAltValues = (recordAltValues != null);
      description = recordDescription;
      weight = recordWeight;
      comment = recordComment;
      tag = recordTag;
      Shape = null;

      for (int l = 0; l < Direction.DirectionCount; l++)
      {
        directions[l] = Direction.FromOrdinal(l + 1);

        if (recordValues != null)
          values[l] = recordValues[l];
        else
          values[l] = null;

        if (recordAltValues != null)
          altValues[l] = recordAltValues[l];
        else
          altValues[l] = null;
      }

      modified = false;
    }


    internal ProjectRecord(string recordName, string[] recordValues, string recordDescription, float recordWeight, string recordComment, string recordTag)
      : this(recordName, recordValues, recordDescription, null, recordWeight, recordComment, recordTag)
    {
    }
    #endregion






    #region public accessor functions...

    internal string GetName()
    {
      return (name);
    }

    internal bool GetHasAltValues()
    {
      return (hasAltValues);
    }

    internal string GetValue(Direction direction)
    {
      try
      {
        return (values[Direction.OrdinalOf(direction) - 1]);
      }
      catch (Exception me)
      {
        return (null);
      }
    }


    internal string GetDescription()
    {
      return (description);
    }

    internal string GetAltValue(Direction direction)
    {
      try
      {
        return (altValues[Direction.OrdinalOf(direction) - 1]);
      }
      catch (Exception me)
      {
        return (null);
      }
    }





    internal float GetWeight()
    {
      return (weight);
    }


    internal string GetComment()
    {
      return (comment);
    }


    internal string GetTag()
    {
      return (tag);
    }


    internal Direction GetDirection(Direction direction)
    {
      try
      {
        return (directions[Direction.OrdinalOf(direction) - 1]);
      }
      catch (Exception me)
      {
        return (Direction.NoDirection);
      }
    }
    #endregion




    #region other public functions...

    public override string ToString()
    {
      return "";
    }


    internal string Serialize()
    {
      // for efficiency, simply put all the variables into a string
      // separated by spaces in a predefined order...
      StringBuilder sb = new StringBuilder();
      int i;

      sb.Append(name + " ");
      sb.Append(Convert.ToInt32(hasAltValues) + " ");

      for (i = 0; i < Direction.DirectionCount; i++)
        sb.Append(values[i] + " ");

      sb.Append(Escape(description) + " ");

      if (hasAltValues == true)
      {
        for (i = 0; i < Direction.DirectionCount; i++)
          sb.Append(altValues[i] + " ");
      }

      sb.Append(weight.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
      sb.Append(Escape(comment) + " ");
      sb.Append(Escape(tag) + " ");

      for (i = 0; i < Direction.DirectionCount; i++)
        sb.Append(Direction.OrdinalOf(directions[i]) + " ");

      return (sb.ToString());
    }


    // reset the data in the class...
    internal void Deserialize(string data)
    {
      // only the end is trimmed, so an empty name before the first space stays in its place...
      string trimmed = data.TrimEnd();
      string[] fields = trimmed.Split(' ');
      int i = 0;
      name = fields[i++];
      hasAltValues = Convert.ToBoolean(int.Parse(fields[i++]));

      for (int j = 0; j < Direction.DirectionCount; j++)
        values[j] = fields[i++];

      description = Unescape(fields[i++]);
      if (hasAltValues == true)
      {
        for (int j = 0; j < Direction.DirectionCount; j++)
          altValues[j] = fields[i++];
      }

      weight = float.Parse(fields[i++], System.Globalization.CultureInfo.InvariantCulture);
      comment = Unescape(fields[i++]);
      tag = Unescape(fields[i++]);
      for (int j = 0; j < Direction.DirectionCount; j++)
        directions[j] = Direction.FromOrdinal(int.Parse(fields[i++]));
      modified = false;
    }


    // the fields are separated by spaces, so a space within a text field is written as %20,
    // and a percent sign as %25...
    private static string Escape(string field)
    {
      return (field + "").Replace("%", "%25").Replace(" ", "%20");
    }


    private static string Unescape(string field)
    {
      return field.Replace("%20", " ").Replace("%25", "%");
    }


    // copy the data from another record into this one,
    // in effect making a clone of it... It may be an idea in 
    // future mods to create an ICloneable interface to do this,
    // but as it's only this way, a custom function won't hurt...
    internal bool CopyFrom(ProjectRecord other)
    {
      try
      {
        name = other.name;
        hasAltValues = other.hasAltValues;
        description = other.description;
        for (int i = 0; i < Direction.DirectionCount; i++)
        {
          values[i] = other.values[i];
          altValues[i] = other.altValues[i];
          directions[i] = other.directions[i];
        }
        weight = other.weight;
        comment = other.comment;
        tag = other.tag;
        modified = false;

        return (true);
      }
      catch (Exception me)
      {
        return (false);
      }
    }


    // sets a directional text string for the record...
    internal void SetValue(Direction direction, string value)
    {
      try
      {
        values[Direction.OrdinalOf(direction) - 1] = value;
      }
      catch (Exception me)
      {
      }
    }


    internal void SetAltValue(Direction direction, string value)
    {
      try
      {
        altValues[Direction.OrdinalOf(direction) - 1] = value;
      }
      catch (Exception me)
      {
      }
    }


    internal void SetDescription(string value)
    {
      description = value;
    }


    internal void SetWeight(float value)
    {
      weight = value;
    }


    internal void Rename(string newName)
    {
      Shape.SetDirty(true);
      name = newName;
    }



    internal void SetDirection(Direction direction, Direction target)
    {
      try
      {
        directions[Direction.OrdinalOf(direction) - 1] = target;
      }
      catch (Exception me)
      {
      }
    }



    internal void ClearShape()
    {
      if (Shape != null)
      {
        Shape = null;
      }
    }


    // create a shape object, if one doesn't exist...
    internal void EnsureShape()
    {
      if (Shape == null)
      {
        Shape = new FlyFile();
      }
    }

    // clone a record, and return it. Depends on the generic cloning
    // CopyFrom method having been implemented, so in effect this is
    // just a 'quicker', sugar-coated version of it...
    internal ProjectRecord Clone()
    {
      ProjectRecord clone = new ProjectRecord();

      clone.CopyFrom(this);
      clone.modified = false;

      return (clone);
    }
    #endregion
  }
}
