/*
 * Drives a screen that finds and pairs a lighting controller. On construction it asks the HTTP
 * client for a controller it already knows; if that controller has a DeviceID it goes straight to
 * paired, otherwise it starts discovery. After that, status events from the shared hub client are
 * mapped to a Status value the view binds to, and a one-second timer fills ProgressValue while
 * pairing runs. Commands let the view discover, abort, look up a typed IP address or pair. Unload
 * must be called to detach the hub, theme and timer handlers.
 */
using Contract.Common;
using Contract.NanoleafLib;
using NanoleafModel;
using Ixtelin.AccountManager;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Common.UIDeviceComm;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.ViewModelCommon;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace Ixtelin.Synapse3.NanoleafViewModel
{
    public class NanoleafDetectionViewModel : ObservableObjectModel
    {
        /// <summary>
        /// Shown after a connect error; FindController treats this placeholder like an empty
        /// address and does nothing.
        /// </summary>
        private const string EMPTY_IP_ADDRES = "...";
        private readonly NanoleafHttpClient _nanoleafClient;
        private readonly NanoleafHubClient _nanoleafHubClient;

        /// <summary>
        /// Fires once per second; because _timer_Elapsed divides by 60, the bar reaches 100 after
        /// 60 ticks and the timer then stops itself.
        /// </summary>
        private Timer _timer = new Timer(1000) { AutoReset = true };
        private int timeLapse = 0;

        private bool _isLightTheme;
        public bool IsLightTheme
        {
            get
            {
                return _isLightTheme;
            }
            set
            {
                _isLightTheme = value;
                OnPropertyChanged("IsLightTheme");
            }
        }

        private int progressValue = 0;
        public int ProgressValue
        {
            get
            {
                return progressValue;
            }

            set
            {
                progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        private string _ipAddress;
        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }

            set
            {
                _ipAddress = value;
                OnPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// When true, a successful pairing leaves the application's current device unchanged.
        /// </summary>
        private bool _isCallForMacro;

        public NanoleafDetectionViewModel(bool isCallForMacro = false)
        {
            _isCallForMacro = isCallForMacro;
            FindControllerCommand = new RelayCommand(FindController);
            DiscoverCommand = new RelayCommand(Discover);
            AbortCommand = new RelayCommand(Abort);
            PairCommand = new RelayCommand(Pair);
            _nanoleafClient = new NanoleafHttpClient();
            // NanoleafHubClient is reached through Instance(), so other code can hold the same
            // object; the handler added below stays attached until Unload removes it.
            _nanoleafHubClient = NanoleafHubClient.Instance();
            _nanoleafHubClient.Start();
            _nanoleafHubClient.OnNanoleafStatusChanged += _NanoleafHubClient_OnNanoleafStatusChanged;
            IsLightTheme = AccountsClient.Instance().GetUITheme() == UiTheme.Light;
            AccountsClient.Instance().UIThemeChanged += NanoleafDetectionViewModel_UIThemeChanged;
            Status = NanoleafDetectionStatus.SCANNING;
            // Lookup runs off the UI thread because GetController is a blocking call; the screen
            // shows SCANNING meanwhile.
            Task.Run(() => FindAndDiscover());

            _timer.Elapsed += _timer_Elapsed;
        }

        private async Task FindAndDiscover()
        {
            // With a known DeviceID, OnPaired runs with isOnLoad true, so it neither fetches the
            // controller again nor needs a plugged device; otherwise discovery starts.
            NanoleafController = _nanoleafClient.GetController();
            if (!string.IsNullOrEmpty(NanoleafController.DeviceID))
            {
                await OnPaired(true);
            }
            else
            {
                Discover(null);
            }
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ++timeLapse;
            // Example: after 30 ticks, 30 * 1.0 / 60 * 100 = 50, so ProgressValue is 50; the 1.0
            // keeps integer division from truncating every value below 60 ticks to 0.
            var percent = timeLapse * 1.0 / 60 * 100;
            ProgressValue = (int)percent;
            if (percent >= 100) _timer.Stop();
        }

        private void NanoleafDetectionViewModel_UIThemeChanged(object arg1, UIThemeChangedEventArgs arg2)
        {
            IsLightTheme = (arg2.NewTheme == UiTheme.Light);
        }

        public RelayCommand DiscoverCommand { get; set; }
        public RelayCommand AbortCommand { get; set; }
        public RelayCommand FindControllerCommand { get; set; }
        public RelayCommand PairCommand { get; set; }

        private void Pair(object obj)
        {
            _nanoleafClient?.Pair();
        }

        public event Action<Controller> OnNanoleafDeviceLoaded;
        public event Action OnNanoleafDeviceUnLoaded;
        public event Action<NanoleafStatus> OnNanoleafStatusChanged;

        /// <summary>
        /// Subscribers of this class's own event get the raw hub status first, and only then is it
        /// mapped to a screen state; ResetDone and ResetError leave the screen as it is.
        /// </summary>
        private async void _NanoleafHubClient_OnNanoleafStatusChanged(NanoleafStatus obj)
        {
            OnNanoleafStatusChanged?.Invoke(obj);
            switch (obj)
            {
                case NanoleafStatus.ConnectError:
                    IpAddress = EMPTY_IP_ADDRES;
                    Status = NanoleafDetectionStatus.NOT_FOUND;
                    break;
                case NanoleafStatus.Connected:
                    Status = NanoleafDetectionStatus.PAIRED;
                    break;
                case NanoleafStatus.Disconnected:
                    ResetDone();
                    break;
                // The hub's PAIRED status maps to the screen's PAIRING state and restarts the
                // 60-second progress bar.
                case NanoleafStatus.PAIRED:
                    SetTimer();
                    Status = NanoleafDetectionStatus.PAIRING;
                    break;
                case NanoleafStatus.PairSuccess:
                    await OnPaired();
                    break;
                case NanoleafStatus.Pairing:
                    Status = NanoleafDetectionStatus.BRIDGE_FOUND;
                    break;
                case NanoleafStatus.ResetDone:
                    break;
                case NanoleafStatus.PairFailed:
                    // The bar is not reset here, so it stays at whatever value it had reached.
                    _timer.Stop();
                    Status = NanoleafDetectionStatus.UNABLE_TO_PAIR;
                    break;
                case NanoleafStatus.ResetError:
                    break;
            }
        }

        /// <summary>
        /// Puts the screen back to SCAN_NEEDED and raises OnNanoleafDeviceUnLoaded through the UI
        /// dispatcher, waiting until its handlers return.
        /// </summary>
        private void ResetDone()
        {
            Status = NanoleafDetectionStatus.SCAN_NEEDED;
            Application.Current.Dispatcher.Invoke(() => { OnNanoleafDeviceUnLoaded?.Invoke(); });
        }

        private void SetTimer()
        {
            // Counter and bar both restart at zero, so a repeated pairing attempt counts again
            // from the start.
            ProgressValue = timeLapse = 0;
            _timer.Start();
        }

        /// <summary>
        /// Call this when the view goes away, or the shared hub client and the accounts client keep
        /// calling into this object.
        /// </summary>
        internal void Unload()
        {
            _nanoleafHubClient.OnNanoleafStatusChanged -= _NanoleafHubClient_OnNanoleafStatusChanged;
            AccountsClient.Instance().UIThemeChanged -= NanoleafDetectionViewModel_UIThemeChanged;
            _timer?.Stop();
            _timer.Elapsed -= _timer_Elapsed;
        }

        private async Task OnPaired(bool isOnLoad = false)
        {
            await Task.Delay(100);
            // Takes the first plugged device whose Product_ID matches either of these two values.
            var device = ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.FirstOrDefault<Device>(x => x.Product_ID == 0x303 || x.Product_ID == 0x306);
            // After a pairing event, a missing device ends the method with a log entry and leaves
            // Status unchanged; on load, the controller is still reported without one.
            if (device == null && !isOnLoad)
            {
                RzLogger.Error($"Nanoleaf device is null");
                return;
            }
            if (!isOnLoad)
                NanoleafController = _nanoleafClient.GetController();
            // Only when not opened for a macro does the found device become the application's
            // current device.
            if (!_isCallForMacro && device != null)
            {
                ApplicationSetting.GetApplicationSettingInstance().CurrentDevice = UtilityFunctions.ConvertToDeviceInfo(device);
            }
            Status = NanoleafDetectionStatus.PAIRED;
            // Loaded handlers run on the UI thread, because this method can be reached from the
            // Task.Run started in the constructor or from a hub event.
            Application.Current.Dispatcher.Invoke(() => { OnNanoleafDeviceLoaded?.Invoke(NanoleafController); });
        }

        private void Discover(object obj)
        {
            Status = NanoleafDetectionStatus.SCANNING;
            _nanoleafClient?.Discover();
        }

        private void Abort(object obj)
        {
            Status = NanoleafDetectionStatus.SCAN_NEEDED;
            _nanoleafClient?.Abort();
        }

        private void FindController(object obj)
        {
            // An empty or placeholder address returns early without changing Status.
            if (string.IsNullOrEmpty(IpAddress) || IpAddress.Equals(EMPTY_IP_ADDRES)) return;
            Status = NanoleafDetectionStatus.SCANNING;
            _nanoleafClient?.FindController(IpAddress);
        }

        private NanoleafDetectionStatus _status;
        public NanoleafDetectionStatus Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        private Controller nanoleafController;
        public Controller NanoleafController
        {
            get { return nanoleafController; }
            set
            {
                nanoleafController = value;
                // The value must not be null, because its flags are read here; IsToggleOn holds
                // the inverse of the controller's own lighting flag.
                IsToggleOn = !nanoleafController.IsControllerLightingEnabled;
                IsSynapseLightingEnabled = nanoleafController.IsSynapseLightingEnabled;
                OnPropertyChanged("NanoleafController");
                OnPropertyChanged("NanoleafController.DeviceName");
            }
        }

        private bool _isToggleOn;
        public bool IsToggleOn
        {
            get
            {
                return _isToggleOn;
            }

            set
            {
                _isToggleOn = value;
                OnPropertyChanged("IsToggleOn");
            }
        }

        private bool _isSynapseLightingEnabled;
        public bool IsSynapseLightingEnabled
        {
            get
            {
                return _isSynapseLightingEnabled;
            }

            set
            {
                _isSynapseLightingEnabled = value;
                OnPropertyChanged("IsSynapseLightingEnabled");
            }
        }
    }
}
