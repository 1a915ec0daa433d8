/*
 * Describes the Aurora with fixed identity values and a list of basic effect names that is built
 * anew for each instance.
 */
using System.Collections.Generic;
using Common.Internal;

namespace NanoleafLib.Configurator
{
    public class NanoleafAuroraDeviceInstance : IDeviceInstance, ISupportedBasicEffectInstance
    {
        public NanoleafAuroraDeviceInstance()
        {
            // The property has no setter, but callers can still add or remove entries in this
            // list.
            SupportedBasicEffects = new List<string>
            {
                "static",
                "breathing",
                "spectrum",
                "wave",
                "ambient",
                "audiometer"
            };
        }

        public uint Edition_ID => 0;

        /// <summary>
        /// Feature resolvers are matched against this Product_ID first, falling back to resolver Id
        /// 0.
        /// </summary>
        public uint Product_ID => 0x303;

        public string SKU_ID { get { return string.Empty; } }

        public uint Vendor_ID => Constants.IXTELIN_VID;

        public uint Base_Product_ID => 0x000;

        public string Name => "Nanoleaf Aurora";

        public uint Type { get { return 7; } }

        public bool IsWireless => false;

        public List<string> SupportedBasicEffects { get; }
    }
}
