// Stand-in for the host app's feature contracts (Contract.Feature.Mode, UISettingsLib, ChromaSDKLib, LightingEffectsLib,
// MappingStateLib, LedBrightnessLib, DefaultMappingsLib, MappingsLib).
using System;
using System.Collections.Generic;
using Contract.Common;

namespace Contract.Feature.Mode
{
    public enum FeatureModeModes : uint { NotSupported = 0, HardwareMode = 1, SoftwareMode = 2, FirmwareMode = 3 }

    /// <summary>Device modes, numbered like FeatureModeModes (OFF/NotSupported, FIRMWARE/HardwareMode, ...).</summary>
    public static class DeviceMode
    {
        public const uint OFF = 0;
        public const uint FIRMWARE = 1;
        public const uint DRIVER = 2;
        public const uint SOFTWARE = 3;
    }

    public class FeatureMode
    {
        public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a02");
        public uint Mode { get; set; }
        public Device Device { get; set; }
        public override string ToString() => $"FeatureMode {Mode} for {Device}";
    }
}

namespace Contract.UISettingsLib
{
    public class UISettings
    {
        public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a03");
        public Device Device { get; set; }
        public string Settings { get; set; }
    }
}

namespace Contract.ChromaSDKLib
{
    public class ChromaSDK { public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a04"); }
}

namespace Contract.LightingEffectsLib
{
    public class LightingEffects
    {
        public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a05");
        public Guid Guid { get; set; }
        public string Name { get; set; }
    }

    public enum EffectType { ObjBlock, RandomBlock, CannedAnimation }

    public class EffectColor
    {
        public byte Alpha { get; set; } = 255;
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsBlank { get; set; }
    }

    public class EffectRegion
    {
        public List<EffectColor> Colors { get; set; } = new List<EffectColor>();
        public bool RandomColor { get; set; }
    }

    public class DeviceCell
    {
        public int Row { get; set; }
        public int Col { get; set; }
    }
}

namespace Contract.MappingStateLib
{
    public class MappingState
    {
        public Device Device { get; set; }
        public bool Enabled { get; set; }
        /// <summary>1: the device's mappings apply; 0: they are off (while the UI records a key).</summary>
        public uint State { get; set; }
    }
}

namespace Contract.LedBrightnessLib
{
    public class LedBrightness
    {
        public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a06");
        public Device Device { get; set; }
        public Profile Profile { get; set; }
        public int Brightness { get; set; }
        public override string ToString() => $"LedBrightness {Brightness} for {Device}";
    }
}

namespace Contract.DefaultMappingsLib
{
    public class DefaultMappings
    {
        public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a07");
        public Device Device { get; set; }
        public List<Contract.MappingsLib.Mapping> MappingList { get; set; } = new List<Contract.MappingsLib.Mapping>();
    }
}

namespace Contract.MappingsLib
{
    public enum InputType { None, Keyboard, Mouse, Custom }

    /// <summary>What a mapping does. The UI pieces write the same group under several names (the save path in
    /// PascalCase, the load path in UPPER_CASE); such synonyms share a value.</summary>
    public enum MappingGroup
    {
        None = 0, NONE = 0, Disable = 0,
        KeyboardFunction = 1, KEY = 1,
        MouseFunction = 2, MOUSE = 2,
        Sensitivity = 3, SENSITIVITY = 3,
        Interdevice = 4, INTERDEVICE = 4,
        Macro = 5, MACRO = 5,
        SwitchProfile = 6, SWITCH_PROFILE = 6,
        SwitchProfileAndLightpac = 7, COMMON_PROFILE = 7,
        IndependentLighting = 8, DUAL_PROFILE = 8,
        SwitchLightpac = 9, LIGHTING = 9,
        LaunchProgram = 10, LAUNCH_PROGRAM = 10,
        TextBlock = 11, TEXT = 11,
        MultimediaFunction = 12, MULTIMEDIA = 12,
        Windows8Charm = 13,
        WindowsShortcutFunction = 14, WINDOWS_SHORTCUT = 14,
        HyperShift = 15, HYPER_SHIFT = 15,
        DPI = 16,
    }

    [Flags]
    public enum Modifier { None = 0, Extended = 1, NUMERICKEY = 2 }

    public enum ExtendedKey { None = 0, Not4Ext = 1, KeyPadDivide = 2 }

    public enum MouseAssignment
    {
        LeftClick = 0, LEFTCLICK = 0, RightClick = 1, RIGHTCLICK = 1, MIDDLECLICK = 2, BackClick = 3, BACK = 3,
        ForwardClick = 4, FORWARD = 4, ScrollUp = 5, SCROLLUP = 5, ScrollDown = 6, SCROLLDOWN = 6,
        HorizontalScrollLeft = 7, HorizontalScrollRight = 8, SCROLLRIGHT = 8, ScrollTiltLeft = 9, ScrollTiltRight = 10,
        DPIUP = 11, DPIDOWN = 12,
    }

