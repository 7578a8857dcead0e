/*
 * Defines a closed set of navigation values as shared static instances of an EnumBase subclass,
 * each holding an integer and registered when built. FromValue maps an integer back to its
 * instance and the explicit int cast reads it out, so number and object convert both ways.
 */
using Tao.OpenGl;

namespace Navigation
{
    /// <summary>
    ///	Values for 'SpotReturn'
    /// </summary>
    public class NavigationAction : Controls.EnumBase
    {

        protected NavigationAction()
        {
        }

        /// <summary>
        /// Registering in Instances is what lets FromValue map an integer back to one of the
        /// shared static instances.
        /// </summary>
        protected NavigationAction(int Value)
        {
            this.Value = Value;
            Instances.Add(this);
        }

        //--------------------	Items
        protected static new System.Collections.ArrayList Instances = new System.Collections.ArrayList();

        //--------------------	Values
        protected enum ActionKind
        {
            NotSet = -1,
            None = 0,
            Left = 1,
            Right = 2,
            Forward = 3,
            Load = 4,
            Count = 5,
        }

        /// <summary>
        /// Static initializers run in text order, so Instances exists before these constructors add
        /// to it; moving the list below them would make Add fail on null.
        /// </summary>
        internal static readonly NavigationAction NotSet = new NavigationAction(-1);
        internal static readonly NavigationAction None = new NavigationAction(0);
        internal static readonly NavigationAction Left = new NavigationAction(1);
        internal static readonly NavigationAction Right = new NavigationAction(2);
        internal static readonly NavigationAction Forward = new NavigationAction(3);
        internal static readonly NavigationAction Load = new NavigationAction(4);
        protected static readonly string[] Labels = new string[] { "Not Set", "None", "Left", "Right", "Forward", "Load" };

        public static explicit operator int(NavigationAction e)
        {
            return e.Value;
        }

        /// <summary>
        /// A linear search through the registry; a value with no instance, such as 5, which
        /// ActionKind uses for Count, returns null.
        /// </summary>
        public static new NavigationAction FromValue(int e)
        {
            foreach (NavigationAction f in Instances)
            {
                if (f.Value == e)
                {
                    return f;
                }
            }
            return null;
        }

        public static explicit operator string(NavigationAction e)
        {
            return "";
        }

        public override string ToString()
        {
            return (string)this;
        }

        /// <summary>
        /// Count leaves out NotSet and must match ActionKind.Count.
        /// </summary>
        public static readonly int Count = 5;
    }
}
