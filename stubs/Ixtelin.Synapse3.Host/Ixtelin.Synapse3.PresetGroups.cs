// Stand-in for the host app's Ixtelin.Synapse3.PresetGroups: the quick selections offered for one device.
using System.Collections.Generic;
using Ixtelin.Synapse3.ButtonPresets;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.PresetGroups
{
    public class PresetGroup
    {
        public DeviceInfo PresetDevice { get; set; }
        public List<Presets> PresetsList { get; set; } = new List<Presets>();
    }
}
