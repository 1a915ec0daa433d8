// Stand-in for the host app's UI framework Ixtelin.Synapse3.Common: the UI device record, the application settings,
// the utility functions and the lighting hub client that the plug-in's controls call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Contract;
using Contract.Common;
using Contract.LightingEffectsLib;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>A plugged device as the UI knows it, with the LEDs chosen on it.</summary>
    public class DeviceInfo : Device
    {
        public uint Type { get; set; }
        public List<DeviceLED> LEDs { get; set; } = new List<DeviceLED>();
    }

    public class DeviceLED
    {
        public DeviceLED(int row, int column, object effect, bool isSelected = false, bool isMapped = false)
        {
            Row = row;
            Column = column;
            Effect = effect;
            IsSelected = isSelected;
            IsMapped = isMapped;
        }

        public int Row { get; }
        public int Column { get; }
        public object Effect { get; }
        public bool IsSelected { get; }
        public bool IsMapped { get; }
    }

    public class ApplicationSetting
    {
        public static ApplicationSetting _instance;

        public static ApplicationSetting GetApplicationSettingInstance() => _instance ?? (_instance = new ApplicationSetting());

        public DeviceInfo CurrentDevice { get; set; }
        public bool IsBasicMode { get; set; }
        public Profile ActiveProfile { get; set; }
        public ObservableCollection<DeviceInfo> PlugedDevices { get; } = new ObservableCollection<DeviceInfo>();
        public string CurrentCulture { get; set; } = "en-US";
        /// <summary>The host's string tables (key → text) for English and for the current other language.</summary>
        public IEnumerable<KeyValuePair<string, string>> EnglishDictionary { get; set; } = new Dictionary<string, string> { { "NANOLEAF", "NANOLEAF" } };
        public IEnumerable<KeyValuePair<string, string>> OthersDictionary { get; set; } = new Dictionary<string, string>();
    }

    public static class UtilityFunctions
    {
        /// <summary>Raised by the studio canvas when its selection rectangle changes size.</summary>
        public static event Action<Rectangle> ChromaStudioSelectionRectangleSizeChanged;

        public static Color ConvertStringToColor(string color) => (Color)ColorConverter.ConvertFromString(color);

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    yield return match;
                foreach (var descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>Deep copy of an effect (or any data object) of whatever type it is.</summary>
        public static object getDeepCopyProperties(this object source) =>
            source == null ? null : typeof(CopyExtensions).GetMethod(nameof(CopyExtensions.Copy)).MakeGenericMethod(source.GetType()).Invoke(null, new[] { source });

        public static T DeepCopy<T>(this T source) => source.Copy<T>();

        public static Device ConvertDevice(this DeviceInfo device) =>
            new Device { Product_ID = device.Product_ID, Edition_ID = device.Edition_ID, Handle = device.Handle, RegionId = device.RegionId, Name = device.Name };

        /// <summary>A new DeviceInfo for the device, with an empty LED list.</summary>
        public static DeviceInfo ConvertToDeviceInfo(this Device device) =>
            new DeviceInfo { Product_ID = device.Product_ID, Edition_ID = device.Edition_ID, Handle = device.Handle, RegionId = device.RegionId, Name = device.Name, Type = (device as DeviceInfo)?.Type ?? 0 };

        /// <summary>True when the component's registry key exists under HKLM.</summary>
        public static bool IsInstalled(string registryKey)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKey))
                return key != null;
        }

        /// <summary>The named element of the logical tree under the parent, or null.</summary>
        public static DependencyObject FindChild(DependencyObject parent, string name) => LogicalTreeHelper.FindLogicalNode(parent, name);

        /// <summary>The first element of the type with the name in the visual tree under the root, or null.</summary>
        public static T FindElementByName<T>(DependencyObject root, string name) where T : FrameworkElement =>
            root?.FindVisualChildren<T>().FirstOrDefault(e => e.Name == name);

        /// <summary>Registers the device's display name as the application resource "ProductID_EditionID".</summary>
        public static void AddDeviceResources(Device device)
        {
            if (!string.IsNullOrEmpty(device.Name))
                Application.Current.Resources[device.Product_ID + "_" + device.Edition_ID] = device.Name;
        }

        /// <summary>Shows or hides a side panel at the given width; the placeholder, if any, takes its place while hidden.</summary>
        public static void ShowHideButtonMapping(FrameworkElement panel, bool show, bool isListVisible, bool isActionVisible, FrameworkElement placeholder = null, int width = 227)
        {
            if (panel != null)
            {
                panel.Width = width;
                panel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
            if (placeholder != null)
                placeholder.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Shows a key's state on its border: dimmed when disabled, a thicker edge when focused or mapped, a red edge when
        /// its inter-device target is not connected. The three states the plug-in always passes false for are not drawn.
        /// </summary>
        public static void UpdateMappedKeyStyleForSystem(System.Windows.Controls.Border border, bool isDual, bool isMapped, bool isFocused,
            bool isDisabled, bool state5, bool state6, bool state7, bool hasMultimedia, bool hasArrow, bool isInterDeviceNotConnected)
        {
            if (border == null)
                return;
            border.Opacity = isDisabled ? 0.4 : 1.0;
            border.BorderThickness = new Thickness(isFocused ? 3 : isMapped ? 1 : 0);
            border.BorderBrush = isInterDeviceNotConnected ? Brushes.Red : Brushes.White;
        }

        /// <summary>The text of an enum value in the current language's string table, else its name.</summary>
        public static string GetLocalizedValue(this Enum value)
        {
            var setting = ApplicationSetting.GetApplicationSettingInstance();
            var table = setting.CurrentCulture == "en-US" ? setting.EnglishDictionary : setting.OthersDictionary;
            return table.Where(x => x.Key == value.ToString()).Select(x => x.Value).FirstOrDefault() ?? value.ToString();
        }
    }

    /// <summary>Base of the UI models: raises PropertyChanged for the named property.</summary>
    public class ObservableObjectModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        /// <summary>Same, for setters that also hand over the old and new values.</summary>
        protected void OnPropertyChanged(string propertyName, object oldValue, object newValue) => OnPropertyChanged(propertyName);
    }

    /// <summary>A plug-in's customize (top) view, as the customize screen drives it.</summary>
    public interface ICustomizeView
    {
        void AssignmentBinding();
    }

    /// <summary>Client of the host's profile service: the profiles of each device and the active one, kept in this process.</summary>
    public class ProfileControllerClient : IDisposable
    {
        private static readonly List<Profile> _profiles = new List<Profile>();
        private static readonly Dictionary<long, Guid> _active = new Dictionary<long, Guid>();

        /// <summary>Callers get copies, as from a service.</summary>
        private static Profile Copy(Profile p) => new Profile { ProfileId = p.ProfileId, Name = p.Name, Device = p.Device };

        public List<Profile> GetProfilesByDeviceHandle(long handle)
        {
            lock (_profiles) return _profiles.Where(p => p.Device.Handle == handle).Select(Copy).ToList();
        }

        /// <summary>The device's active profile; a profile with an empty name when it has none.</summary>
        public Profile GetActiveProfileByDeviceHandle(long handle)
        {
            lock (_profiles)
                return _active.TryGetValue(handle, out var id) ? Copy(_profiles.First(p => p.ProfileId == id)) : new Profile();
        }

        /// <summary>A new profile of the device; a device's first profile becomes its active one.</summary>
        public Profile Add(Device device)
        {
            lock (_profiles)
            {
                var profile = new Profile { ProfileId = Guid.NewGuid(), Device = device, Name = "Profile " + (_profiles.Count(p => p.Device.Handle == device.Handle) + 1) };
                _profiles.Add(profile);
                if (!_active.ContainsKey(device.Handle))
                    _active[device.Handle] = profile.ProfileId;
                return Copy(profile);
            }
        }

        /// <summary>Removes the profile; when it was active, the device's first remaining profile becomes active.</summary>
        public bool Delete(Profile profile)
        {
            lock (_profiles)
            {
                var stored = _profiles.FirstOrDefault(p => p.ProfileId == profile.ProfileId);
                if (stored == null)
                    return false;
                _profiles.Remove(stored);
                long handle = stored.Device.Handle;
                if (_active.TryGetValue(handle, out var id) && id == stored.ProfileId)
                {
                    var next = _profiles.FirstOrDefault(p => p.Device.Handle == handle);
                    if (next != null) _active[handle] = next.ProfileId; else _active.Remove(handle);
                }
                return true;
            }
        }

        public Profile Duplicate(Profile profile)
        {
            lock (_profiles)
            {
                var stored = _profiles.First(p => p.ProfileId == profile.ProfileId);
                var copy = new Profile { ProfileId = Guid.NewGuid(), Device = stored.Device, Name = stored.Name + " - Copy" };
                _profiles.Add(copy);
                return Copy(copy);
            }
        }

        /// <summary>Stores the profile's new name; false when the profile is unknown.</summary>
        public bool Rename(Profile profile)
        {
            lock (_profiles)
            {
                var stored = _profiles.FirstOrDefault(p => p.ProfileId == profile.ProfileId);
                if (stored == null)
                    return false;
                stored.Name = profile.Name;
                return true;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Client of the host's device events, which the service pushes (profile switches, onboard-memory resets).</summary>
    public class DeviceEventsClient
    {
        private static readonly DeviceEventsClient _instance = new DeviceEventsClient();

        public static DeviceEventsClient getInstance() => _instance;

        public delegate void OnProfileSwitch(Device device, Guid profileId);
        public delegate void OnEventResetOnboardMem(Device device, bool success);

        public event OnProfileSwitch OnProfileChanged;
        public event OnEventResetOnboardMem OnEventResetOnboardMemChanged;
        public event Action<Contract.MappingsLib.Mappings> OnMappingsChanged;
    }

    /// <summary>Client of the host's LED brightness service (the plug-in only creates it).</summary>
    public class LedBrightnessClient
    {
    }

    public class Pixel
    {
        public int Row { get; set; }
        public int Col { get; set; }
        public EffectColor Color { get; set; }
    }

    /// <summary>Client of the host's lighting hub, which renders the running effects into frames per device.</summary>
    public class LightingsHub
    {
        private static readonly LightingsHub _instance = new LightingsHub();

        public static LightingsHub Instance() => _instance;

        /// <summary>The current frame of the device. No effect engine runs behind this stand-in, so frames hold no pixels.</summary>
        public Task<IEnumerable<Pixel>> GetFrame(Device device) => Task.FromResult(Enumerable.Empty<Pixel>());
    }
}
