// Stand-in for the host app's generic resolvers (Id 0): the data side (profiles, feature records) kept through
// IServerWriter under the storage paths Utility gives, and the device side, which keeps what was sent to the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Internal;
using Common.MappingsLib;
using Common.ProfileLib;
using Common.Storage;
using Contract.Common;
using Contract.MappingsLib;
using Contract.MappingStateLib;

namespace Resolver.Storage.ProfileLib
{
    /// <summary>
    /// The profiles of each device (by Product_ID) and which one is active, in one file under the device's folder.
    /// A profile asked for without an id is the active one; Set makes a profile active.
    /// </summary>
    public class ProfileDataResolver : IDataProfileResolver
    {
        public class Store
        {
            public List<Profile> Profiles { get; set; } = new List<Profile>();
            public Guid Active { get; set; }
        }

        private readonly IServerWriter _writer;
        private readonly Utility _util;
        private readonly object _sync = new object();

        public ProfileDataResolver(IServerWriter writer, Utility util)
        {
            _writer = writer;
            _util = util;
        }

        public uint Id => 0;

        /// <summary>Runs use on the device's store: its answer, or null when it changed the store, which is then written.</summary>
        private bool Use(Device device, Func<Store, bool?> use)
        {
            if (device == null)
                return false;
            lock (_sync)
            {
                var path = _util.GetDeviceStoragePath(device);
                var store = new Store();
                _writer.Read(path, "Profiles", ref store);
                bool? changed = use(store);
                return changed ?? _writer.Write(path, "Profiles", store);
            }
        }

        private static Profile Find(Store store, Guid id) => store.Profiles.FirstOrDefault(p => p.ProfileId == id);

        private static Profile Added(Store store, Profile item, string name)
        {
            var added = new Profile { Device = item.Device, ProfileId = Guid.NewGuid(), Name = name };
            store.Profiles.Add(added);
            if (store.Active == Guid.Empty)
                store.Active = added.ProfileId;
            return added;
        }

        public bool Count(Device device, ref int item)
        {
            int count = 0;
            bool result = Use(device, s => { count = s.Profiles.Count; return true; });
            item = count;
            return result;
        }

        public bool GetAt(int index, ref Profile item)
        {
            Profile found = null;
            bool result = Use(item.Device, s => (found = s.Profiles.ElementAtOrDefault(index)) != null);
            item = found ?? item;
            return result;
        }

        public bool Rename(Profile item) => Use(item.Device, s =>
        {
            var p = Find(s, item.ProfileId);
            if (p == null)
                return false;
            p.Name = item.Name;
            return null;
        });

        public bool Add(ref Profile item)
        {
            var source = item;
            Profile added = null;
            bool result = Use(item.Device, s =>
            {
                added = Added(s, source, string.IsNullOrEmpty(source.Name) ? $"Profile {s.Profiles.Count + 1}" : source.Name);
                return null;
            });
            item = added ?? item;
            return result;
        }

        public bool Delete(Profile item) => Use(item.Device, s =>
        {
            if (s.Profiles.RemoveAll(p => p.ProfileId == item.ProfileId) == 0)
                return false;
            if (s.Active == item.ProfileId)
                s.Active = Guid.Empty;
            return null;
        });

        public bool Get(ref Profile item)
        {
            var id = item.ProfileId;
            Profile found = null;
            bool result = Use(item.Device, s => (found = Find(s, id == Guid.Empty ? s.Active : id)) != null);
            item = found ?? item;
            return result;
        }

        public bool Set(Profile item) => Use(item.Device, s =>
        {
            if (Find(s, item.ProfileId) == null)
                return false;
            s.Active = item.ProfileId;
            return null;
        });

        public bool Duplicate(ref Profile item)
        {
            var id = item.ProfileId;
            Profile added = null;
            bool result = Use(item.Device, s =>
            {
                var p = Find(s, id);
                if (p == null)
                    return false;
                added = Added(s, p, p.Name + " copy");
                return null;
            });
            item = added ?? item;
            return result;
        }

        /// <summary>An imported profile is added under its own name with an id of its own.</summary>
        public bool Import(ref Profile item) => Add(ref item);
    }
}

namespace Resolver.Storage
{
    /// <summary>
    /// One record of a feature (LedBrightness, UISettings...) per device, or per profile where the feature has a
    /// Profile, kept as a JSON file in its own folder under the device's folder.
    /// </summary>
    public class FeatureDataResolver<T> : IDataFeatureResolver<T> where T : class
    {
        private readonly IServerWriter _writer;
        private readonly Utility _util;

        public FeatureDataResolver(IServerWriter writer, Utility util)
        {
            _writer = writer;
            _util = util;
        }

        public uint Id => 0;

        private string Folder(T item)
        {
            var profile = typeof(T).GetProperty("Profile")?.GetValue(item) as Profile;
            var device = typeof(T).GetProperty("Device").GetValue(item) as Device ?? profile?.Device;
            return Path.Combine(_util.GetDeviceStoragePath(device), profile?.ProfileId.ToString() ?? "device", typeof(T).Name);
        }

        public bool Add(ref T item) => Set(item);
        public bool Delete(T item) => _writer.DeleteFolder(Folder(item));
        public bool Get(ref T item) => _writer.Read(Folder(item), typeof(T).Name, ref item);
        public bool Set(T item) => _writer.Write(Folder(item), typeof(T).Name, item);
    }
}

namespace Resolver.Hardware
{
    /// <summary>The device side of a feature: keeps what was sent.</summary>
    public class DeviceFeatureResolver<T> : IDeviceFeatureResolver<T>
    {
        public readonly List<T> Sent = new List<T>();

        public uint Id => 0;

        public bool Set(T item)
        {
            lock (Sent) Sent.Add(item);
            return true;
        }
    }

    /// <summary>The device side of mappings: keeps the mappings and mapping states sent.</summary>
    public class DeviceMappingsResolver : IDeviceMappingsResolver
    {
        public readonly List<object> Sent = new List<object>();

        public uint Id => 0;

        public bool Set(Mappings item)
        {
            lock (Sent) Sent.Add(item);
            return true;
        }

        public bool Set(MappingState item)
        {
            lock (Sent) Sent.Add(item);
            return true;
        }
    }
}
