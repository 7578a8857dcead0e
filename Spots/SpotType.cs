using Tao.OpenGl;

namespace Spots
{
    /// <summary>
    ///	Values for 'SpotType'
    /// </summary>
    public class SpotType : Controls.EnumBase
    {

        protected SpotType()
        {
        }

        /// <summary>
        /// Each instance registers itself in Instances, so FromValue can find only values built
        /// through this constructor, namely the static fields below.
        /// </summary>
        protected SpotType(int Value)
        {
            this.Value = Value;
            Instances.Add(this);
        }

        //--------------------	Items
        protected static new System.Collections.ArrayList Instances = new System.Collections.ArrayList();

        //--------------------	Values
        protected enum SpotKind
        {
            NotSet = -1,
            ImageSpot = 0,
            PointSpot_North = 1,
            PointSpot_East = 2,
            PointSpot_South = 3,
            PointSpot_West = 4,
            WebSpot = 5,
            Count = 6,
        }

        /// <summary>
        /// The numbers passed here match SpotKind and the positions in Labels shifted by one, since
        /// "Not Set" at index 0 stands for -1.
        /// </summary>
        internal static readonly SpotType NotSet = new SpotType(-1);
        internal static readonly SpotType ImageSpot = new SpotType(0);
        internal static readonly SpotType PointSpotNorth = new SpotType(1);
        internal static readonly SpotType PointSpotEast = new SpotType(2);
        internal static readonly SpotType PointSpotSouth = new SpotType(3);
        internal static readonly SpotType PointSpotWest = new SpotType(4);
        internal static readonly SpotType WebSpot = new SpotType(5);

        protected static readonly string[] Labels = new string[] { "Not Set", "Image Spot", "Point Spot: North", "Point Spot: East", "Point Spot: South", "Point Spot: West", "Web Spot" };
        public static int ValueOf(SpotType e)
        {
            return e.Value;
        }

        /// <summary>
        /// Linear search over the registered instances; an unknown value returns null rather than
        /// throwing.
        /// </summary>
        public static new SpotType FromValue(int e)
        {
            foreach (SpotType f in Instances)
            {
                if (f.Value == e)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// Count leaves out NotSet and equals SpotKind.Count, so both must change together when a
        /// kind is added.
        /// </summary>
        public static readonly int Count = 6;
    }
}
