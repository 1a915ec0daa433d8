// Stand-in for the host app's resolver interfaces: Common.ProfileLib and Common.MappingsLib.
using System.Collections.Generic;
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
}
