/*
 * Describes one panel as a data contract with an ID and three more integer properties, all zero by
 * default. Equals and GetHashCode use the same four properties, so equal panels hash alike.
 * Controller relies on this when it compares and hashes its panel list. Copies come either from
 * Clone, through the generic Copy<T> method, or from the copy constructor, which assigns each
 * property directly.
 */
using System;
using System.ComponentModel;

namespace Contract.NanoleafLib
{
    /// <summary>
    /// A panel of the nanoleaf device  
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class Panel : IEquatable<Panel>, ICloneable
    {
        #region Properties

        /// <summary>
        /// Unique ID of the panel
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 1)]
        [DefaultValue(0)]
        public int ID { get; set; }

        /// <summary>
        /// X - position of the panel
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 2)]
        [DefaultValue(0)]
        public int X { get; set; }

        /// <summary>
        /// Y - position of the panel 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 3)]
        [DefaultValue(0)]
        public int Y { get; set; }

        /// <summary>
        /// Orientation of the panel 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 4)]
        [DefaultValue(0)]
        public int O { get; set; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Panel()
        {
            // The explicit zeros give the same starting state that the DefaultValue attributes
            // describe.
            ID = 0;
            X = 0;
            Y = 0;
            O = 0;
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Copy an object of panel class
        /// </summary>
        public Panel Clone()
        {
            // Uses the generic Copy<T> method. The copy constructor below is a separate path.
            return this.Copy<Panel>();
        }

        /// <summary>
        /// other must be non-null. All four properties are int, so the new panel keeps no reference
        /// to other.
        /// </summary>
        public Panel(Panel other)
        {
            ID = other.ID;
            X = other.X;
            Y = other.Y;
            O = other.O;
        }
        #endregion Constructors

        #region Helper
        public override int GetHashCode()
        {
            // With all four properties at 0, the result is 19 × 87^4 = 1,088,505,459, still inside
            // int range. Larger values can push the running hash past int.MaxValue, where it wraps
            // in the default unchecked context.
            int hash = 19;
            hash = hash * 87 + ID.GetHashCode();
            hash = hash * 87 + X.GetHashCode();
            hash = hash * 87 + Y.GetHashCode();
            hash = hash * 87 + O.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            // Null or any object that is not a Panel gives false.
            Panel pan = (obj as Panel);
            if (pan == null)
                return false;
            else
                return Equals(pan);
        }

        public bool Equals(Panel other)
        {
            // True only when all four properties match, the same ones GetHashCode folds.
            if ((other != null) &&
                (ID.Equals(other.ID)) &&
                (X.Equals(other.X)) &&
                (Y.Equals(other.Y)) &&
                (O.Equals(other.O)))
                return true;
            else
                return false;

        }

        /// <summary>
        /// Convert this class to a string
        /// </summary>
        public override string ToString()
        {
            // Each property goes on its own line, with no trailing newline, so an enclosing
            // ToString can add its own separator.
            return "ID: " + ID +
                Environment.NewLine +
                "X: " + X +
                Environment.NewLine +
                "Y: " + Y +
                Environment.NewLine +
                "O: " + O;
        }
        #endregion
    }
}
