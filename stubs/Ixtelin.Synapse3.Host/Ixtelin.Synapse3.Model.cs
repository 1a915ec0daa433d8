// Stand-in for the host app's UI models Ixtelin.Synapse3.Model: button groups and buttons of a customize view and the
// assignment, gaming-mode, brightness and lighting models the plug-in keeps per profile.
using System.Collections.Generic;
using Contract.Common;

namespace Ixtelin.Synapse3.Model
{
    /// <summary>What a button is assigned to (one model type per kind of function).</summary>
    public interface IBaseModel
    {
        /// <summary>Whether the other model holds the same assignment.</summary>
        bool Compare(IBaseModel other);
        IBaseModel Copy();
        T Copy<T>();
        /// <summary>Puts the texts of the model's choices into the current language.</summary>
        void UpdateTranslations();
    }

    public partial class ButtonGroup
    {
        public List<ButtonModel> ButtonList { get; set; } = new List<ButtonModel>();
    }

    public partial class ButtonModel
    {
        public string ButtonKey { get; set; }
        public string Assignment { get; set; }
        public string AssignmentValue { get; set; }
        public string DefaultValue { get; set; }
        public string MultimediaAssignmentValue { get; set; }
        public string ArrowKeyAssignmentValue { get; set; }
        public bool IsMapped { get; set; }
        public bool IsFocused { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsVisible { get; set; }
        public bool IsInterDeviceNotConnected { get; set; }
        public IBaseModel ButtonAssignmentModel { get; set; }
    }

    /// <summary>A device the inter-device assignment can target.</summary>
    public partial class ConnectedDevice
    {
        public Device Device { get; set; }
    }

    public partial class InterdeviceModel
    {
    }

    public class HypershiftModel : BaseModel
    {
    }

    public class DisableModel : BaseModel
    {
    }

    public partial class GamingModeModel
    {
    }

    public partial class BrightnessModel
    {
    }

    public class LightingModel
    {
    }
}

// The part of Ixtelin.Synapse3.Model that the customize screen edits: one assignment model per function (choice lists in
// the current language, copies and comparisons for the unsaved-changes check), the function list of a button, and the
// models of the mouse-assignment panel.
namespace Ixtelin.Synapse3.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using Contract.KeymappingsLib;
    using Contract.LightingEffectsLib;
    using Contract.MacroLib;
    using Ixtelin.Synapse3.Common;

    /// <summary>Base of the assignment models: a copy shares the choice lists, and models compare by their settable values.</summary>
    public abstract class BaseModel : ObservableObjectModel, IBaseModel
    {
        private static readonly FieldInfo listeners = typeof(ObservableObjectModel).GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic);

        private IEnumerable<PropertyInfo> Settings => GetType().GetProperties().Where(p => p.CanRead && p.CanWrite);

        public bool Compare(IBaseModel other) =>
            other != null && other.GetType() == GetType() && Settings.All(p => Equals(p.GetValue(this), p.GetValue(other))
                || (p.GetValue(this) is BaseModel nested && nested.Compare(p.GetValue(other) as IBaseModel)));

        public IBaseModel Copy() => Copy<IBaseModel>();

        /// <summary>A copy without the original's listeners; nested models are copied too.</summary>
        public T Copy<T>()
        {
            var copy = (BaseModel)MemberwiseClone();
            listeners.SetValue(copy, null);
            foreach (var property in Settings)
                if (property.GetValue(this) is BaseModel nested)
                    property.SetValue(copy, nested.Copy());
            return (T)(object)copy;
        }

        public void UpdateTranslations()
        {
            foreach (var value in Settings.Select(p => p.GetValue(this)))
            {
                if (value is IEnumerable<ChoiceItem> items)
                    foreach (var item in items)
                        item.Translate();
                else if (value is BaseModel nested)
                    nested.UpdateTranslations();
            }
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            OnPropertyChanged(name);
        }

