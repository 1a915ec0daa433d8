// Stand-in for the host's lighting-effects picker (assembly Ixtelin.Synapse3.CombinedLightingEffects), loaded and
// unloaded by the plug-in with its lighting tab.
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CombinedLightingEffects
{
    public class CombinedLightingEffects : UserControl
    {
        public void OnLoad() => Visibility = Visibility.Visible;

        public void Unload() => Visibility = Visibility.Collapsed;
    }
}
