// Stand-in for the host app's Ixtelin.Synapse3.Configurator.Plugins.BaseModels: the "no action chosen" value of the
// switch-profile and inter-device editors.
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.Configurator.Plugins.BaseModels
{
    public static class SwitchProfileAction
    {
        public const InterDevice_ProfileNavigationAssignment None = InterDevice_ProfileNavigationAssignment.NotMapped;
    }

    public static class InterDeviceAction
    {
        public const InterDevice_ProfileNavigationAssignment None = InterDevice_ProfileNavigationAssignment.NotMapped;
    }
}
