// Stand-in for the host app's storage: Common.Storage (Utility, IServerWriter), Common.Storage.Basic (ILocalWriter)
// and the storage resolvers' bases in Resolver.Storage.*. Data are kept as JSON files under a root folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.MappingsLib;
using Common.ProfileLib;
using Common.Storage;
using Common.Storage.Basic;
using Contract.Common;
using Contract.DefaultMappingsLib;
using Contract.MappingsLib;
using Contract.MappingStateLib;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Common.Storage
{
    public class Utility
    {
        public Utility(string storageRoot) { StorageRoot = storageRoot; }

        public string StorageRoot { get; }

        public bool IsInstalled(string regKey)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(regKey))
                return key != null;
        }

        public string GetDeviceStoragePath(Device device) => Path.Combine(StorageRoot, device.Product_ID.ToString());

        public string GetFeatureStoragePath<T>(T item, string profileId) =>
            Path.Combine(GetDeviceStoragePath((Device)typeof(T).GetProperty("Device").GetValue(item)), profileId);
    }

    public interface IServerWriter
    {
        bool DeleteFolder(string path);
        bool Write<T>(string path, string name, T item);
        bool Read<T>(string path, string name, ref T item);
    }

    public class JsonFileWriter : IServerWriter, ILocalWriter
    {
        public bool DeleteFolder(string path)
        {
            if (!Directory.Exists(path))
                return false;
            Directory.Delete(path, true);
            return true;
        }

        public bool Write<T>(string path, string name, T item)
        {
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, name + ".json"), JsonConvert.SerializeObject(item));
            return true;
        }

        public bool Read<T>(string path, string name, ref T item)
        {
            var file = Path.Combine(path, name + ".json");
            if (!File.Exists(file))
                return false;
            item = JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
            return item != null;
        }
    }
}

namespace Common.Storage.Basic
{
    public interface ILocalWriter { }
}

namespace Resolver.Storage.DefaultMappingsLib
{
    /// <summary>Default mappings of a device, kept under the device's storage folder.</summary>
    public class DefaultMappingsResolver : IDataFeatureResolver<DefaultMappings>
    {
        protected readonly ITextLogger _logger;
        protected readonly IServerWriter _writer;
        protected readonly Utility _util;

        public DefaultMappingsResolver(ITextLogger logger, IServerWriter writer, ILocalWriter reader, Utility util)
        {
            _logger = logger;
            _writer = writer;
            _util = util;
        }

        public uint Id { get; protected set; }

        public virtual bool Add(ref DefaultMappings item) => Set(item);
        public virtual bool Delete(DefaultMappings item) => _writer.DeleteFolder(Path.Combine(_util.GetDeviceStoragePath(item.Device), "defaults"));
        public virtual bool Get(ref DefaultMappings item) => _writer.Read(Path.Combine(_util.GetDeviceStoragePath(item.Device), "defaults"), "DefaultMappings", ref item);
        public virtual bool Set(DefaultMappings item) => _writer.Write(Path.Combine(_util.GetDeviceStoragePath(item.Device), "defaults"), "DefaultMappings", item);
    }
}

namespace Resolver.Storage.MappingsLib
{
    /// <summary>Mappings per profile, cached in memory and kept under the profile's storage folder.</summary>
    public class MappingsDataResolver : IDataMappingsResolver
    {
        protected readonly ITextLogger _logger;
        protected readonly IServerWriter _writer;
        protected readonly Utility _util;
        protected readonly IDataProfileResolver _profile;
        private readonly Dictionary<Guid, Mappings> _cache = new Dictionary<Guid, Mappings>();

        public MappingsDataResolver(ITextLogger logger, IServerWriter writer, ILocalWriter reader, Utility util,
            IEnumerable<IDataProfileResolver> profiles, IAccounts accounts)
        {
            _logger = logger;
            _writer = writer;
            _util = util;
            _profile = profiles.FirstOrDefault(p => p.Id == 0);
        }

        public uint Id { get; protected set; }

        protected bool Get(Guid profileId, out Mappings item)
        {
            lock (_cache) return _cache.TryGetValue(profileId, out item);
        }

        protected void Add(Guid profileId, Mappings item)
        {
            lock (_cache) _cache[profileId] = item;
        }

        public virtual bool Add(ref Mappings item) => Set(item);

        public virtual bool Delete(Mappings item)
        {
            lock (_cache) _cache.Remove(item.Profile.ProfileId);
            return _writer.DeleteFolder(_util.GetFeatureStoragePath(item, item.Profile.ProfileId.ToString()));
        }

        public virtual bool Get(ref Mappings item)
        {
            if (Get(item.Profile.ProfileId, out var cached))
            {
                item.MappingList = cached.MappingList.ToList();
                return true;
            }
            return _writer.Read(_util.GetFeatureStoragePath(item, item.Profile.ProfileId.ToString()), item.Feature.Id.ToString(), ref item);
        }

        public virtual bool Set(Mappings item)
        {
            Add(item.Profile.ProfileId, item);
            return _writer.Write(_util.GetFeatureStoragePath(item, item.Profile.ProfileId.ToString()), item.Feature.Id.ToString(), item);
        }

        public virtual bool Set(MappingState item) => true;
    }
}
