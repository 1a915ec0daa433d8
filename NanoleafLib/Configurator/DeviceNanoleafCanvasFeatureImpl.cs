/*
 * Wraps the per-product device resolvers for feature mode, LED brightness and mappings, so the
 * rest of the configurator talks to one object. The constructor picks each resolver once from the
 * injected lists. It tries the device's product id first and falls back to a resolver with id 0.
 * Each setter then forwards to its chosen resolver, and mappings are also passed to the callback
 * manager first. Resolvers are fixed after construction, so one that was missing at start makes
 * its setter fail on every call.
 */
namespace NanoleafLib.Configurator
{
    using System.Linq;
    using global::Common.DeviceCallbacks;
    using global::Common.Internal;
    using global::Common.MappingsLib;
    using Contract.Feature.Mode;
    using Contract.LedBrightnessLib;
    using Contract.MappingsLib;

    public class DeviceNanoleafCanvasFeatureImpl : IFeatureResolver<FeatureMode>,
                                     IFeatureResolver<LedBrightness>,
                                     IMappingsResolver,
                                     IFeatureResolver<Mappings>
    {
        private readonly ITextLogger _logger;
        private readonly IMappingCallbackManager _cbManager;
        private readonly IDeviceFeatureResolver<FeatureMode> _featureModeResolver;
        private readonly IDeviceFeatureResolver<LedBrightness> _ledBrightnessResolver;
        private readonly IDeviceMappingsResolver _mappingResolver;

        public DeviceNanoleafCanvasFeatureImpl(ITextLogger logger,
            NanoleafCanvasDeviceInstance device,
            IMappingCallbackManager cbManager,
            System.Collections.Generic.IEnumerable<IDeviceFeatureResolver<FeatureMode>> featureModeResolvers,
            System.Collections.Generic.IEnumerable<IDeviceFeatureResolver<LedBrightness>>
                ledBrightnessResolvers,
            System.Collections.Generic.IEnumerable<IDeviceMappingsResolver> mappingResolvers)
        {
            _logger = logger;
            _cbManager = cbManager;
            // The first resolver whose Id equals the device's product id wins, and only if none
            // matches is the first one with Id 0 taken. With the Canvas instance, whose Product_ID
            // is 774, a resolver with Id 774 beats an Id 0 one. If neither exists, the field stays
            // null.
            _featureModeResolver =
                featureModeResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                featureModeResolvers.FirstOrDefault(resolver => resolver.Id == 0);
            _ledBrightnessResolver =
                ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == 0);
            _mappingResolver =
                mappingResolvers.FirstOrDefault(
                    resolver =>
                    resolver.Id == device.Product_ID) ?? mappingResolvers.FirstOrDefault(resolver => resolver.Id == 0);
            // A missing resolver is only logged, so construction still succeeds and the matching
            // setter below returns false instead.
            if (_featureModeResolver == null)
            {
                logger.Error("Device feature mode resolver unavailable for device {0}.", device.Product_ID);
            }
            if (_ledBrightnessResolver == null)
            {
                logger.Error("Device led brightness resolver unavailable for device {0}.", device.Product_ID);
            }
            if (_mappingResolver == null)
            {
                logger.Error("Device mappings resolver unavailable for device {0}.", device.Product_ID);
            }
        }

        /// <summary>
        /// Returns false only when no resolver was found or the resolver refuses the item; a null
        /// item skips the call and counts as success.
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
            _logger.Error("device _featureModeResolver is null");
            return false;
        }

        public bool Set(LedBrightness item)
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
            _logger.Error("device _ledBrightnessResolver is null");
            return false;
        }

        public bool Set(Mappings item)
        {
            // Both the resolver and the callback manager must be present, otherwise the call fails
            // before anything is registered.
            if (_mappingResolver != null && _cbManager != null)
            {
                // A null item registers nothing and returns true, like the other setters.
                if (item != null)
                    _cbManager.Register(item.MappingList);
                // Registration comes before the send, so the mapping list stays registered with
                // the callback manager even when the resolver then rejects it.
                if (item != null && !_mappingResolver.Set(item))
                {
                    _logger.Error($"Failed to set using device _mappingResolver: {item}");
                    return false;
                }
                return true;
            }
            _logger.Error("device _mappingResolver is null");
            return false;
        }

        /// <summary>
        /// Sends a mapping state through the same mappings resolver, without touching the callback
        /// manager.
        /// </summary>
        public bool Set(Contract.MappingStateLib.MappingState item)
        {
            if (_mappingResolver != null)
            {
                if (item != null && !_mappingResolver.Set(item))
                {
                    _logger.Error($"Failed to set using data _mappingResolver: {item}");
                    return false;
                }
                return true;
            }
            _logger.Error("data _mappingResolver is null");
            return false;
        }
    }
}
