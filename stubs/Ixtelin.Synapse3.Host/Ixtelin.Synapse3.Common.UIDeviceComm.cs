// Stand-in for the host app's Ixtelin.Synapse3.Common.UIDeviceComm (the UI's device channel). The plug-in imports the
// namespace and uses nothing from it; this marker keeps the namespace present.
namespace Ixtelin.Synapse3.Common.UIDeviceComm
{
    internal static class UIDeviceComm
    {
    }
}