    /// <summary>The service swaps the increment and decrement values, so the load path's INCREASE is the stored
    /// Decrement and DECREASE the stored Increment.</summary>
    public enum SensitivityAssignment
    {
        ResetToDefault = 0, DEFAULT = 0, Increment = 1, DECREASE = 1, Decrement = 2, INCREASE = 2,
        Clutch = 3, SETTO = 3, CycleUp = 4, CYCLE = 4, CycleDown = 5, TOGGLE = 5,
    }

    public enum MultimediaAssignment
    {
        MediaPlayPause = 0, PLAYPAUSE = 0, MediaStop = 1, STOP = 1, MediaPrevious = 2, PREVIOUSTRACK = 2,
        MediaNext = 3, NEXTTRACK = 3, VolumeUp = 4, VolumeDown = 5, Mute = 6, VolumeUp_Alt = 7, VolumeDown_Alt = 8,
        LaunchMediaCenter = 9, IllegalUSB = 10, MAIL = 11, MEDIA_PLAYER = 12, BROWSER = 13, CALCULATOR = 14,
        CALCULATOR_1 = 15, MY_COMPUTER = 16, PEDOMETER = 17,
    }

    public enum WindowsShortcutAssignment
    {
        Copy = 0, Paste = 1, Save = 2, Cut = 3, Undo = 4, Cancel = 5, ForwardKeyCycle = 6, CROSS_APPLICATION_DOWN = 6,
        BackwardKeyCycle = 7, CROSS_APPLICATION_UP = 7, CloseWindow = 8, CLOSE_APPLICATION = 8,
        RetainMinimzeButton = 9, MINIMIZE = 9, RetainMaximizeButton = 10, MAXIMIZE = 10,
        RetainRestoreButton = 11, RESTORE = 11, RetainCloseButton = 12, RetainHelpButton = 13, MINIMIZE_ALL = 14,
        SHOWDESKTOP = 15, RESTOREALL = 16, PAN_THREE_FINGER_LEFT = 17, PAN_THREE_FINGER_RIGHT = 18, TASK_VIEW = 19,
        CORTANA = 20, ACTION_CENTER = 21,
    }

    public enum Windows8CharmsAssignment
    {
        LaunchMetroSearch, LaunchMetroShare, LaunchMetroSettings, LaunchMetroStart, LaunchMetroDevices,
        SwipeLeftSwipeRight, SwipeRightSwipeLeft, SwipeDownSwipeUp, SwipeUpSwipeDown, SwipeUpSwipeRightSwipeDownSwipeLeft,
        SwipeLeftSwipeDownSwipeRightSwipeUp, SwipeLeftSwipeUpSwipeRightSwipeDown, SwipeRightSwipeUpSwipeLeftSwipeDown,
    }

    public enum InterDeviceType
    {
        Sensitivity = 0, SENSITIVITY = 0, Keymap = 1, KEYMAPPING = 1, Profile = 2, SWITCHPROFILE = 2,
        ProfileWithLightpack = 3, COMMONPROFILE = 3, ProfileNavigation = 4, PROFILENAVIGATION = 4,
    }

    public enum KeymapAssignmentType
    {
        SwitchProfile = 0, SWITCHKEYMAP = 0, SwitchLightAndProfile = 1, COMMONKEYMAP = 1, Next = 2, NEXTKEYMAP = 2,
        Previous = 3, PREVIOUSKEYMAP = 3, Cycle = 4, CYCLE = 4, ReverseCycle = 5, EXITKEYMAP = 5,
    }

    public enum ProfileNavigationAssignment
    {
        Next = 0, NEXTPROFILE = 0, Previous = 1, PREVIOUSPROFILE = 1, Cycle = 2, CYCLE = 2, ToggleProfie = 3, EXIT = 3,
    }

    /// <summary>Value 4 is left free: the UI uses option id 4 for playing an advanced macro's sequence.</summary>
    public enum MacroPlaybackOption
    {
        Once = 0, ONCE = 0, RoundRobbin = 1, MULTIPLE_TIME = 1, Toggle = 2, CONTINUOUS = 2,
        HoldToRepeat = 3, HOLD_UNTIL_RELEASED = 3, ToogleHold = 5, HOLD_UNTIL_NEXT_KEYPRESS = 5, ToogleRepeat = 6,
    }

    public class IDInput
    {
        public int ID { get; set; }
    }

