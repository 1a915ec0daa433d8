/*
 * Exposes a NanoLeafCustomizeView as a configurator plugin. One instance is made in the
 * constructor, returned as the UI content, and its Dispatcher is handed out for UI calls.
 * GetCustomizeView returns null, and the start, stop and state hooks do nothing.
 */
using Ixtelin.Synapse3.Configurator.Plugins;
using System.Windows.Controls;
using System.Windows.Threading;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.NanoLeafCustomizeView
{
    public class RzNanoLeafTopView : IRzConfiguratorPlugin
    {
        private NanoLeafCustomizeView _Panel = null;

        public string AppPath { get; set; }

        public ICustomizeView GetCustomizeView()
        {
            return null;
        }

        public RzNanoLeafTopView()
        {
            this._Panel = new NanoLeafCustomizeView();
        }

        public UserControl GetUiContent()
        {
            return this._Panel;
        }

        public Dispatcher GetDispatcher()
        {
            return this._Panel.Dispatcher;
        }

        public void OnPluginStart()
        {
        }

        public void OnPluginStop()
        {
        }

        public void OnPluginStateChanged(bool isMaximized, TabControl objtab)
        {
        }
    }
}
