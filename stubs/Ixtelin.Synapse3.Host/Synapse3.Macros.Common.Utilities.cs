// Stand-in for the host's macro key converter (global namespace Synapse3.Macros.Common.Utilities): the mapping
// modifier of a virtual key and the name prefix of a modifier.
using Contract.MappingsLib;

namespace Synapse3.Macros.Common.Utilities
{
    public static class RzKeyConverter
    {
        /// <summary>NUMERICKEY for the numeric keypad's keys (VK_NUMPAD0 to VK_DIVIDE), else no modifier.</summary>
        public static int GetRzModifierForMappings(int virtualKey) =>
            (int)(virtualKey >= 0x60 && virtualKey <= 0x6F ? Modifier.NUMERICKEY : Modifier.None);

        public static string GetRzModifierName(int modifier) =>
            ((Modifier)modifier).HasFlag(Modifier.NUMERICKEY) ? "Num " : string.Empty;
    }
}
