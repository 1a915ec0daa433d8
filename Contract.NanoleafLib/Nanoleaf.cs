/*
 * Bundles the last reported NanoleafStatus with one Controller, one Panel and one Stream into a
 * single data contract. The parameterless constructor starts at RESERVED and creates each object
 * member. Hashing, equality and ToString can therefore call into all four without null checks.
 * Those methods delegate to each member's own GetHashCode, Equals and ToString, so the members'
 * rules carry through. For example, two Nanoleaf objects are equal only if their controllers list
 * the same panels in the same order.
 */
using System;

namespace Contract.NanoleafLib
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class Nanoleaf : IEquatable<Nanoleaf>, ICloneable
    {
        #region Properties
        /// <summary>
        /// Last status reported by the u30 controller device 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 1)]
        public NanoleafStatus Status { get; set; }
        /// <summary>
        /// Information about the nanoleaf Controller 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 2)]
        public Controller Controller { get; set; }
        /// <summary>
        /// Information about the nanoleaf Panel 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 3)]
        public Panel Panel { get; set; }
        /// <summary>
        /// Information about the nanoleaf lighting streaming 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 4)]
        public Stream Stream { get; set; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Nanoleaf Constructor 
        /// </summary>
        public Nanoleaf()
        {
            // RESERVED has the value 0, the same as default(NanoleafStatus).
            Status = NanoleafStatus.RESERVED;
            Controller = new Controller();
            Panel = new Panel();
            Stream = new Stream();
        }

        /// <summary>
        /// Uses each member's Clone rather than its copy constructor. other and its three object
        /// members must be non-null, or a NullReferenceException follows.
        /// </summary>
        public Nanoleaf(Nanoleaf other)
        {
            Status = other.Status.Copy<NanoleafStatus>();
            Controller = other.Controller.Clone();
            Panel = other.Panel.Clone();
            Stream = other.Stream.Clone();
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Copy an object of Nanoleaf
        /// </summary>
        public Nanoleaf Clone()
        {
            // Copies the whole object through the generic Copy<T> method, bypassing the copy
            // constructor above.
            return this.Copy<Nanoleaf>();
        }
        #endregion Constructors

        #region Helper        
        public override int GetHashCode()
        {
            // Each member's own hash is added after the running value is multiplied by 87. A
            // change in any nested property, down to a single panel, feeds into this result.
            int hash = 19;
            hash = hash * 87 + Status.GetHashCode();
            hash = hash * 87 + Controller.GetHashCode();
            hash = hash * 87 + Panel.GetHashCode();
            hash = hash * 87 + Stream.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            // Null or any object that is not a Nanoleaf gives false. Otherwise the typed overload
            // compares member by member.
            Nanoleaf nano = (obj as Nanoleaf);
            if (nano == null)
                return false;
            else
                return Equals(nano);
        }

        public bool Equals(Nanoleaf other)
        {
            // Stops at the first differing member, checked in the order status, controller, panel,
            // stream.
            if ((other != null) &&
                (Status.Equals(other.Status)) &&
                (Controller.Equals(other.Controller)) &&
                (Panel.Equals(other.Panel)) &&
                (Stream.Equals(other.Stream)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Convert this class to a string
        /// </summary>
        public override string ToString()
        {
            // Controller's text already spans several lines, so the labels mark where each nested
            // block starts.
            return "Status: " + Status.ToString() + Environment.NewLine +
                "Controller: " + Controller.ToString() + Environment.NewLine +
                "Panel: " + Panel.ToString() + Environment.NewLine +
                "Stream: " + Stream.ToString();
        }
        #endregion
    }
}
