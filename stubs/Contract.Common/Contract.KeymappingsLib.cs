// Stand-in for the host's Contract.KeymappingsLib: a keymap (a named set of mappings) of a device.
using System;

namespace Contract.KeymappingsLib
{
    public class Keymapping
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
