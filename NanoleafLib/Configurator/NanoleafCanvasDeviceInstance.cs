/*
 * Fixed identity of the Canvas device: constant ids, name and type, plus a list of the basic
 * effect names it supports, built anew for each instance.
 */
namespace NanoleafLib.Configurator
{
    using System.Collections.Generic;
    using global::Common.Internal;

    public class NanoleafCanvasDeviceInstance : IDeviceInstance, ISupportedBasicEffectInstance
    {
        public NanoleafCanvasDeviceInstance()
        {
            SupportedBasicEffects = new List<string>
            {
                "static",
                "breathing",
                "spectrum",
                "reactive",
                "ripple",
                "wave",
                "ambient",
                "audiometer"
            };
        }

        public uint Edition_ID => 0;

        /// <summary>
        /// Resolver selection and the mappings-changed fallback both match on this value.
        /// </summary>
        public uint Product_ID => 774;

        public string SKU_ID => string.Empty;

        public uint Vendor_ID => Constants.IXTELIN_VID;

        public uint Base_Product_ID => 0;

        public string Name => "Nanoleaf Canvas";

        public uint Type => 7;

        public bool IsWireless => false;

        public List<string> SupportedBasicEffects { get; }
    }
}
