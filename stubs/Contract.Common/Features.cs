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
    public class LightingEffects { public static Guid _id = new Guid("5b0f6a71-0c55-4c3c-9e39-3a0c1d1f0a05"); }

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

    public enum MappingGroup { None }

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
