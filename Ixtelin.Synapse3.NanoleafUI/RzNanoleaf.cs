namespace Ixtelin.Synapse3.NanoleafUI
{
    using System.Windows.Controls;
    using System.Windows.Threading;

    using Contract.Common;

    using Ixtelin.Synapse3.Common;
    using Ixtelin.Synapse3.Configurator.Plugins;

    /// <summary>
    /// Rz Nanoleaf class
    /// </summary>
    public class RzNanoleaf : PluginBase
    {
        /// <summary>
        /// Nanoleaf plugin panel instance
        /// </summary>
        private MainControl _Panel = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RzNanoleaf" /> class
        /// </summary>
        public RzNanoleaf()
        {
            // The panel is created with the plugin so GetUiContent can return it before
            // OnPluginStart runs.
            _Panel = new MainControl();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RzNanoleaf" /> class
        /// </summary>
        /// <param name="forMacro">A macro or not</param>
        public RzNanoleaf(string forMacro)
        {
            _Panel = new MainControl(forMacro);
        }

        /// <summary>
        /// Get the User control
        /// </summary>
        /// <returns>User Control</returns>
        public override UserControl GetUiContent()
        {
            return _Panel;
        }

        /// <summary>
        /// Additional bring up codes after UI was loaded
        /// </summary>
        public override void OnPluginStart()
        {
            base.OnPluginStart();

            // Runs after the base start so the panel is initialised once the UI has loaded.
            _Panel.InitializePlugin();
        }

        /// <summary>
        /// Get the Identifier 
        /// </summary>
        /// <returns>CustomizeView Identifier</returns>
        public override ICustomizeView GetCustomizeView()
        {
            if (_Panel != null)
            {
                return _Panel.GetCustomizeView;
            }

            return null;
        }

        /// <summary>
        /// Stop Nanoleaf Plugin
        /// </summary>
        public override void OnPluginStop()
        {
            // After stop, GetDispatcher gives the application's dispatcher, OnPluginStart would
            // fail and GetCustomizeView returns null.
            _Panel = null;
            
            base.OnPluginStop();
        }

        /// <summary>
        /// Gets the WPF dispatcher
        /// </summary>
        /// <returns>
        /// dispatcher main thread
        /// </returns>
        public Dispatcher GetDispatcher()
        {
            // Callers use this to marshal work onto the panel's UI thread.
            return _Panel?.Dispatcher ?? System.Windows.Application.Current?.Dispatcher;
        }
    }
}
