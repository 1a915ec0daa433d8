/*
 * Routes configuration requests for a Nanoleaf Aurora device between a data store and the device
 * itself. NanoleafAuroraFeatureImpl forwards UI settings, profile and brightness calls to the data
 * implementation. After profile writes, it has NanoleafAuroraProfileToDevice read the stored
 * active profile's brightness and apply it to the device. Firmware mode may first seed a default
 * profile before that push, while hardware and software modes go straight to the device
 * implementation. NanoleafAuroraFeatureList records the feature ids offered for one device
 * instance.
 */
using System;
using System.Collections.Generic;
using Common.Configurator;
using Common.Internal;
using Common.ProfileLib;
using Contract.Common;
using Contract.Feature.Mode;
using Contract.LedBrightnessLib;
using Contract.NanoleafLib;
using SimpleInjector;

namespace NanoleafLib.Configurator
{
    /// <summary>
    /// Single entry point that resolves mode, UI settings, profile and brightness requests; a null
    /// collaborator is skipped or treated as failure rather than dereferenced.
    /// </summary>
    public class NanoleafAuroraFeatureImpl : IConfiguratorImpl,
        IFeatureResolver<Contract.Feature.Mode.FeatureMode>,
        IFeatureResolver<Contract.UISettingsLib.UISettings>,
        IProfileResolver,
        IFeatureResolver<Contract.Common.Profile>,
        IFeatureResolver<Contract.LedBrightnessLib.LedBrightness>
    {
        private readonly ITextLogger _logger;
        private readonly DataNanoleafAuroraFeatureImpl _dataImpl;
        private readonly DeviceNanoleafAuroraFeatureImpl _deviceImpl;
        /// <summary>
        /// Used after profile writes and in firmware mode to resync the device with whatever
        /// profile the store reports as active.
        /// </summary>
        private readonly NanoleafAuroraProfileToDevice _p2d;

        public NanoleafAuroraFeatureImpl(ITextLogger logger, DeviceNanoleafAuroraFeatureImpl deviceImpl, DataNanoleafAuroraFeatureImpl dataImpl, NanoleafAuroraProfileToDevice p2d)
        {
            _logger = logger;
            _deviceImpl = deviceImpl;
            _dataImpl = dataImpl;
            _p2d = p2d;
        }

        public BaseConfigurator Configurator { get; set; }

        public bool Set(Contract.Feature.Mode.FeatureMode item)
        {
            bool result = true;
            switch (item.Mode)
            {
                case (uint)FeatureModeModes.FirmwareMode:
                    int count = 0;
                    // When _dataImpl is null the null-conditional yields null, so the count counts
                    // as unreadable and the method returns false.
                    bool profileCount = _dataImpl?.Count(item.Device, ref count) ?? false;
                    // If the profile count itself cannot be read, the method stops here and
                    // reports failure.
                    if (!profileCount)
                    {
                        result = false;
                        break;
                    }
                    // With no stored profiles yet, a default one carrying only the device is added
                    // so the push below has an active profile to read.
                    if (count <= 0)
                    {
                        Contract.Common.Profile defaultProfile = new Contract.Common.Profile { Device = item.Device };
                        bool profileAdd = _dataImpl.Add(ref defaultProfile);
                        if (profileAdd && (defaultProfile != null))
                            _logger.Info("Default profile added");
                        else
                        {
                            _logger.Error("Failed to add default profile.");
                            result = false;
                        }
                    }

                    // The returned value comes from this push alone and replaces whatever the
                    // default-profile step set.
                    result = _p2d?.SetActiveProfileToDevice(item.Device) ?? false;
                    if (!result)
                        _logger.Error("Failed active profile to device.");
                    break;
                // Both modes are applied by the device implementation; the debug text calls
                // software mode "driver" and the other mode "firmware".
                case (uint)FeatureModeModes.HardwareMode:
                case (uint)FeatureModeModes.SoftwareMode:
                    bool setDevice = _deviceImpl?.Set(item) ?? false;
                    if (!setDevice)
                        _logger.Error($"Failed to set FeatureMode {item} to device");
                    else
                        _logger.Debug($"Device pid : {item.Device.Product_ID} now in {(item.Mode == (uint)FeatureModeModes.SoftwareMode ? "driver" : "firmware")} mode");
                    break;
                // Nothing is done here and the method still returns true.
                case (uint)FeatureModeModes.NotSupported:
                    break;
                default:
                    // Unknown modes are only logged; result stays true.
                    _logger.Warn($"Mode {item.Mode} unsupported by device.");
                    break;
            }
            return result;
        }

        public bool Add(ref Contract.UISettingsLib.UISettings item)
        {
            // The && short-circuits, so a missing data implementation yields false without a call.
            return _dataImpl != null && _dataImpl.Add(ref item);
        }

        public bool Delete(Contract.UISettingsLib.UISettings item)
        {
            return _dataImpl != null && _dataImpl.Delete(item);
        }

        public bool Get(ref Contract.UISettingsLib.UISettings item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        public bool Set(Contract.UISettingsLib.UISettings item)
        {
            return _dataImpl != null && _dataImpl.Set(item);
        }

        public bool Count(Contract.Common.Device device, ref int item)
        {
            return _dataImpl != null && _dataImpl.Count(device, ref item);
        }

        public bool GetAt(int index, ref Contract.Common.Profile item)
        {
            return _dataImpl != null && _dataImpl.GetAt(index, ref item);
        }

        public bool Rename(Contract.Common.Profile item)
        {
            return _dataImpl != null && _dataImpl.Rename(item);
        }

        public bool Add(ref Contract.Common.Profile item)
        {
            // The non-short-circuit | below makes the push run even if the add failed; the method
            // returns true if either step succeeded, e.g. add false and push true gives true.
            bool result = false;
            if (_dataImpl != null)
                result = _dataImpl.Add(ref item);
            if (_p2d != null)
                result = _p2d.SetActiveProfileToDevice(item.Device) | result;

            return result;
        }

        public bool Delete(Contract.Common.Profile item)
        {
            bool result = false;
            if (_dataImpl != null)
                result = _dataImpl.Delete(item);
            // The push to the device follows, but the delete alone decides the returned value.
            if (_p2d != null)
                _p2d.SetActiveProfileToDevice(item.Device);
            return result;
        }

        public bool Get(ref Contract.Common.Profile item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        public bool Set(Contract.Common.Profile item)
        {
            // Same pattern as Add: the store write and the device push both run, and either
            // success yields true.
            bool result = false;
            if (_dataImpl != null)
                result = _dataImpl.Set(item);
            if (_p2d != null)
                result = _p2d.SetActiveProfileToDevice(item.Device) | result;
            return result;
        }

        /// <summary>
        /// Unlike Add and Set, duplicating only touches the store and does not push anything to the
        /// device.
        /// </summary>
        public bool Duplicate(ref Contract.Common.Profile item)
        {
            bool result = false;
            if (_dataImpl != null)
                result = _dataImpl.Duplicate(ref item);
            return result;
        }

        public bool Import(ref Contract.Common.Profile item)
        {
            return _dataImpl != null && _dataImpl.Import(ref item);
        }

        public bool Get(ref Contract.LedBrightnessLib.LedBrightness item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        public bool Set(Contract.LedBrightnessLib.LedBrightness item)
        {
            // The device is written before the store; | ensures both are attempted, so a device
            // failure with a successful store write still returns true.
            bool result = false;
            if (_deviceImpl != null)
                result = _deviceImpl.Set(item);
            if (_dataImpl != null)
                result = _dataImpl.Set(item) | result;
            return result;
        }
    }

    /// <summary>
    /// The list is its own Features value, so adding or removing ids on the instance changes what
    /// Features reports.
    /// </summary>
    public class NanoleafAuroraFeatureList : List<Guid>, IConfiguratorFeatures
    {
        public NanoleafAuroraFeatureList(NanoleafAuroraDeviceInstance instance)
        {
            Add(Contract.Feature.Mode.FeatureMode._id);
            Add(Contract.UISettingsLib.UISettings._id);
            Add(Contract.ChromaSDKLib.ChromaSDK._id);
            Add(Contract.LightingEffectsLib.LightingEffects._id);
            Add(Contract.Common.Profile._id);
            Add(Contract.LedBrightnessLib.LedBrightness._id);

            DeviceInstance = instance;
            // Points Features at this same list rather than at a copy.
            Features = this;
        }

        public IDeviceInstance DeviceInstance { get; set; }

        public IEnumerable<Guid> Features { get; set; }
    }

    public class NanoleafAuroraProfileToDevice
    {
        private readonly ITextLogger _logger;
        private readonly DeviceNanoleafAuroraFeatureImpl _deviceImpl;
        private readonly DataNanoleafAuroraFeatureImpl _dataImpl;
        private readonly INanoManager _manager;

        public NanoleafAuroraProfileToDevice(ITextLogger logger, INanoManager manager, DeviceNanoleafAuroraFeatureImpl deviceImpl, DataNanoleafAuroraFeatureImpl dataImpl)
        {
            _logger = logger;
            _manager = manager;
            _deviceImpl = deviceImpl;
            _dataImpl = dataImpl;
        }

        /// <summary>
        /// Returns false only when a collaborator is missing or the active profile cannot be read;
        /// a brightness read or write failure is logged but still returns true.
        /// </summary>
        public bool SetActiveProfileToDevice(Contract.Common.Device device)
        {
            if (_deviceImpl == null || _dataImpl == null)
                return false;

            // A profile holding only the device acts as the query; the data implementation fills
            // in the active profile through the ref.
            Contract.Common.Profile profile = new Contract.Common.Profile();
            profile.Device = device;
            if (!_dataImpl.Get(ref profile) || profile == null)
            {
                _logger.Error("Data - Failed to get active profile.");
                return false;
            }

            // Brightness is looked up per device and active profile, so switching profiles changes
            // which stored brightness is applied.
            LedBrightness brightness = new LedBrightness { Device = device, Profile = profile };
            // The || skips the device write when the stored brightness cannot be read.
            if (!_dataImpl.Get(ref brightness) || !_deviceImpl.Set(brightness))
            {
                _logger.Error("Failed to set active ledbrightness.");
            }
            return true;
        }
    }
}
