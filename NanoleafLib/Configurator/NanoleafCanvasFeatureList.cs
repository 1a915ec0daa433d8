/*
 * Lists the feature ids the Canvas configurator offers, eight in all, and carries the device
 * instance they belong to.
 */
namespace NanoleafLib.Configurator
{
    using System.Collections.Generic;
    using global::Common.Configurator;
    using global::Common.Internal;
    using Contract.ChromaSDKLib;
    using Contract.Common;
    using Contract.DefaultMappingsLib;
    using Contract.Feature.Mode;
    using Contract.LedBrightnessLib;
    using Contract.LightingEffectsLib;
    using Contract.MappingsLib;
    using Contract.UISettingsLib;

    public class NanoleafCanvasFeatureList : List<System.Guid>, IConfiguratorFeatures
    {
        public NanoleafCanvasFeatureList(NanoleafCanvasDeviceInstance instance)
        {
            Add(FeatureMode._id);
            Add(UISettings._id);
            Add(ChromaSDK._id);
            Add(LightingEffects._id);
            Add(DefaultMappings._id);
            Add(Profile._id);
            Add(LedBrightness._id);
            Add(Mappings._id);
            DeviceInstance = instance;
            // Features points back at this same list, so ids added later through the list also
            // appear there.
            Features = this;
        }

        public IDeviceInstance DeviceInstance { get; set; }

        public System.Collections.Generic.IEnumerable<System.Guid> Features { get; set; }
    }
}
