// Stand-in for the host's Contract.MacroLib: a recorded macro as the mapping editor lists it.
using System;

namespace Contract.MacroLib
{
    public enum MacroType { Timeline, Advanced }

    public class Macro
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public MacroType Type { get; set; }
    }
}
