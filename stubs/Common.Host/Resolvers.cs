// Stand-in for the host app's resolver interfaces: Common.ProfileLib and Common.MappingsLib.
using System.Collections.Generic;
using System.Linq;
using Common.Internal;
using Contract.Common;
using Contract.DefaultMappingsLib;
using Contract.MappingsLib;
using Contract.MappingStateLib;

namespace Common.ProfileLib
{
    public interface IProfileResolver
    {
        bool Count(Device device, ref int item);
        bool GetAt(int index, ref Profile item);
        bool Rename(Profile item);
        bool Add(ref Profile item);
        bool Delete(Profile item);
        bool Get(ref Profile item);
        bool Set(Profile item);
        bool Duplicate(ref Profile item);
        bool Import(ref Profile item);
    }

    public interface IDataProfileResolver : IProfileResolver
    {
        uint Id { get; }
    }
}

namespace Common.MappingsLib
{
    public interface IMappingsResolver
    {
        bool Set(Mappings item);
        bool Set(MappingState item);
    }

    public interface IDeviceMappingsResolver : IMappingsResolver
    {
        uint Id { get; }
    }

    public interface IDataMappingsResolver : IDataFeatureResolver<Mappings>
    {
        bool Set(MappingState item);
    }

    public delegate void MappingsUpdated(long handle);

    public interface IMappingsChecker
    {
        event MappingsUpdated MappingsUpdatedEvent;
        bool ValidateMappings(Device device, ref List<Mapping> mappings, List<Mapping> defaults);
    }

    /// <summary>
    /// Keeps a device's mappings in line with its defaults: mappings of inputs the defaults do not have are
    /// dropped, a default mapping is added for each input that has no normal mapping. False when it repaired.
    /// </summary>
    public class MappingsChecker : IMappingsChecker
    {
        public event MappingsUpdated MappingsUpdatedEvent;

        public bool ValidateMappings(Device device, ref List<Mapping> mappings, List<Mapping> defaults)
        {
            var valid = mappings.Where(m => defaults.Any(d => d.IDInput.ID == m.IDInput.ID)).ToList();
            valid.AddRange(defaults.Where(d => !valid.Any(m => m.IDInput.ID == d.IDInput.ID && !m.IsHyperShift)));
            bool unchanged = valid.Count == mappings.Count && valid.All(mappings.Contains);
            mappings = valid;
            return unchanged;
        }

        public void MappingsUpdated(long handle) => MappingsUpdatedEvent?.Invoke(handle);
    }
}
