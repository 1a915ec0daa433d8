using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.NanoLeafCustomizeView;

namespace Nanoleaf
{
    /// <summary>
    /// Gives the customize screen the top view of the current Nanoleaf device: the view the plug-in entry
    /// RzNanoLeafTopView hosts (one view draws the panels of either controller from the service's layout).
    /// </summary>
    public static class TopViewFactory
    {
        public static INanoLeafCustomizeView GetObject(DeviceInfo device)
        {
            return (INanoLeafCustomizeView)new RzNanoLeafTopView().GetUiContent();
        }
    }
}
