// Stand-in for the host's common controls (assembly Ixtelin.Synapse3.CommonResources): the sub-menu tab item and the
// IP address box.
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CommonResources.Common
{
    /// <summary>The host's styled tab item of a plug-in's sub-menu.</summary>
    public class RzTabItem : TabItem
    {
    }
}

namespace Ixtelin.Synapse3.CommonResources
{
    /// <summary>Box for an IPv4 address; its Text is the address as typed.</summary>
    public class IPTextBox : TextBox
    {
    }
}
