/*
 * Adapts a Nanoleaf Aurora device to two feature resolver interfaces, mode and LED brightness, by
 * handing work to device-specific resolvers chosen once in the constructor. For each feature it
 * prefers the resolver whose Id equals the device's Product_ID and falls back to the one with Id
 * 0. A missing resolver is logged but does not stop construction. Only Set does any work; Add,
 * Delete and Get return false for both features.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Internal;
using Contract.Feature.Mode;
using Contract.LedBrightnessLib;

namespace NanoleafLib.Configurator
{
    public class DeviceNanoleafAuroraFeatureImpl : IFeatureResolver<FeatureMode>,
        IFeatureResolver<Contract.LedBrightnessLib.LedBrightness>
    {
        private readonly ITextLogger _logger;
        private readonly IDeviceFeatureResolver<FeatureMode> _featureModeResolver;
        private readonly IDeviceFeatureResolver<Contract.LedBrightnessLib.LedBrightness> _ledBrightnessResolver;

        public DeviceNanoleafAuroraFeatureImpl(ITextLogger logger, NanoleafAuroraDeviceInstance device,
            IEnumerable<IDeviceFeatureResolver<FeatureMode>> featureModeResolvers,
            IEnumerable<IDeviceFeatureResolver<Contract.LedBrightnessLib.LedBrightness>> ledBrightnessResolvers)
        {
            _logger = logger;

            // An exact Product_ID match wins over the Id 0 default. For example, with this
            // device's Product_ID of 0x303, resolvers with Ids {0, 0x303} pick 0x303, while {0, 5}
            // pick 0. The field stays null if neither Id exists.
            _featureModeResolver =
                featureModeResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                featureModeResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledBrightnessResolver =
                ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // A null resolver is only logged here, so construction still succeeds; each later Set
            // call checks the field again and fails.
            if (_featureModeResolver == null)
            {
                logger.Error("Device feature mode resolver unavailable for device {0}.", device.Product_ID);
            }

            if (_ledBrightnessResolver == null)
            {
                logger.Error("Device led brightness resolver unavailable for device {0}.", device.Product_ID);
            }
        }

        #region IFeatureResolver<FeatureMode> Members

        /// <summary>
        /// Adding, deleting and reading modes are not supported: these always return false and
        /// leave the ref argument untouched.
        /// </summary>
        public bool Add(ref FeatureMode item)
        {
            return false;
        }

        public bool Delete(FeatureMode item)
        {
            return false;
        }

        public bool Get(ref FeatureMode item)
        {
            return false;
        }

        /// <summary>
        /// Returns false when no resolver was found or when the resolver's Set fails. A null item
        /// is not forwarded and still counts as success, so true does not prove anything was
        /// applied.
        /// </summary>
        public bool Set(FeatureMode item)
        {
            if (_featureModeResolver != null)
            {
                if (item != null && !_featureModeResolver.Set(item))
                {
                    _logger.Error($"Failed to set using device _featureModeResolver: {item}");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("device _featureModeResolver is null");
                return false;
            }
        }

        #endregion

        #region IFeatureResolver<LedBrightness> Members

        /// <summary>
        /// The brightness resolver supports Add, Delete and Get no more than the mode resolver
        /// does; all three return false.
        /// </summary>
        public bool Add(ref Contract.LedBrightnessLib.LedBrightness item)
        {
            return false;
        }

        public bool Delete(Contract.LedBrightnessLib.LedBrightness item)
        {
            return false;
        }

        public bool Get(ref Contract.LedBrightnessLib.LedBrightness item)
        {
            return false;
        }

        /// <summary>
        /// Follows the same rules as the mode Set: false if the resolver is missing or rejects the
        /// item, and true for a null item without calling the resolver.
        /// </summary>
        public bool Set(Contract.LedBrightnessLib.LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                if (item != null && !_ledBrightnessResolver.Set(item))
                {
                    _logger.Error($"Failed to set using device _ledBrightnessResolver: {item}");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("device _ledBrightnessResolver is null");
                return false;
            }
        }

        #endregion
    }
}
