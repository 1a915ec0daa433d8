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

    /// <summary>Base of a device plug-in the host loads: its panel, its customize view, start and stop.</summary>
    public abstract class PluginBase
    {
        public abstract UserControl GetUiContent();

        public virtual ICustomizeView GetCustomizeView() => null;

        public virtual void OnPluginStart()
        {
        }

        public virtual void OnPluginStop()
        {
        }
    }
}
