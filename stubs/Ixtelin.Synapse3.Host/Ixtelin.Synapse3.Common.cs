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

        /// <summary>The text of an enum value in the current language's string table, else its name.</summary>
        public static string GetLocalizedValue(this Enum value)
        {
            var setting = ApplicationSetting.GetApplicationSettingInstance();
            var table = setting.CurrentCulture == "en-US" ? setting.EnglishDictionary : setting.OthersDictionary;
            return table.Where(x => x.Key == value.ToString()).Select(x => x.Value).FirstOrDefault() ?? value.ToString();
        }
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
