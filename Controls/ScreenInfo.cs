/*
 * Holds the description of one display as public fields: name, ID, availability, RAM, position,
 * size, bit depth, refresh rate and driver year. Clone gives an independent copy, and ToString
 * renders every field as a tab-indented line.
 */
using System.Text;

namespace Controls
{
    public class ScreenInfo
    {
        #region variables
        /// <summary>
        /// Name starts as "Unknown" and DisplayId as -1 until a caller sets them.
        /// </summary>
        public string Name = "Unknown";
        public int DisplayId = -1;
        public long Availability;
        public long Ram = 0L;
        public long X;
        public long Y;
        public long Width;
        public long Height;
        public int BitDepth = 0;
        public int Refresh = 0;
        public int DriverYear = 0;
        #endregion

        /// <summary>
        /// Every field is a string or a value type, so this field-by-field copy shares no mutable
        /// state with the original.
        /// </summary>
        public ScreenInfo Clone()
        {
            ScreenInfo copy = new ScreenInfo();
            copy.Name = Name;
            copy.DisplayId = DisplayId;
            copy.Availability = Availability;
            copy.Ram = Ram;
            copy.X = X;
            copy.Y = Y;
            copy.Width = Width;
            copy.Height = Height;
            copy.BitDepth = BitDepth;
            copy.Refresh = Refresh;
            copy.DriverYear = DriverYear;
            return copy;
        }

        /// <summary>
        /// Each line ends in a bare "\n", the form AppendLines splits into separate list entries.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("Screen:\n");
            sb.Append("\tName: " + Name + "\n");
            sb.Append("\tDisplay ID: " + DisplayId + "\n");
            sb.Append("\tAvailability: " + Availability + "\n");
            sb.Append("\tRAM: " + Ram + "\n");
            sb.Append("\tX: " + X + "\n");
            sb.Append("\tY: " + Y + "\n");
            sb.Append("\tWidth: " + Width + "\n");
            sb.Append("\tHeight: " + Height + "\n");
            sb.Append("\tBit Depth: " + BitDepth + "\n");
            sb.Append("\tRefersh: " + Refresh + "\n");
            sb.Append("\tDriver Year: " + DriverYear + "\n");
            return sb.ToString();
        }
    }
}
