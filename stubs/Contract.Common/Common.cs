// Stand-in for the host app's Contract.Common contracts (device, profile, feature) and its deep-copy extension.
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Contract
{
    public static class CopyExtensions
    {
        /// <summary>Deep copy through the data contract serializer.</summary>
        public static T Copy<T>(this object source)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, source);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}

namespace Contract.Common
{
    public class Device
    {
        public uint Product_ID { get; set; }
        public uint Edition_ID { get; set; }
        public long Handle { get; set; }
        public uint RegionId { get; set; }
        public string Name { get; set; }
        public override string ToString() => $"Device {Product_ID}/{Edition_ID}/{Handle}";
    }

    public class Profile
    {
        public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a01");
        public Device Device { get; set; }
        public Guid ProfileId { get; set; }
        public string Name { get; set; } = string.Empty;

        /// <summary>Profiles are the same profile when their ids are equal, as the host compares them.</summary>
        public override bool Equals(object obj) => obj is Profile other && other.ProfileId == ProfileId;

        public override int GetHashCode() => ProfileId.GetHashCode();
    }

    public class Feature
    {
        public Feature(Guid id, string name) { Id = id; Name = name; }
        public Guid Id { get; }
        public string Name { get; }
    }
}
