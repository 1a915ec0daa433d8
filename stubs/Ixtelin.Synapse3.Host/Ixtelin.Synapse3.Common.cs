// Stand-in for the host app's UI framework Ixtelin.Synapse3.Common: the UI device record, the application settings
// (the plugged devices as the service start's host/devices gives them), the utility functions and the lighting hub
// client that the plug-in's controls call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Contract;
using Contract.Common;
using Contract.LightingEffectsLib;
using Newtonsoft.Json;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>A plugged device as the UI knows it, with the LEDs chosen on it.</summary>
    public partial class DeviceInfo : Device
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

    public partial class ApplicationSetting
    {
        public static ApplicationSetting _instance;

        public static ApplicationSetting GetApplicationSettingInstance() => _instance ?? (_instance = new ApplicationSetting());

        public DeviceInfo CurrentDevice { get; set; }
        public bool IsBasicMode { get; set; }
        public Profile ActiveProfile { get; set; }
        private readonly ObservableCollection<DeviceInfo> _plugedDevices = new ObservableCollection<DeviceInfo>();

        /// <summary>The devices the host service has connected, brought up to date from its host/devices answer (at
        /// NANOLEAF_SERVICE_URL) each time the list is asked for: what is new is added, what is gone removed, by handle.
        /// Unchanged while the service does not answer.</summary>
        public ObservableCollection<DeviceInfo> PlugedDevices
        {
            get
            {
                List<DeviceInfo> connected;
                try
                {
                    using (var web = new WebClient())
                        connected = JsonConvert.DeserializeObject<List<DeviceInfo>>(web.DownloadString(
                            (Environment.GetEnvironmentVariable("NANOLEAF_SERVICE_URL") ?? "http://localhost:54235/") + "host/devices"));
                }
                catch (WebException)
                {
                    return _plugedDevices;
                }
                lock (_plugedDevices)
                {
                    foreach (var gone in _plugedDevices.Where(d => connected.All(c => c.Handle != d.Handle)).ToList())
                        _plugedDevices.Remove(gone);
                    foreach (var added in connected.Where(c => _plugedDevices.All(d => d.Handle != c.Handle)))
                        _plugedDevices.Add(added);
                }
                return _plugedDevices;
            }
        }
        public string CurrentCulture { get; set; } = "en-US";
        /// <summary>The host's string tables (key → text) for English and for the current other language.</summary>
        public IEnumerable<KeyValuePair<string, string>> EnglishDictionary { get; set; } = new Dictionary<string, string> { { "NANOLEAF", "NANOLEAF" } };
        public IEnumerable<KeyValuePair<string, string>> OthersDictionary { get; set; } = new Dictionary<string, string>();
    }

    public static partial class UtilityFunctions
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

        /// <summary>Opens a side panel to the given width or shuts it to none (it stays in the tree, with its lists); the
        /// placeholder, if any, shows while it is shut.</summary>
        public static void ShowHideButtonMapping(FrameworkElement panel, bool show, bool isListVisible, bool isActionVisible, FrameworkElement placeholder = null, int width = 227)
        {
            if (panel != null)
                panel.Width = show ? width : 0;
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
    public partial class ProfileControllerClient : IDisposable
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

// The part of Ixtelin.Synapse3.Common that the plug-in's main control and customize screen call: the host's plug-in
// interfaces, navigation history, the enums of the button-assignment UI, its helpers and its service clients.
namespace Ixtelin.Synapse3.Common
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Contract.MacroLib;
    using Contract.MappingsLib;
    using Contract.MappingStateLib;
    using Gma.System.MouseKeyHook;
    using Ixtelin.Synapse3.Logging;
    using Ixtelin.Synapse3.Model;

    /// <summary>What the macro editor drives on a plug-in's customize screen.</summary>
    public interface IMacro
    {
        ICustomizeView GetCustomizeView { get; }
        void LoadKeysStatus(bool isHyperShift);
        Task SaveNewAssignments();
        void SetMappings(Mappings mappings);
        void UpdateMacroSettings(string assignment);
    }

    /// <summary>Navigation state the host's back/forward history sets on a plug-in's main control.</summary>
    public interface CommonNavigationalPropertiesInterface
    {
        bool IsMouseDown { get; set; }
        bool IsMouseUp { get; set; }
        bool IsFirstRun { get; set; }
        int IsBackForward { get; set; }
        int SelectedTab { set; }
        string SelectedGrid { set; }
    }

    public partial class DeviceInfo
    {
        /// <summary>Keyboard layout of the device, as the key-name lookup takes it.</summary>
        public string Layout { get; set; }
    }

    public partial class ApplicationSetting
    {
        public string ButtonAction { get; set; }
        public bool WindowsHighContrastTheme { get; set; }
    }

    public partial class ProfileControllerClient
    {
        /// <summary>Makes the profile its device's active one; false when the profile is unknown.</summary>
        public bool Set(Profile profile)
        {
            lock (_profiles)
            {
                var stored = _profiles.FirstOrDefault(p => p.ProfileId == profile.ProfileId);
                if (stored == null)
                    return false;
                _active[stored.Device.Handle] = stored.ProfileId;
                return true;
            }
        }
    }

    public class UserNavigationModel
    {
        public string MenuItem { get; set; }
        public string SubMenuItem { get; set; }
        public int SubMenuItemIndex { get; set; }
        public bool IsCurrent { get; set; }
        public string DeviceName { get; set; }
    }

    /// <summary>The pages the user went through, for the host's back/forward buttons.</summary>
    public class UserNavigationHistory
    {
        private static readonly UserNavigationHistory instance = new UserNavigationHistory();

        public static UserNavigationHistory GetInstance() => instance;

        public bool IsHistoryUpdate { get; set; }
        public List<UserNavigationModel> UserNavigation { get; } = new List<UserNavigationModel>();
    }

    public enum CallBackType { CallBackTypeCheckForDirtyChanges }

    public enum PluginType { LightEffectInit = 1 }

    public enum EnumPeripheralProduct { KMO = 2 }

    public static class Constants
    {
        public const string IXTELIN_CHROMA_MODULE = "IXTELIN_CHROMA_MODULE";
        public const string IXTELIN_MACRO_MODULE = "IXTELIN_MACRO_MODULE";
    }

    /// <summary>A module of the host, as its tab menu opens it.</summary>
    public class PluginModel
    {
        public string Name { get; set; }
        public string PluginCode { get; set; }
        public string Type { get; set; }
    }

    public enum CanSwitchProfilesMessage { NoMessage, NoProfiles, NoLightpacs }

    public enum KeyValue { TopRightButton, ScrollWheelUp, ScrollWheelDown, ScrollWheelLeft, ScrollWheelRight }

    // The enums below are written with one vocabulary per UI piece; synonyms share a value, so what the mapping load
    // path shows, the save path writes back.

    public enum ButtonKeyType
    {
        ScrollUp, ScrollDown, ScrollLeft, ScrollRight, Touchpad, UP, DOWN, LEFT, RIGHT, RESISTANCE_MINUS,
        DPI_UP, DPI_DOWN, THUMB_TOP, WHEEL_LEFT, WHEEL_RIGHT,
    }

    /// <summary>The string value the host gives an enum member; of synonyms, one carries it for all.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>A button's function; the string value is the function's name in the button list (ButtonAssignmentList_NanoLeaf.txt).</summary>
    public enum AssignmentType
    {
        [StringValue("DEFAULT")] DefaultAssignment = 0,
        [StringValue("KEYBOARD FUNCTION")] Keyboard = 1, KEYBOARD_FUNCTION = 1, KeyCode = 1,
        [StringValue("MOUSE FUNCTION")] MouseFunction = 2, MOUSE = 2,
        [StringValue("SENSITIVITY")] Sensitivity = 3, SENSITIVITY = 3,
        [StringValue("INTER-DEVICE")] Interdevice = 4, INTERDEVICE = 4,
        [StringValue("MACRO")] MACRO = 5,
        [StringValue("SWITCH PROFILE")] SwitchProfile = 6, SWITCH_PROFILE = 6,
        [StringValue("SWITCH LIGHTING")] SwitchLighting = 7, SWITCH_LIGHTING = 7,
        [StringValue("LAUNCH PROGRAM")] LaunchProgram = 8, LAUNCH_PROGRAM = 8,
        [StringValue("TEXT FUNCTION")] TextBlock = 9, TEXT_FUNCTION = 9,
        [StringValue("MULTIMEDIA")] Multimedia = 10, MULTIMEDIA = 10,
        Windows8Charms = 11,
        [StringValue("WINDOWS SHORTCUTS")] WindowsShortcuts = 12, WINDOWS_SHORTCUT = 12,
        [StringValue("DISABLE")] Disable = 13, DISABLE = 13,
        [StringValue("HYPERSHIFT")] Hypershift = 14, HYPERSHIFT = 14,
    }

    public enum DisableAssignmentType { Disable = 0, DISABLE = 0, DISABLED = 0 }

    public enum HyperShiftAssignmentType { [StringValue("Hypershift")] Hypershift = 0, HYPERSHIFT = 0, KEY = 0 }

    /// <summary>Same numbering as Contract.MappingsLib.SensitivityAssignment apart from the service's
    /// increment/decrement swap.</summary>
    public enum SensitivityAssignmentType
    {
        ResetToDefault = 0, DEFAULT = 0, Increment = 1, INCREASE = 1, Decrement = 2, DECREASE = 2,
        Clutch = 3, SETTO = 3, SENSITIVITY_ASSIGNEMENTTYPE_SINGLE_STAGE = 3, AUTOMATIC = 3, SensitivityCount = 3, SENSITIVITY_CONTROL = 3,
        CycleUp = 4, CYCLE = 4, CycleDown = 5, TOGGLE = 5,
        OnTheFly = 6, ON_THE_FLY_SENSITIVITY = 6, OFF = 6, SENSITIVITY_ASSIGNEMENTTYPE_STAGE_CYCLING = 6,
    }

    public enum MouseAssignmentType
    {
        LeftClick = 0, LEFTCLICK = 0, RightClick = 1, RIGHTCLICK = 1, MIDDLECLICK = 2, BackClick = 3, BACK = 3,
        ForwardClick = 4, FORWARD = 4, ScrollUp = 5, SCROLLUP = 5, ScrollDown = 6, SCROLLDOWN = 6,
        HorizontalScrollLeft = 7, HorizontalScrollRight = 8, SCROLLRIGHT = 8, ScrollTiltLeft = 9, ScrollTiltRight = 10,
        DPIUP = 11, DPIDOWN = 12, HorizontalScrollLeftAlt = 13, HorizontalScrollRightAlt = 14,
    }

    public enum MultimediaAssignmentType
    {
        MEDIA_PLAY_PAUSE = 0, PLAYPAUSE = 0, MEDIA_STOP = 1, STOP = 1, MEDIA_PREVIOUS = 2, PREVIOUSTRACK = 2,
        MEDIA_NEXT = 3, NEXTTRACK = 3, VOLUME_UP = 4, VOLUME_DOWN = 5, MUTE = 6, VOLUME_UP_ALT = 7, VOLUME_DOWN_ALT = 8,
        LAUNCH_MEDIA_CENTER = 9, MAIL = 11, MEDIA_PLAYER = 12, BROWSER = 13, CALCULATOR = 14, MY_COMPUTER = 16, PEDOMETER = 17,
    }

    public enum WindowsShortcutAssignmentType
    {
        Ctrl_C = 0, Ctrl_V = 1, Ctrl_S = 2, Ctrl_X = 3, Ctrl_Z = 4, ESC = 5, ForwardKeyCycle = 6, CROSS_APPLICATION_DOWN = 6,
        BackwardKeyCycle = 7, CROSS_APPLICATION_UP = 7, Alt_F4 = 8, CLOSE_APPLICATION = 8,
        RetainOnlyMinimzeButton = 9, MINIMIZE = 9, RetainOnlyMaximizeButton = 10, MAXIMIZE = 10,
        RetainOnlyRestoreButton = 11, RESTORE = 11, RetainOnlyCloseButton = 12, RetainOnlyHelpButton = 13, MINIMIZE_ALL = 14,
        SHOWDESKTOP = 15, RESTOREALL = 16, PAN_THREE_FINGER_LEFT = 17, PAN_THREE_FINGER_RIGHT = 18, TASK_VIEW = 19,
        CORTANA = 20, ACTION_CENTER = 21,
    }

    public enum Windows8CharmsAssignmentType
    {
        LaunchMetroSearch, LaunchMetroShare, LaunchMertoSettings, LaunchMetroStart, LaunchMetroDevices,
        SwipeLeftSwipeRight, SwipeRightSwipeLeft, SwipeDownSwipeUp, SwipeUpSwipeDown, SwipeUpSwipeRightSwipeDownSwipeLeft,
        SwipeLeftSwipeDownSwipeRightSwipeUp, SwipeLeftSwipeUpSwipeRightSwipeDown, SwipeRightSwipeUpSwipeLeftSwipeDown,
    }

    /// <summary>Macro playback choices, numbered as Contract.MappingsLib.MacroPlaybackOption (4 is "play sequence").</summary>
    public enum PlayBackOptionsEnum
    {
        ONCE = 0, ROUND_ROBIN = 1, MULTIPLE_TIME = 1, TOGGLE = 2, CONTINUOUS = 2, HOLD_TO_REPEAT = 3, HOLD_UNTIL_RELEASED = 3,
        TOGGLE_HOLD = 5, HOLD_UNTIL_NEXT_KEYPRESS = 5, TOGGLE_REPEAT = 6,
    }

    /// <summary>What a profile or keymap switch does: switch to a chosen one, or next, previous, cycle, exit.
    /// NotMapped (-1) means no action is chosen.</summary>
    public enum InterDevice_ProfileNavigationAssignment
    {
        NotMapped = -1,
        SwitchProfileandLightbar = 0, ProfileSwitching = 0, SWITCHPROFILE = 0, CYCLE_ALL_PROFILES = 0, SWITCH_SELECT_PROFILE = 0,
        SWITCH_PROFILE = 0, LoadProfileandexecuteProfile = 0,
        Next = 1, BrowseForward = 1, NEXTPROFILE = 1, SELECT_NEXT_PROFILE = 1, NEXT_PROFILE = 1, NextProfileRecent = 1,
        Previous = 2, BrowseBackward = 2, PREVIOUSPROFILE = 2, SELECT_PREVIOUS_PROFILE = 2, PREVIOUS_PROFILE = 2, PrevProfileRecent = 2,
        Cycle = 3, SetToNextParentProfile = 3, CYCLE = 3, ENABLE_PROFILE_CYCLING = 3, CYCLE_THROUGH_PROFILES = 3, FIRST_PROFILE = 3,
        NextProfileAscOrder = 3,
        ToggleProfie = 4, SetToCurrentProfile = 4, EXIT = 4, DISABLE_PROFILE_CYCLING = 4, CYCLE_UP_THROUGH_PROFILES = 4,
        LAST_PROFILE = 4, PrevProfileAscOrder = 4,
        SwitchKeymap = 5, SwitchKeymapAssignment = 5, SWITCHKEYMAP = 5, CYCLE_KEYMAP_PROFILES = 5, SWITCH_KEYMAP_SELECT_PROFILE = 5,
        SWITCH_KEYMAP = 5, LoadKeymapandexecuteKeymap = 5,
        NextKeymap = 6, KeymapBrowseForward = 6, NEXTKEYMAP = 6, CYCLE_KEYMAP_FORWARD = 6, NEXT_KEYMAP = 6, KeymapUp = 6,
        PreviousKeymap = 7, KeymapBrowseBackward = 7, PREVIOUSKEYMAP = 7, CYCLE_KEYMAP_BACKWARD = 7, PREVIOUS_KEYMAP = 7,
        PREV_KEYMAP = 7, KeymapDown = 7,
        CycleKeymap = 8, SetToCurrentKeymap = 8, CYCLE_KEYMAP = 8, ENABLE_KEYMAP_CYCLING = 8, CYCLE_THROUGH_KEYMAPS = 8,
        FIRST_KEYMAP = 8, KeymapLeft = 8,
        ReverseCycle = 9, WrapBackward = 9, EXITKEYMAP = 9, DISABLE_KEYMAP_CYCLING = 9, CYCLE_UP_THROUGH_KEYMAPS = 9,
        LAST_KEYMAP = 9, KeymapRight = 9,
    }

    public static partial class UtilityFunctions
    {
        public static event Action LanguageChange;

        /// <summary>Raised when the macro editor's copy of a customize screen has loaded its data.</summary>
        public static event Action MacroDataLoaded;

        /// <summary>The host's modules: name → kind.</summary>
        public static Dictionary<string, int> pluginListDictionary = new Dictionary<string, int>();

        private static readonly Dictionary<CallBackType, Func<object, bool>> pluginCallBacks = new Dictionary<CallBackType, Func<object, bool>>();

        /// <summary>The member's string value (shared by its synonyms), else its name.</summary>
        public static string GetStringValue(this Enum value) =>
            value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Where(f => Equals(f.GetValue(null), value))
                .Select(f => ((StringValueAttribute)Attribute.GetCustomAttribute(f, typeof(StringValueAttribute)))?.Value)
                .FirstOrDefault(v => v != null) ?? value.ToString();

        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject => parent?.FindVisualChildren<T>().FirstOrDefault();

        /// <summary>Moves the product name under the open side panels of the customize screen.</summary>
        public static void UpdateProductNamePosition(bool isListVisible, bool isActionVisible)
        {
            var cover = FindElementByName<System.Windows.Controls.Grid>(System.Windows.Application.Current.MainWindow, "bottomProductCover");
            if (cover != null)
                cover.Margin = new Thickness(isListVisible ? 227 : 0, 0, isActionVisible ? 227 : 0, 0);
        }

        /// <summary>The current plug-in's answer to the host (e.g. whether leaving it must be cancelled).</summary>
        public static void SetCurrentPluginCallBack(CallBackType type, Func<object, bool> callBack) => pluginCallBacks[type] = callBack;

        public static void RemoveCurrentPluginCallBack() => pluginCallBacks.Clear();

        public static void RaiseMacroDataLoadedEvent() => MacroDataLoaded?.Invoke();

        /// <summary>A key release to record: any real key.</summary>
        public static bool ValidateKeyUp(KeyEventArgsExt e) => e != null && e.KeyCode != Keys.None;

        /// <summary>Keys the application must not act on while a key is recorded.</summary>
        public static bool IsHandleKeyDown(KeyEventArgsExt e) =>
            e.KeyCode == Keys.Tab || e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space || e.KeyCode == Keys.Escape || e.Alt;

        /// <summary>Keys that cannot be recorded.</summary>
        public static bool CheckSpecialKeyPress(Keys key) => key == Keys.LWin || key == Keys.RWin || key == Keys.Apps;

        /// <summary>Adds the page as the current entry, unless the move came from back/forward (isBackForward != -1).</summary>
        public static void TraceAndUpdateUserNavigationHistory(UserNavigationModel model, int isBackForward)
        {
            var history = UserNavigationHistory.GetInstance();
            if (isBackForward == -1)
            {
                history.UserNavigation.ForEach(m => m.IsCurrent = false);
                history.UserNavigation.Add(model);
            }
            history.IsHistoryUpdate = true;
        }
    }

    public class DeviceInstance
    {
        public Device Device { get; set; }
        /// <summary>Whether the device keeps profiles in on-board memory.</summary>
        public bool IsOBMSupported { get; set; }
    }

    public static class DeviceHelper
    {
        public static DeviceInstance GetDeviceInstance(Device device) => new DeviceInstance { Device = device };
    }

    public static class InterdeviceHelper
    {
        /// <summary>The plugged devices an assignment can act on, the current one included only when asked.</summary>
        public static List<ConnectedDevice> GetConnectedDevices(bool includeCurrent)
        {
            var setting = ApplicationSetting.GetApplicationSettingInstance();
            return setting.PlugedDevices.Where(d => includeCurrent || d.Handle != setting.CurrentDevice?.Handle)
                .Select(d => new ConnectedDevice { Device = UtilityFunctions.ConvertDevice(d), Enabled = true }).OrderBy(d => d).ToList();
        }
    }

    /// <summary>Text of a mapping as the button list shows it.</summary>
    public class KeyHelper : IDisposable
    {
        private readonly KeyboardKeysClient keys = new KeyboardKeysClient();

        public string GetAssignmentText(Mapping mapping)
        {
            if (mapping == null || mapping.MappingGroup == MappingGroup.None)
                return string.Empty;
            if (mapping.MappingGroup == MappingGroup.KeyboardFunction)
                return keys.GetKeyName(mapping.KeyGroup.KeyAssignment.Scancode, mapping.KeyGroup.KeyAssignment.Modifier.HasFlag(Modifier.NUMERICKEY), null);
            return mapping.MappingGroup.GetLocalizedValue();
        }

        public string GetAssignmentTextForCharlotte(Mapping mapping) => GetAssignmentText(mapping);

        public void Dispose() => keys.Dispose();
    }

    /// <summary>Key names by scan code (US layout whatever layout is passed).</summary>
    public class KeyboardKeysClient : IDisposable
    {
        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint code, uint mapType);

        public string GetKeyName(ushort scanCode, bool isNumericKey, string layout)
        {
            var key = (Keys)MapVirtualKey(scanCode, 1);
            return key == Keys.None ? string.Empty : (isNumericKey ? "Num " : string.Empty) + key;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Client of the host's macro module; this stand-in hosts no macro module, so it lists none.</summary>
    public class MacroClient : IDisposable
    {
        private static readonly List<Macro> macros = new List<Macro>();

        public Macro Get(Guid id) => macros.FirstOrDefault(m => m.Guid == id);

        public System.Collections.ObjectModel.ObservableCollection<Macro> GetAllNameAndIdOnly() =>
            new System.Collections.ObjectModel.ObservableCollection<Macro>(macros.Select(m => new Macro { Guid = m.Guid, Name = m.Name, Type = m.Type }));

        public void Dispose()
        {
        }
    }

    /// <summary>Client of the host's lighting module (lightpacs); this stand-in hosts no lighting module, so it lists none.</summary>
    public class LightingEffectsClient : IDisposable
    {
        private static readonly List<Contract.LightingEffectsLib.LightingEffects> lightpacs = new List<Contract.LightingEffectsLib.LightingEffects>();

        public List<Contract.LightingEffectsLib.LightingEffects> LoadLightPacsSync() => lightpacs.ToList();

        public Contract.LightingEffectsLib.LightingEffects GetActiveLightPacSync() => lightpacs.FirstOrDefault();

        public void Dispose()
        {
        }
    }

    /// <summary>Client that switches the device's mappings on or off (off while the UI records a key).</summary>
    public class MappingStateClient : IDisposable
    {
        public static uint CurrentState { get; private set; } = 1;

        public void Set(MappingState state) => CurrentState = state.State;

        public void Dispose()
        {
        }
    }

    // Used by the mouse-assignment panel (CustomizeScreen.MouseAssignmentPanel.cs).

    public enum BreadcrumbMsgType { Info }

    public static class ApplicationStrings
    {
        public const string HomePanelName = "HOME";
    }

    public class Log
    {
        public static Log Instance { get; } = new Log();

        public void logMsg(string category, string message, BreadcrumbMsgType type) => RzLogger.WriteLine(category + ": " + message);

        public void customError(Exception ex) => RzLogger.WriteLine(ex.ToString());
    }
}
