/*
 * Serves the Canvas configurator's features by splitting each request between a data store and a
 * device implementation. The store holds profiles, UI settings, brightness and mappings, while the
 * device implementation talks to the hardware. Profile changes are saved first, and then the
 * active profile is pushed to the device; brightness and mappings go to the device and then to the
 * store. Switching to software mode makes sure a profile exists before pushing it. A mappings
 * checker event triggers a resend of changed mappings to the matching device, through the
 * Configurator back link that NanoleafCanvas sets.
 */
namespace NanoleafLib.Configurator
{
    using System.Linq;
    using global::Common.Configurator;
    using global::Common.Internal;
    using global::Common.MappingsLib;
    using global::Common.ProfileLib;
    using Contract.Common;
    using Contract.DefaultMappingsLib;
    using Contract.Feature.Mode;
    using Contract.LedBrightnessLib;
    using Contract.MappingsLib;
    using Contract.MappingStateLib;
    using Contract.UISettingsLib;

    public class NanoleafCanvasFeatureImpl : IConfiguratorImpl,
                                             IProfileResolver,
                                             IFeatureResolver<FeatureMode>,
                                             IFeatureResolver<UISettings>,
                                             IFeatureResolver<DefaultMappings>,
                                             IFeatureResolver<Profile>,
                                             IFeatureResolver<LedBrightness>,
                                             IMappingsResolver,
                                             IFeatureResolver<Mappings>
    {
        private readonly ITextLogger _logger;
        private readonly DataNanoleafCanvasFeatureImpl _dataImpl;
        private readonly DeviceNanoleafCanvasFeatureImpl _deviceImpl;
        private readonly NanoleafCanvasProfileToDevice _p2d;
        private readonly IMappingsChecker _checker;

        public NanoleafCanvasFeatureImpl(ITextLogger logger,
            DeviceNanoleafCanvasFeatureImpl deviceImpl,
            DataNanoleafCanvasFeatureImpl dataImpl,
            NanoleafCanvasProfileToDevice p2d,
            IMappingsChecker checker)
        {
            _logger = logger;
            _deviceImpl = deviceImpl;
            _dataImpl = dataImpl;
            _p2d = p2d;
            _checker = checker;
            // The subscription is made once here, but the handler relies on Configurator, so it
            // can only find devices after NanoleafCanvas has assigned that property.
            _checker.MappingsUpdatedEvent += _checker_MappingsUpdated;
        }

        public BaseConfigurator Configurator
        {
            get;
            set;
        }

        // IFeatureResolver<FeatureMode>

        public bool Set(FeatureMode item)
        {
            // sent starts true, so modes that send nothing still report success.
            var sent = true;
            switch (item.Mode)
            {
                case DeviceMode.SOFTWARE:
                {
                    // Check for profile and set default if app hasn't asked yet.
                    var count = 0;
                    // Count reports how many profiles the device has. With none, an empty profile
                    // for the device is added so that there is one to push. If the count cannot be
                    // read, nothing is pushed and the method returns true.
                    if (_dataImpl?.Count(item.Device, ref count) == true)
                    {
                        if (count <= 0)
                        {
                            var profile = new Profile {Device = item.Device};
                            if (_dataImpl.Add(ref profile) && profile != null)
                            {
                                _logger.Info("Default profile added");
                                sent = true;
                            }
                            else
                            {
                                _logger.Error("Failed to add default profile.");
                                sent = false;
                            }
                        }
                        // The push result replaces the outcome of the add above, so this is what
                        // the method returns for software mode.
                        sent = _p2d?.SetActiveProfileToDevice(item.Device) ?? false;
                        if (!sent)
                        {
                            _logger.Error("Failed active profile to device.");
                        }
                    }
                }
                    break;
                case DeviceMode.DRIVER:
                case DeviceMode.FIRMWARE:
                {
                    // Driver and firmware modes are sent straight to the device implementation
                    // without touching the data store.
                    if (_deviceImpl?.Set(item) != true)
                    {
                        _logger.Error($"Failed to set FeatureMode {item} to device");
                        break;
                    }
                    _logger.Debug($"Device pid : {item.Device.Product_ID} now in {(item.Mode == DeviceMode.DRIVER ? "driver" : "firmware")} mode");
                }
                    break;
                case DeviceMode.OFF:
                    // Not supported, but by design must not send back false.
                    break;
                default:
                    _logger.Warn($"Mode {item.Mode} unsupported by device.");
                    break;
            }
            return sent;
        }

        // IFeatureResolver<UISettings>

        public bool Add(ref UISettings item)
        {
            // Each data-only call below returns false when there is no data store, and otherwise
            // returns whatever the store returns.
            return _dataImpl != null && _dataImpl.Add(ref item);
        }

        public bool Delete(UISettings item)
        {
            return _dataImpl != null && _dataImpl.Delete(item);
        }

        public bool Get(ref UISettings item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        public bool Set(UISettings item)
        {
            return _dataImpl != null && _dataImpl.Set(item);
        }

        // IFeatureResolver<Contract.DefaultMappingsLib.DefaultMappings>

        public bool Get(ref DefaultMappings item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        // IProfileResolver

        public bool Count(Contract.Common.Device device, ref int item)
        {
            return _dataImpl != null && _dataImpl.Count(device, ref item);
        }

        public bool GetAt(int index, ref Profile item)
        {
            return _dataImpl != null && _dataImpl.GetAt(index, ref item);
        }

        public bool Rename(Profile item)
        {
            return _dataImpl != null && _dataImpl.Rename(item);
        }

        // IFeatureResolver<Profile>

        public bool Add(ref Profile item)
        {
            var sent = false;
            if (_dataImpl != null)
            {
                sent = _dataImpl.Add(ref item);
            }
            if (_p2d != null)
            {
                // The push sits left of the OR, so it always runs. The result is true when either
                // the save or the push succeeded; for example, a failed save followed by a
                // successful push returns true.
                sent = _p2d.SetActiveProfileToDevice(item.Device) || sent;
            }
            return sent;
        }

        public bool Delete(Profile item)
        {
            var sent = false;
            if (_dataImpl != null)
            {
                sent = _dataImpl.Delete(item);
            }
            if (_p2d != null)
            {
                // The push to the device follows, but the delete alone decides the returned value.
                _p2d.SetActiveProfileToDevice(item.Device);
            }
            return sent;
        }

        public bool Get(ref Profile item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        /// <summary>
        /// Follows the same save-then-push rule as Add.
        /// </summary>
        public bool Set(Profile item)
        {
            var sent = false;
            if (_dataImpl != null)
            {
                sent = _dataImpl.Set(item);
            }
            if (_p2d != null)
            {
                sent = _p2d.SetActiveProfileToDevice(item.Device) || sent;
            }
            return sent;
        }

        /// <summary>
        /// Duplicating only writes to the data store, and the active profile is not pushed to the
        /// device.
        /// </summary>
        public bool Duplicate(ref Profile item)
        {
            var sent = false;
            if (_dataImpl != null)
            {
                sent = _dataImpl.Duplicate(ref item);
            }
            return sent;
        }

        public bool Import(ref Profile item)
        {
            return _dataImpl != null && _dataImpl.Import(ref item);
        }

        // IFeautureResolver<LedBrightness>

        public bool Get(ref LedBrightness item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        /// <summary>
        /// The device is set first, then the store. The store call sits left of the OR, so it runs
        /// even after a device success, and either success makes the result true.
        /// </summary>
        public bool Set(LedBrightness item)
        {
            var sent = false;
            if (_deviceImpl != null)
            {
                sent = _deviceImpl.Set(item);
            }
            if (_dataImpl != null)
            {
                sent = _dataImpl.Set(item) || sent;
            }
            return sent;
        }

        // IFeatureResolver<Mappings>

        public bool Get(ref Mappings item)
        {
            return _dataImpl != null && _dataImpl.Get(ref item);
        }

        /// <summary>
        /// Uses the same order as brightness: the device implementation also registers the mapping
        /// list with its callback manager before the store keeps the mappings.
        /// </summary>
        public bool Set(Mappings item)
        {
            var sent = false;
            if (_deviceImpl != null)
            {
                sent = _deviceImpl.Set(item);
            }
            if (_dataImpl != null)
            {
                sent = _dataImpl.Set(item) || sent;
            }
            return sent;
        }

        /// <summary>
        /// A mapping state only goes to the device, and nothing is stored.
        /// </summary>
        public bool Set(MappingState item)
        {
            var sent = false;
            if (_deviceImpl != null)
            {
                sent = _deviceImpl.Set(item);
            }
            return sent;
        }

        /// <summary>
        /// Resends the stored mappings when the checker reports a change. A handle of 0 means no
        /// specific device; then the device is found by product id.
        /// </summary>
        private void _checker_MappingsUpdated(long handle)
        {
            Contract.Common.Device device = null;
            if (handle != 0)
            {
                device = Configurator.Devices.FirstOrDefault(d => d.Handle == handle);
                // A handle of a device this configurator does not hold is not about it.
                if (device == null)
                {
                    return;
                }
            }
            // With handle 0, the first held device whose product id matches this configurator's
            // device instance is used; a nonzero handle has already found its device above.
            device = device ?? Configurator.Devices.FirstOrDefault(d => d.Product_ID == Configurator.DeviceInstance.Product_ID);
            if (device != null)
            {
                var mappings = new Mappings
                {
                    Device = device,
                    Profile = new Profile { Device = device }
                };

                // Nothing is sent unless the store reports a change and the list it leaves in
                // mappings is non-empty. A failed send is only logged.
                if (_dataImpl.MappingsChanged(ref mappings) &&
                    mappings.MappingList.Count > 0 &&
                    !_deviceImpl.Set(mappings))
                {
                    _logger.Error($"Failed to set updated mappings to device.");
                }
            }
        }
    }
}
