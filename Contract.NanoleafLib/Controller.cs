/*
 * Holds one controller's description as a data contract: identifying strings, a numeric PID, two
 * lighting flags, a side length and an ordered list of Panel objects. The parameterless
 * constructor fills every property, so GetHashCode, Equals and ToString can call into each one
 * without meeting a null string or list. Equality and hashing both walk Panels in list order and
 * use Panel's own Equals and GetHashCode. Adding a property means adding it to both to keep them
 * consistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Contract.NanoleafLib
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class Controller : IEquatable<Controller>, ICloneable
    {
        #region Properties
        /// <summary>
        /// Unique Service Name
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 1)]
        [DefaultValue("")]
        public string USN { get; set; }

        /// <summary>
        /// Location
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 2)]
        [DefaultValue("")]
        public string Location { get; set; }

        /// <summary>
        /// ID of the device 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 3)]
        [DefaultValue("")]
        public string DeviceID { get; set; }

        /// <summary>
        /// Name of the device
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 4)]
        [DefaultValue("")]
        public string DeviceName { get; set; }

        /// <summary>
        /// Unique 8 hexadecimal symbols (without 0x) starting with 4 zeros (i.e., number range is 0x00000000 - 0x0000ffff). Used by HID devices only.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 5)]
        [DefaultValue(0)]
        public uint PID { get; set; }

        /// <summary>
        /// Is lighting enabled 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 6)]
        [DefaultValue(false)]
        public bool IsControllerLightingEnabled { get; set; }

        /// <summary>
        /// Panel side lenght 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 7)]
        [DefaultValue(0)]
        public int PanelSideLenght { get; set; }

        /// <summary>
        /// Describes the panel layout 
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = true)]
        public List<Panel> Panels { get; set; }

        /// <summary>
        /// Set to enable synapse-driven content to be displayed on the product
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 9)]
        [DefaultValue(false)]
        public bool IsSynapseLightingEnabled { get; set; }
        #endregion Properties

        #region Constructors        

        /// <summary>
        /// Controller Constructor 
        /// </summary>
        public Controller()
        {
            // Empty strings keep GetHashCode and Equals from throwing on a fresh instance. The
            // DefaultValue attributes above only describe these values and do not assign them.
            USN = string.Empty;
            Location = string.Empty;
            DeviceID = string.Empty;
            DeviceName = string.Empty;
            PID = 0;
            IsControllerLightingEnabled = false;
            PanelSideLenght = 0;
            // An empty list adds nothing to the hash and is equal to any other empty list under
            // SequenceEqual.
            Panels = new List<Panel>();
            IsSynapseLightingEnabled = false;
        }

        /// <summary>
        /// An explicit ICloneable member is reachable only through an ICloneable reference. It
        /// forwards to the typed Clone so both paths give the same result.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Copy an object of Controller
        /// </summary>
        public Controller Clone()
        {
            // Goes through the generic Copy<T> method, not the copy constructor below. A change to
            // one way of copying does not carry over to the other.
            return this.Copy<Controller>();
        }

        /// <summary>
        /// other must be non-null. Panels is assigned by reference, so both controllers then share
        /// one list: adding or removing a panel through either shows in both.
        /// </summary>
        public Controller(Controller other)
        {
            USN = other.USN;
            Location = other.Location;
            DeviceID = other.DeviceID;
            DeviceName = other.DeviceName;
            PID = other.PID;

            IsControllerLightingEnabled = other.IsControllerLightingEnabled;
            PanelSideLenght = other.PanelSideLenght;
            Panels = other.Panels;
            IsSynapseLightingEnabled = other.IsSynapseLightingEnabled;
        }
        #endregion Constructors      

        #region Helper
        public override int GetHashCode()
        {
            // Seed 19 and multiplier 87 fold each property in turn, and int arithmetic wraps on
            // overflow in the default unchecked context. Each string must be non-null here, since
            // its GetHashCode is called directly.
            int hash = 19;
            hash = hash * 87 + USN.GetHashCode();
            hash = hash * 87 + Location.GetHashCode();
            hash = hash * 87 + DeviceID.GetHashCode();
            hash = hash * 87 + DeviceName.GetHashCode();
            hash = hash * 87 + PID.GetHashCode();
            hash = hash * 87 + IsControllerLightingEnabled.GetHashCode();
            hash = hash * 87 + PanelSideLenght.GetHashCode();
            // Panels are folded in list order, matching SequenceEqual in Equals, so reordering the
            // same panels usually changes the hash.
            foreach (Panel panel in Panels)
                hash = hash * 87 + panel.GetHashCode();
            hash = hash * 87 + IsSynapseLightingEnabled.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null both for null and for any object that is not a Controller,
            // and either case returns false.
            Controller cont = (obj as Controller);
            if (cont == null)
                return false;
            else
                return Equals(cont);
        }

        public bool Equals(Controller other)
        {
            // Compares the same nine properties that GetHashCode folds. String.Equals here is
            // ordinal and case-sensitive. SequenceEqual needs both lists non-null and matches
            // panels pairwise, in order, through Panel.Equals.
            if ((other != null) &&
                (USN.Equals(other.USN)) &&
                (Location.Equals(other.Location)) &&
                (DeviceID.Equals(other.DeviceID)) &&
                (DeviceName.Equals(other.DeviceName)) &&
                (PID.Equals(other.PID)) &&
                (IsControllerLightingEnabled.Equals(other.IsControllerLightingEnabled)) &&
                (PanelSideLenght.Equals(other.PanelSideLenght)) &&
                (Panels.SequenceEqual(other.Panels)) &&
                (IsSynapseLightingEnabled.Equals(other.IsSynapseLightingEnabled)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Convert this class to a string
        /// </summary>
        public override string ToString()
        {
            return "USN: " + USN + Environment.NewLine +
                    "Location: " + Location + Environment.NewLine +
                    "DeviceID: " + DeviceID + Environment.NewLine +
                    "DeviceName: " + DeviceName + Environment.NewLine +
                    "PID: " + PID + Environment.NewLine +
                    "IsControllerLightingEnabled: " + IsControllerLightingEnabled.ToString() + Environment.NewLine +
                    "PanelSideLenght: " + PanelSideLenght + Environment.NewLine +
                    "IsSynapseLightingEnabled: " + IsSynapseLightingEnabled.ToString() + Environment.NewLine +
                    "Panels: " + Panels;
        }
        #endregion
    }
}
