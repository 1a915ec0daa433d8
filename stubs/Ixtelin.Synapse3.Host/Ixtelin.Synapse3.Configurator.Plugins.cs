// Stand-in for the host app's Ixtelin.Synapse3.Configurator.Plugins: the interface a configurator plug-in implements.
using System.Windows.Controls;
using System.Windows.Threading;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.Configurator.Plugins
{
    public interface IRzConfiguratorPlugin
    {
        string AppPath { get; set; }
        ICustomizeView GetCustomizeView();
        UserControl GetUiContent();
        Dispatcher GetDispatcher();
        void OnPluginStart();
        void OnPluginStop();
        void OnPluginStateChanged(bool isMaximized, TabControl objtab);
    }
}
