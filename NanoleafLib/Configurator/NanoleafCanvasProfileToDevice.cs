/*
 * Pushes a device's active profile to the hardware. It reads the active profile from the data
 * store, then loads that profile's LED brightness and mappings and sends each through the device
 * implementation. NanoleafCanvasFeatureImpl calls it after profile changes and when entering
 * software mode.
 */
namespace NanoleafLib.Configurator
{
    using global::Common.Internal;
    using Contract.Common;
    using Contract.LedBrightnessLib;
    using Contract.MappingsLib;
    using Contract.NanoleafLib;

    public class NanoleafCanvasProfileToDevice
    {
        private readonly ITextLogger _logger;
        private readonly DeviceNanoleafCanvasFeatureImpl _deviceImpl;
        private readonly DataNanoleafCanvasFeatureImpl _dataImpl;
        private readonly INanoManager _manager;

        public NanoleafCanvasProfileToDevice(ITextLogger logger,
                                             INanoManager manager,
                                             DeviceNanoleafCanvasFeatureImpl deviceImpl,
                                             DataNanoleafCanvasFeatureImpl dataImpl)
        {
            _logger = logger;
            _manager = manager;
            _deviceImpl = deviceImpl;
            _dataImpl = dataImpl;
        }

        public bool SetActiveProfileToDevice(Device device)
        {
            if (_deviceImpl != null && _dataImpl != null)
            {
                // Set data from active profile...

                var profile = new Profile
                {
                    Device = device
                };
                // The profile carries only the device, so the data store decides which profile is
                // active; without one, nothing else is sent.
                if (!_dataImpl.Get(ref profile) || profile == null)
                {
                    _logger.Error("Data - Failed to get active profile.");
                    return false;
                }

                // LedBrightness...

                var ledBrightness = new LedBrightness
                {
                    Device = device,
                    Profile = profile
                };
                
                // Reading and sending are short-circuited, so a failed read skips the send. Either
                // failure is only logged and does not stop the mappings step.
                if (!_dataImpl.Get(ref ledBrightness) || !_deviceImpl.Set(ledBrightness))
                {
                    _logger.Error("Failed to set active ledbrightness.");
                }

                // Mappings...
                var mappings = new Mappings {Device = device, Profile = profile};
                if (!_dataImpl.Get(ref mappings) || !_deviceImpl.Set(mappings))
                {
                    _logger.Error("Failed to set active mappings.");
                }

                // Once the active profile is found, the result is true even if brightness or
                // mappings failed to reach the device.
                return true;
            }
            return false;
        }
    }
}
