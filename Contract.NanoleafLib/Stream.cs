/*
 * Holds three integers describing a streaming endpoint and protocol as a data contract, each zero
 * after the parameterless constructor. Equals, GetHashCode and ToString all cover the same three
 * properties. Nanoleaf calls each of them for its Stream member, so a property added here must be
 * added to all three to keep equality and hashing consistent.
 */
using System;
using System.ComponentModel;

namespace Contract.NanoleafLib
{
    /// <summary>
    /// The streaming
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class Stream : IEquatable<Stream>, ICloneable
    {
        #region Properties
        /// <summary>
        /// IP, where the controller expects nanoleaf-streaming-protocol (0 if disabled)
        /// </summary>      
        [System.Runtime.Serialization.DataMember(Order = 1)]
        [DefaultValue("")]
        public int StreamingIP { get; set; }

        /// <summary>
        /// Port, where the controller expects nanoleaf-streaming-protocol (0 if disabled)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 2)]
        [DefaultValue("")]
        public int StreamingPort { get; set; }

        /// <summary>
        /// 1 nanoleaf-streaming-protocol v1
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 3)]
        [DefaultValue("")]
        public int StreamingProtocol { get; set; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Stream()
        {
            // Zero for all three matches the disabled state that the property comments describe.
            StreamingIP = 0;
            StreamingPort = 0;
            StreamingProtocol = 0;
        }

        /// <summary>
        /// An explicit ICloneable member that forwards to the typed Clone below.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Copy an object of stream class
        /// </summary>
        public Stream Clone()
        {
            // Copies through the generic Copy<T> method, not the copy constructor.
            return this.Copy<Stream>();
        }

        /// <summary>
        /// other must be non-null. Only int properties are copied, so the result keeps no reference
        /// to other.
        /// </summary>
        public Stream(Stream other)
        {
            StreamingIP = other.StreamingIP;
            StreamingPort = other.StreamingPort;
            StreamingProtocol = other.StreamingProtocol;
        }
        #endregion Constructors

        #region Helper
        /// <summary>
        /// With all fields at 0, the hash is ((19 * 87) * 87) * 87 = 12,511,557.
        /// </summary>
        public override int GetHashCode()
        {
            // int.GetHashCode returns the value itself. For example, with StreamingPort 1 and the
            // other two at 0: 19 × 87 = 1,653, then 1,653 × 87 + 1 = 143,812, then 143,812 × 87 =
            // 12,511,644.
            int hash = 19;
            hash = hash * 87 + StreamingIP.GetHashCode();
            hash = hash * 87 + StreamingPort.GetHashCode();
            hash = hash * 87 + StreamingProtocol.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            // Null or any object that is not a Stream gives false.
            Stream stream = (obj as Stream);
            if (stream == null)
                return false;
            else
                return Equals(stream);
        }

        public bool Equals(Stream other)
        {
            // True only when IP, port and protocol all match, the same three values the hash
            // folds.
            if ((other != null) &&
                (StreamingIP.Equals(other.StreamingIP)) &&
                (StreamingPort.Equals(other.StreamingPort)) &&
                (StreamingProtocol.Equals(other.StreamingProtocol)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Convert this class to a string
        /// </summary>
        public override string ToString()
        {
            // Three labelled lines with no trailing newline, which Nanoleaf's ToString appends as
            // its last block.
            return "StreamingIP: " + StreamingIP + Environment.NewLine +
                    "StreamingPort: " + StreamingPort + Environment.NewLine +
                    "StreamingProtocol: " + StreamingProtocol;
        }
        #endregion
    }
}