        /// <summary>One choice per value of the enum (synonyms once), in the current language.</summary>
        protected static List<TItem> Choices<TEnum, TItem>() where TItem : ChoiceItem, new() =>
            Enum.GetValues(typeof(TEnum)).Cast<Enum>().Distinct().Select(v => ChoiceItem.Of<TItem>(v)).ToList();
    }

    /// <summary>An entry of a model's choice list: an enum value and its text in the current language.</summary>
    public abstract class ChoiceItem
    {
        public Enum Value { get; set; }

        internal static TItem Of<TItem>(Enum value) where TItem : ChoiceItem, new()
        {
            var item = new TItem { Value = value };
            item.Translate();
            return item;
        }

        internal void Translate()
        {
            if (Value != null)
                SetText(Value.GetLocalizedValue());
        }

        protected abstract void SetText(string text);
    }

    public class FunctionItem : ChoiceItem
    {
        public string Function { get; set; }
        protected override void SetText(string text) => Function = text;
    }

    public class CharmItem : ChoiceItem
    {
        public string Name { get; set; }
        protected override void SetText(string text) => Name = text;
    }

    public class ShortcutItem : ChoiceItem
    {
        public string Shourtcut { get; set; }
        protected override void SetText(string text) => Shourtcut = text;
    }

    public class SensitivityType : ChoiceItem
    {
        public string Type { get; set; }
        protected override void SetText(string text) => Type = text;
    }

    /// <summary>A macro playback choice; Id is its MacroPlaybackOption value.</summary>
    public class PlaybackOption : ChoiceItem
    {
        public string Option { get; set; }
        public int Id { get; set; }
        protected override void SetText(string text) => Option = text;
    }

    /// <summary>A function a button can be given, as listed in ButtonAssignmentList_NanoLeaf.txt.</summary>
    public class AssignmentFunctions
    {
        public string FunctionName { get; set; }
        public string FunctionKey { get; set; }
        public bool IsSelected { get; set; }
        public bool IsDisabled { get; set; }
        public ButtonModel SelectedButtonSetting { get; set; }
        public bool IsHyperShift { get; set; }
        public int Mode { get; set; }
        public string ItemName { get; set; }
    }

    public class TurboModeModel
    {
        public bool IsEnabled { get; set; }
        public int TurboSpeed { get; set; }
    }

    public partial class ButtonModel
    {
        public string HID { get; set; }
        public string PageID { get; set; }
        public bool IsMacro { get; set; }
        public List<AssignmentFunctions> FunctionList { get; set; } = new List<AssignmentFunctions>();
        public TurboModeModel TurboModeKeyboard { get; set; } = new TurboModeModel();
        public TurboModeModel TurboModeMouse { get; set; } = new TurboModeModel();
        public InterDeviceMapping InterDeviceMapping { get; set; }
        public InterDeviceMapping InterDeviceHyperShift { get; set; }
    }

    public partial class ButtonGroup : ObservableObjectModel
    {
        private bool isGroupVisible = true;

        public string GroupImage { get; set; }

        public bool IsGroupVisible
        {
            get => isGroupVisible;
            set
            {
                isGroupVisible = value;
                OnPropertyChanged(nameof(IsGroupVisible));
            }
        }
    }

    public partial class ConnectedDevice : IComparable<ConnectedDevice>
    {
        public bool Enabled { get; set; }

        public int CompareTo(ConnectedDevice other) => string.Compare(Device?.Name, other?.Device?.Name, StringComparison.CurrentCulture);
    }

    public partial class GamingModeModel
    {
        public int GamingModeState { get; set; }
        public bool IsDisableWindowsKey { get; set; }
        public bool IsDisableAltTab { get; set; }
        public bool IsDisableAltF4 { get; set; }
    }

    public partial class BrightnessModel
    {
        public bool IsAnimation { get; set; }
    }

    public class DefaultModel : BaseModel
    {
        private string defaultKey;

        public string DefaultKey { get => defaultKey; set => Set(ref defaultKey, value); }

        /// <summary>When the default key shows the text of the given string-table key, shows it in the current language.</summary>
        public void UpdateTranslations(string key)
        {
            var setting = ApplicationSetting.GetApplicationSettingInstance();
            string Text(IEnumerable<KeyValuePair<string, string>> table) => table.Where(t => t.Key == key).Select(t => t.Value).FirstOrDefault() ?? key;
            if (DefaultKey == Text(setting.EnglishDictionary) || DefaultKey == Text(setting.OthersDictionary))
                DefaultKey = Text(setting.CurrentCulture == "en-US" ? setting.EnglishDictionary : setting.OthersDictionary);
        }
    }

    public class KeyboardFunctionModel : BaseModel
    {
        private string rebindKeyTo;

        public string RebindKeyTo { get => rebindKeyTo; set => Set(ref rebindKeyTo, value); }
    }

    public class TextFunctionModel : BaseModel
    {
        private string textValue;

        public string TextValue { get => textValue; set => Set(ref textValue, value); }
    }

    public class MouseFunctionModel : BaseModel
    {
        private List<FunctionItem> functions = Choices<MouseAssignmentType, FunctionItem>();
        private FunctionItem selectedFunction;

        public List<FunctionItem> Functions { get => functions; set => Set(ref functions, value); }
        public FunctionItem SelectedFunction { get => selectedFunction; set => Set(ref selectedFunction, value); }
    }

    public class MultimediaModel : BaseModel
    {
        private List<FunctionItem> multimediaFunctions = Choices<MultimediaAssignmentType, FunctionItem>();
        private FunctionItem selectedFunction;

        public List<FunctionItem> MultimediaFunctions { get => multimediaFunctions; set => Set(ref multimediaFunctions, value); }
        public FunctionItem SelectedFunction { get => selectedFunction; set => Set(ref selectedFunction, value); }
    }

    public class Windows8CharmsModel : BaseModel
    {
        private List<CharmItem> charmsList = Choices<Windows8CharmsAssignmentType, CharmItem>();
        private CharmItem selectedCharm;

        public List<CharmItem> CharmsList { get => charmsList; set => Set(ref charmsList, value); }
        public CharmItem SelectedCharm { get => selectedCharm; set => Set(ref selectedCharm, value); }
    }

    public class WindowsShortcutsModel : BaseModel
    {
        private List<ShortcutItem> shortcutsList = Choices<WindowsShortcutAssignmentType, ShortcutItem>();
        private ShortcutItem selectedShortcut;

        public List<ShortcutItem> ShortcutsList { get => shortcutsList; set => Set(ref shortcutsList, value); }
        public ShortcutItem SelectedShortcut { get => selectedShortcut; set => Set(ref selectedShortcut, value); }
    }

    /// <summary>A sensitivity stage (X and Y resolution).</summary>
    public class Stage : BaseModel
    {
        private bool isXYSensitivityEnabled;
        private int xValue;
        private int yValue;

        public bool IsXYSensitivityEnabled { get => isXYSensitivityEnabled; set => Set(ref isXYSensitivityEnabled, value); }
        public int XValue { get => xValue; set => Set(ref xValue, value); }
        public int YValue { get => yValue; set => Set(ref yValue, value); }
    }

    public class SensitivityModel : BaseModel
    {
        private List<SensitivityType> sensitivityTypes;
        private SensitivityType selectedType;
        private Stage stage = new Stage();
        private int sensitivityStages;

        /// <summary>For another device, the on-the-fly and clutch types are left out.</summary>
        public SensitivityModel(bool isForOtherDevice)
        {
            sensitivityTypes = Choices<SensitivityAssignmentType, SensitivityType>().Where(t => !isForOtherDevice
                || !(Equals(t.Value, SensitivityAssignmentType.OnTheFly) || Equals(t.Value, SensitivityAssignmentType.Clutch))).ToList();
        }

        public List<SensitivityType> SensitivityTypes { get => sensitivityTypes; set => Set(ref sensitivityTypes, value); }
        public SensitivityType SelectedType { get => selectedType; set => Set(ref selectedType, value); }
        public Stage Stage { get => stage; set => Set(ref stage, value); }
        public int SensitivityStages { get => sensitivityStages; set => Set(ref sensitivityStages, value); }
    }

    /// <summary>An inter-device option (its text is the host's INTERDEVICE_OPTION_* resource).</summary>
    public class InterdeviceOptions
    {
        public string Option { get; set; }
    }

    public partial class InterdeviceModel : BaseModel
    {
        private List<ConnectedDevice> connectedDevices = new List<ConnectedDevice>();
        private ConnectedDevice selectedDevice = new ConnectedDevice { Device = new Device() };
        private bool isSelectedDeviceMapped;
        private Profile selectedProfile;
        private List<Profile> deviceProfiles = new List<Profile>();
        private List<Keymapping> keyMappingProfiles = new List<Keymapping>();
        private Keymapping selectedKeyMappingProfile;
        private SensitivityModel objSensitivityModel;
        private InterdeviceOptions selectedOption;
        private List<InterdeviceOptions> options;
        private bool valuesToBeLoaded;
        private InterDevice_ProfileNavigationAssignment selectedProfileAction = InterDevice_ProfileNavigationAssignment.NotMapped;
        private LightingEffects selectedLightPac;
        private bool showKeymaps;
        private bool switchLightpacsProfile;
        private bool switchLightpacsKeymap;
        private bool isCallBackFromEdit;

        public InterdeviceModel(bool isDualMode)
        {
            IsDualMode = isDualMode;
            ObjSensitivityModel = new SensitivityModel(true);
            options = new[] { "INTERDEVICE_OPTION_SENSITIVITY", "INTERDEVICE_OPTION_SWITCHKEYMAP", "INTERDEVICE_OPTION_SWITCHPROFILE" }
                .Select(key => new InterdeviceOptions { Option = Convert.ToString(Application.Current?.TryFindResource(key)) }).ToList();
        }

        /// <summary>Whether the assignment is made on the HyperShift layer's profile.</summary>
        public bool IsDualMode { get; }

        public IEnumerable<InterDevice_ProfileNavigationAssignment> ProfileActions =>
            Enum.GetValues(typeof(InterDevice_ProfileNavigationAssignment)).Cast<InterDevice_ProfileNavigationAssignment>().Distinct();

        public List<ConnectedDevice> ConnectedDevices { get => connectedDevices; set => Set(ref connectedDevices, value); }

        /// <summary>Choosing a device lists its profiles.</summary>
        public ConnectedDevice SelectedDevice
        {
            get => selectedDevice;
            set
            {
                Set(ref selectedDevice, value);
                if (value?.Device != null)
                    DeviceProfiles = new ProfileControllerClient().GetProfilesByDeviceHandle(value.Device.Handle);
            }
        }

        public bool IsSelectedDeviceMapped { get => isSelectedDeviceMapped; set => Set(ref isSelectedDeviceMapped, value); }
        public Profile SelectedProfile { get => selectedProfile; set => Set(ref selectedProfile, value); }
        public List<Profile> DeviceProfiles { get => deviceProfiles; set => Set(ref deviceProfiles, value); }
        public List<Keymapping> KeyMappingProfiles { get => keyMappingProfiles; set => Set(ref keyMappingProfiles, value); }
        public Keymapping SelectedKeyMappingProfile { get => selectedKeyMappingProfile; set => Set(ref selectedKeyMappingProfile, value); }

        /// <summary>A change of the sensitivity choice is raised as IsSensitivityChanged.</summary>
        public SensitivityModel ObjSensitivityModel
        {
            get => objSensitivityModel;
            set
            {
                Set(ref objSensitivityModel, value);
                if (value != null)
                    value.PropertyChanged += (s, e) => OnPropertyChanged("IsSensitivityChanged");
            }
        }

        public InterdeviceOptions SelectedOption { get => selectedOption; set => Set(ref selectedOption, value); }
        public List<InterdeviceOptions> Options { get => options; set => Set(ref options, value); }
        public bool ValuesToBeLoaded { get => valuesToBeLoaded; set => Set(ref valuesToBeLoaded, value); }
        public InterDevice_ProfileNavigationAssignment SelectedProfileAction { get => selectedProfileAction; set => Set(ref selectedProfileAction, value); }
        public LightingEffects SelectedLightPac { get => selectedLightPac; set => Set(ref selectedLightPac, value); }
        public bool ShowKeymaps { get => showKeymaps; set => Set(ref showKeymaps, value); }
        public bool SwitchLightpacsProfile { get => switchLightpacsProfile; set => Set(ref switchLightpacsProfile, value); }
        public bool SwitchLightpacsKeymap { get => switchLightpacsKeymap; set => Set(ref switchLightpacsKeymap, value); }
        public bool IsCallBackFromEdit { get => isCallBackFromEdit; set => Set(ref isCallBackFromEdit, value); }
    }

    public class SwitchProfileModel : BaseModel
    {
        private List<Profile> allProfiles = new List<Profile>();
        private Profile selectedProfile;
        private InterDevice_ProfileNavigationAssignment selectedProfileAction = InterDevice_ProfileNavigationAssignment.NotMapped;
        private LightingEffects selectedLightPac;
        private bool switchLightpacsProfile;
        private bool isCallBackFromEdit;

        public List<Profile> AllProfiles { get => allProfiles; set => Set(ref allProfiles, value); }
        public Profile SelectedProfile { get => selectedProfile; set => Set(ref selectedProfile, value); }
        public InterDevice_ProfileNavigationAssignment SelectedProfileAction { get => selectedProfileAction; set => Set(ref selectedProfileAction, value); }
        public LightingEffects SelectedLightPac { get => selectedLightPac; set => Set(ref selectedLightPac, value); }
        public bool SwitchLightpacsProfile { get => switchLightpacsProfile; set => Set(ref switchLightpacsProfile, value); }
        public bool IsCallBackFromEdit { get => isCallBackFromEdit; set => Set(ref isCallBackFromEdit, value); }

        /// <summary>The profile actions: switch to the chosen profile, next, previous, cycle, exit.</summary>
        public IEnumerable<InterDevice_ProfileNavigationAssignment> ProfileActions =>
            Enum.GetValues(typeof(InterDevice_ProfileNavigationAssignment)).Cast<InterDevice_ProfileNavigationAssignment>()
                .Where(a => a >= InterDevice_ProfileNavigationAssignment.SwitchProfileandLightbar && a <= InterDevice_ProfileNavigationAssignment.ToggleProfie).Distinct();

        public IEnumerable<LightingEffects> LightPacs => new LightingEffectsClient().LoadLightPacsSync();
    }

    public class SwitchLightingModel : BaseModel
    {
        private List<LightingEffects> allLightpacs = new List<LightingEffects>();
        private LightingEffects selectedLightpac;

        public List<LightingEffects> AllLightpacs { get => allLightpacs; set => Set(ref allLightpacs, value); }
        public LightingEffects SelectedLightpac { get => selectedLightpac; set => Set(ref selectedLightpac, value); }
    }

    public class LaunchProgramsModel : BaseModel
    {
        private string programPath;
        private string siteAddress;
        private string fileName;
        private bool selectedProgram;
        private bool selectedWebsite;

        /// <summary>The program's file name as shown.</summary>
        public string ProgramPath { get => programPath; set => Set(ref programPath, value); }
        public string SiteAddress { get => siteAddress; set => Set(ref siteAddress, value); }

        /// <summary>The program's full path; choosing it shows its file name.</summary>
        public string FileName
        {
            get => fileName;
            set
            {
                Set(ref fileName, value);
                ProgramPath = System.IO.Path.GetFileName(value ?? string.Empty);
            }
        }

        public bool SelectedProgram { get => selectedProgram; set => Set(ref selectedProgram, value); }
        public bool SelectedWebsite { get => selectedWebsite; set => Set(ref selectedWebsite, value); }
    }

    public class MacrosConfigrationModel : BaseModel
    {
        private ObservableCollection<Macro> availableMacros = new ObservableCollection<Macro>();
        private Macro selectedMacro;
        private Macro newMacro;
        private ObservableCollection<PlaybackOption> playbackOptions;
        private PlaybackOption selectedPlybackOption = new PlaybackOption();
        private int repeatCount;

        public MacrosConfigrationModel()
        {
            playbackOptions = new ObservableCollection<PlaybackOption>(Choices<PlayBackOptionsEnum, PlaybackOption>());
            foreach (var option in playbackOptions)
                option.Id = Convert.ToInt32(option.Value);
        }

        public ObservableCollection<Macro> AvailableMacros { get => availableMacros; set => Set(ref availableMacros, value); }
        public Macro SelectedMacro { get => selectedMacro; set => Set(ref selectedMacro, value); }

        /// <summary>A macro the macro editor has just recorded for the focused button.</summary>
        public Macro NewMacro { get => newMacro; set => Set(ref newMacro, value); }
        public ObservableCollection<PlaybackOption> PlaybackOptions { get => playbackOptions; set => Set(ref playbackOptions, value); }
        public PlaybackOption SelectedPlybackOption { get => selectedPlybackOption; set => Set(ref selectedPlybackOption, value); }
        public int RepeatCount { get => repeatCount; set => Set(ref repeatCount, value); }
    }

    // The mouse-assignment panel's models.

    /// <summary>A lighting function of a key-mapping group.</summary>
    public class FunctionList
    {
        public string GUID { get; set; }
    }

    public class KeyMappingGroup
    {
        public List<FunctionList> ColorMap { get; set; } = new List<FunctionList>();
    }

    /// <summary>A button's mappings on one layer, with its backlight and logo lighting.</summary>
    public class InterDeviceMapping
    {
        public KeyMappingGroup Owner { get; set; }
        public List<Contract.Mappings.Mapping> BackLightLogo { get; set; } = new List<Contract.Mappings.Mapping>();

        public List<Contract.Mappings.Mapping> GetBackLightLogo() => BackLightLogo;
    }
}
