// Stand-in for the host's mapping clients (namespace Ixtelin.Synapse3.Common): the host keeps one mapping per panel of
// the paired controller, as the service's Canvas mapping resolvers build them. Here they are built from the panels the
// service gives through NanoleafHttpClient, and what is saved is kept per profile in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contract.Common;
using Contract.DefaultMappingsLib;
using Contract.MappingsLib;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>Client of the host's mapping service: the mappings of each device's active profile.</summary>
    public class MappingClient : IDisposable
    {
        private static readonly Dictionary<Guid, List<Mapping>> byProfile = new Dictionary<Guid, List<Mapping>>();

        /// <summary>One unassigned mapping per panel of the paired controller.</summary>
        internal static List<Mapping> PanelMappings() =>
            new NanoleafHttpClient().GetController().Panels
                .Select(p => new Mapping { InputType = InputType.Custom, IDInput = new IDInput { ID = p.ID }, MappingGroup = MappingGroup.None })
                .ToList();

        /// <summary>The profile's mappings; a profile that has none starts with one per panel.</summary>
        private static List<Mapping> Stored(Guid profileId)
        {
            if (!byProfile.TryGetValue(profileId, out var stored))
                byProfile[profileId] = stored = PanelMappings();
            return stored;
        }

        /// <summary>A copy of the mappings of the device's active profile.</summary>
        public Mappings GetByDeviceHandle(long handle)
        {
            var profile = new ProfileControllerClient().GetActiveProfileByDeviceHandle(handle);
            lock (byProfile)
                return new Mappings { Device = profile.Device, Profile = profile, MappingList = Stored(profile.ProfileId).Select(m => new Mapping(m)).ToList() };
        }

        /// <summary>Stores the mappings in their profile, each replacing the one for the same input and layer.</summary>
        public void Set(Mappings mappings)
        {
            lock (byProfile)
            {
                var stored = Stored(mappings.Profile?.ProfileId ?? Guid.Empty);
                foreach (var mapping in mappings.MappingList)
                {
                    stored.RemoveAll(m => m.IsSameKey(mapping) && m.IsHyperShift == mapping.IsHyperShift);
                    stored.Add(new Mapping(mapping));
                }
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Client of the host's default mappings: one unassigned mapping per panel of the paired controller.</summary>
    public class DefaultMappingClient : IDisposable
    {
        public Task<DefaultMappings> GetByDeviceHandle(long handle) =>
            Task.Run(() => new DefaultMappings { Device = new Device { Handle = handle }, MappingList = MappingClient.PanelMappings() });

        public void Dispose()
        {
        }
    }
}
