// Stand-in for the host app's Ixtelin.Synapse3.ViewModel: the tab menu's view model; setting the current plug-in opens
// that module.
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.ViewModel
{
    public class TabMenuVM : ObservableObjectModel
    {
        private PluginModel curentPlugin;

        public PluginModel CurentPlugin
        {
            get => curentPlugin;
            set
            {
                curentPlugin = value;
                OnPropertyChanged(nameof(CurentPlugin));
            }
        }
    }
}
