// Stand-in for the host app's Ixtelin.Synapse3.DynamicTabMenuControl: the main window's module tab menu (its
// DataContext is a TabMenuVM).
using System.Windows.Controls;

namespace Ixtelin.Synapse3.DynamicTabMenuControl
{
    public class TabMenu : UserControl
    {
    }
}
