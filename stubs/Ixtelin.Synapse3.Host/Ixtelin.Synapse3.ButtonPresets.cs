// Stand-in for the host app's Ixtelin.Synapse3.ButtonPresets: a named quick selection of LEDs.
using System.Collections.Generic;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.ButtonPresets
{
    public class Presets
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public List<DeviceLED> LEDs { get; set; } = new List<DeviceLED>();
    }
}