    public class Mapping
    {
        public bool IsHyperShift { get; set; }
        public InputType InputType { get; set; }
        public IDInput IDInput { get; set; } = new IDInput();
        public MappingGroup MappingGroup { get; set; }
        public Ixtelin.Synapse3.Common.HardwareKeyType DKMInput { get; set; }
        public bool IsDefault { get; set; }
        public KeyGroup KeyGroup { get; set; } = new KeyGroup();
        public MouseGroup MouseGroup { get; set; } = new MouseGroup();
        public SensitivityGroup SensitivityGroup { get; set; } = new SensitivityGroup();
        public InterDeviceGroup InterDeviceGroup { get; set; } = new InterDeviceGroup();
        public ProfileNavigationGroup ProfileNavigationGroup { get; set; } = new ProfileNavigationGroup();
        public Profile ProfileGroup { get; set; } = new Profile();
        public LightingEffectsLib.LightingEffects LightpacGroup { get; set; } = new LightingEffectsLib.LightingEffects();
        public TextBlockGroup TextBlockGroup { get; set; } = new TextBlockGroup();
        public LaunchGroup LaunchGroup { get; set; } = new LaunchGroup();
        public MacroGroup MacroGroup { get; set; } = new MacroGroup();
        public MultimediaGroup MultimediaGroup { get; set; } = new MultimediaGroup();
        public Windows8CharmsGroup Windows8CharmsGroup { get; set; } = new Windows8CharmsGroup();
        public WindowsShortcutGroup WindowsShortcutGroup { get; set; } = new WindowsShortcutGroup();

        public Mapping()
        {
        }

        /// <summary>A deep copy of the given mapping.</summary>
        public Mapping(Mapping mapping)
        {
            var copy = mapping.Copy<Mapping>();
            foreach (var property in typeof(Mapping).GetProperties())
                property.SetValue(this, property.GetValue(copy));
        }

        /// <summary>Whether both mappings are for the same input (of either layer).</summary>
        public bool IsSameKey(Mapping other) => other != null && other.IDInput.ID == IDInput.ID && other.DKMInput == DKMInput;
    }

    public class TurboMode
    {
        public bool IsTurbo { get; set; }
        public int KeysPerSecond { get; set; }
    }

    public class KeyAssignment
    {
        public ushort Scancode { get; set; }
        public ushort VirtualKey { get; set; }
        public ExtendedKey ExtendedKey { get; set; }
        public Modifier Modifier { get; set; }
    }

    public class KeyGroup
    {
        public KeyAssignment KeyAssignment { get; set; } = new KeyAssignment();
        public TurboMode TurboMode { get; set; } = new TurboMode();
    }

    public class MouseGroup
    {
        public MouseAssignment MouseAssignment { get; set; }
        public TurboMode TurboMode { get; set; } = new TurboMode();
    }

    public class SensitivityGroup
    {
        public SensitivityAssignment SensitivityAssignment { get; set; }
        public bool Independent { get; set; }
        public uint X { get; set; }
        public uint Y { get; set; }
    }

    public class KeymapGroup
    {
        public KeymapAssignmentType KeymapAssignmentType { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid LightpackGuid { get; set; }
    }

    public class ProfileNavigationGroup
    {
        public ProfileNavigationAssignment ProfileNavigationAssignment { get; set; }
    }

    /// <summary>An assignment that acts on another device (PID/EID) of the user.</summary>
    public class InterDeviceGroup
    {
        public uint PID { get; set; }
        public uint EID { get; set; }
        public InterDeviceType InterDeviceType { get; set; }
        public Guid Guid { get; set; }
        public SensitivityGroup SensitivityGroup { get; set; } = new SensitivityGroup();
        public KeymapGroup KeymapGroup { get; set; } = new KeymapGroup();
        public Profile ProfileGroup { get; set; } = new Profile();
        public ProfileNavigationGroup ProfileNavigationGroup { get; set; } = new ProfileNavigationGroup();
        public Guid LightpackGuid { get; set; }
    }

    public class TextBlockGroup
    {
        public string Text { get; set; }
        public Guid Id { get; set; }
    }

    public class LaunchGroup
    {
        public Guid Id { get; set; }
        public string Path { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
    }

    public class MacroGroup
    {
        public Guid Id { get; set; }
        public int RepeatCount { get; set; }
        public MacroPlaybackOption MacroPlaybackOption { get; set; }
    }

    public class MultimediaGroup
    {
        public MultimediaAssignment MultimediaAssignment { get; set; }
    }

    public class Windows8CharmsGroup
    {
        public Windows8CharmsAssignment Windows8CharmsAssignment { get; set; }
    }

    public class WindowsShortcutGroup
    {
        public WindowsShortcutAssignment WindowsShortcutAssignment { get; set; }
    }

    public class Mappings
    {
        public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a08");
        public Device Device { get; set; }
        public Profile Profile { get; set; }
        public List<Mapping> MappingList { get; set; } = new List<Mapping>();
        public Common.Feature Feature => new Common.Feature(_id, "Mappings");
    }
}
