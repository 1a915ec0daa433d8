/*
 * Adapts three storage back ends to the feature and profile interfaces for one Aurora device: UI
 * settings, profiles and per-profile LED brightness. The constructor picks one resolver of each
 * kind, and each public method hands its item to that resolver, logs a null resolver, and returns
 * a bool. Profile add, import, rename and duplicate also call the brightness overloads of Add, Get
 * and Set in this same class, so brightness storage follows profile changes through overload
 * resolution on the item's type. Profile delete instead calls GetAt and the profile Set once the
 * delete succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Internal;
using Common.ProfileLib;
using Contract.NanoleafLib;

namespace NanoleafLib.Configurator
{
    /// <summary>
    /// Routes UI settings, profile and LED brightness storage to per-product data resolvers, and
    /// keeps the brightness record in step with profile add, rename, duplicate and import.
    /// </summary>
    public class DataNanoleafAuroraFeatureImpl : IFeatureResolver<Contract.UISettingsLib.UISettings>,
        IProfileResolver, IFeatureResolver<Contract.Common.Profile>, IFeatureResolver<Contract.LedBrightnessLib.LedBrightness>
    {
        /// <summary>
        /// Receives the error messages from every method here; a missing resolver is never thrown
        /// as an exception but logged here and reported as false.
        /// </summary>
        private readonly ITextLogger _logger;
        private readonly INanoManager _manager;
        /// <summary>
        /// Each of the three resolvers below is fixed at construction and may be null, and each
        /// public method checks the resolver for its own feature before delegating.
        /// </summary>
        private readonly IDataFeatureResolver<Contract.UISettingsLib.UISettings> _uiSettingsResolver;
        private readonly IDataProfileResolver _profileResolver;
        private readonly IDataFeatureResolver<Contract.LedBrightnessLib.LedBrightness> _ledBrightnessResolver;

        /// <summary>
        /// The device is used only to read its Product_ID for resolver selection and is not kept;
        /// each resolver sequence may be enumerated twice, once for each FirstOrDefault.
        /// </summary>
        public DataNanoleafAuroraFeatureImpl(ITextLogger logger, INanoManager manager,
            NanoleafAuroraDeviceInstance device,
            IEnumerable<IDataFeatureResolver<Contract.UISettingsLib.UISettings>> uiSettingsResolvers,
            IEnumerable<IDataProfileResolver> profileResolvers,
            IEnumerable<IDataFeatureResolver<Contract.LedBrightnessLib.LedBrightness>> ledBrightnessResolvers)
        {
            _logger = logger;
            _manager = manager;

            // Prefers the resolver registered for this product and falls back to the one with Id
            // 0; either may still be null, which is logged and then checked on every call.
            _uiSettingsResolver =
                uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // For example, with profile resolvers of Id 0 and 5, a device with Product_ID 5 gets
            // the Id 5 resolver, Product_ID 7 gets the Id 0 one, and if only Id 5 were registered
            // Product_ID 7 would get null.
            _profileResolver = profileResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                               profileResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledBrightnessResolver =
                ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // Construction carries on when a resolver is missing, so the instance still exists and
            // the methods of the affected feature return false instead of failing here.
            if (_uiSettingsResolver == null)
            {
                logger.Error("Data uiSettings resolver unavailable.");
            }
                
            if (_profileResolver == null)
            {
                logger.Error("Data profile resolver unavailable.");
            }

            if (_ledBrightnessResolver == null)
            {
                logger.Error("Data led brightness resolver unavailable.");
            }
        }

        #region IFeatureResolver<Contract.UISettingsLib.UISettings> Members

        /// <summary>
        /// UI settings Add, Delete, Get and Set return the selected resolver's result directly;
        /// unlike the profile and brightness methods, a false result from the resolver is passed on
        /// without a log entry.
        /// </summary>
        public bool Add(ref Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
            {
                return _uiSettingsResolver.Add(ref item);
            }
            else
            {
                _logger.Error("_uiSettingsResolver is null");
                return false;
            }
        }

        public bool Delete(Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
            {
                return _uiSettingsResolver.Delete(item);
            }
            else
            {
                _logger.Error("_uiSettingsResolver is null");
                return false;
            }
        }

        /// <summary>
        /// The item is passed by ref so the resolver can fill or replace it, and the caller's
        /// variable holds whatever the resolver left there.
        /// </summary>
        public bool Get(ref Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
            {
                return _uiSettingsResolver.Get(ref item);
            }
            else
            {
                _logger.Error("_uiSettingsResolver is null");
                return false;
            }
        }

        public bool Set(Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
            {
                return _uiSettingsResolver.Set(item);
            }
            else
            {
                _logger.Error("_uiSettingsResolver is null");
                return false;
            }
        }

        #endregion

        #region IProfileResolver Members

        /// <summary>
        /// The count is written into item through ref by the resolver; with a null resolver item is
        /// left as the caller passed it.
        /// </summary>
        public bool Count(Contract.Common.Device device, ref int item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.Count(device, ref item))
                {
                    _logger.Error("Failed to get count using data _profileResolver");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// The index is passed to the resolver unchanged, with no range check in this class.
        /// </summary>
        public bool GetAt(int index, ref Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.GetAt(index, ref item))
                {
                    _logger.Error("Failed to getAt using data _profileResolver");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }

        }

        /// <summary>
        /// The brightness record is renamed before the profile; its Get and Set results are
        /// ignored, so a brightness failure does not stop the rename.
        /// </summary>
        public bool Rename(Contract.Common.Profile item)
        {
            // A null item takes the else branch and logs the resolver-null message even when a
            // resolver exists.
            if (item != null && _profileResolver != null)
            {
                var ledBrightness = new Contract.LedBrightnessLib.LedBrightness();
                ledBrightness.Profile = item;
                // Resolves to the LedBrightness overload of Get, not the profile one, because of
                // the argument's type.
                Get(ref ledBrightness);
                // The stored brightness's profile gets the new name, since Get may have replaced
                // the profile passed in.
                ledBrightness.Profile.Name = item.Name;
                // Writes the record back with the new name; with a null brightness resolver both
                // calls only log, and the rename still reaches the profile resolver.
                Set(ledBrightness);

                if (!_profileResolver.Rename(item))
                {
                    _logger.Error($"Failed to rename using data _profileResolver: {item}");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// A brightness record is created only after the profile add succeeds; a failed brightness
        /// add still returns true.
        /// </summary>
        public bool Add(ref Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                // The item is passed by ref, and the brightness record below is built from the
                // profile as the resolver left it after the add.
                if (_profileResolver.Add(ref item))
                {
                    var ledBrightness = new Contract.LedBrightnessLib.LedBrightness();
                    ledBrightness.Profile = item;
                    // Resolves to the brightness overload of Add, so with a null brightness
                    // resolver this only logs an error.
                    Add(ref ledBrightness);
                    return true;
                }
                return false;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        /// <summary>
        /// A failed delete returns false; otherwise the first remaining profile of the same device
        /// is made current and decides the return value.
        /// </summary>
        public bool Delete(Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                // The profile is removed first, and the selection of a remaining profile runs only
                // when that removal succeeds.
                if (!_profileResolver.Delete(item))
                {
                    _logger.Error($"Failed to delete using data _profileResolver: {item}");
                    return false;
                }

                // A fresh profile carrying only the deleted profile's Device is handed to GetAt,
                // which may replace it through ref.
                Contract.Common.Profile profile = new Contract.Common.Profile();
                // Dereferences item without a null check, so a null profile throws here.
                profile.Device = item.Device;

                // Returns false with the resolver-null message when no profile remains, even
                // though the resolver exists.
                if (GetAt(0, ref profile) && profile != null)
                {
                    return Set(profile);
                }
            }

            _logger.Error("data _profileResolver is null");
            return false;
        }

        /// <summary>
        /// Profile Get and Set follow the same pattern as Count: delegate, log a false result, and
        /// pass it on.
        /// </summary>
        public bool Get(ref Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _profileResolver");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        public bool Set(Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                if (!_profileResolver.Set(item))
                {
                    _logger.Error($"Failed to set using data _profileResolver: {item}");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        public bool Duplicate(ref Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                // Keeps the source profile because Duplicate replaces item through ref, and the
                // source is needed to read its brightness.
                Contract.Common.Profile original = item;
                // After this call item refers to whatever the resolver produced as the copy, and
                // that is what the caller receives.
                if (_profileResolver.Duplicate(ref item))
                {
                    var ledBrightness = new Contract.LedBrightnessLib.LedBrightness();
                    // Brightness is read under the original profile, then stored under the copy,
                    // so the duplicate inherits the original's brightness.
                    ledBrightness.Profile = original;
                    // These are the brightness overloads and their results are ignored, so the
                    // copy is reported as duplicated even if its brightness was not copied.
                    Get(ref ledBrightness);
                    ledBrightness.Profile = item;
                    Set(ledBrightness);
                    return true;
                }
            }
            else
            {
                _logger.Error("data _profileResolver is null");
            }

            // A failed resolver Duplicate reaches here without a log entry; only a null resolver
            // is logged.
            return false;
        }

        public bool Import(ref Contract.Common.Profile item)
        {
            // One error message covers both a missing resolver and a failed import.
            if (_profileResolver != null && _profileResolver.Import(ref item))
            {
                // An imported profile gets a brightness record holding only its profile, as a
                // newly added one does, and the result of that Add is ignored.
                var ledBrightness = new Contract.LedBrightnessLib.LedBrightness();
                ledBrightness.Profile = item;
                Add(ref ledBrightness);
                return true;
            }
            else
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }
        }

        #endregion

        #region IFeatureResolver<Contract.LedBrightnessLib.LedBrightness> Members

        /// <summary>
        /// The brightness Add, Get and Set are called by the profile methods above as well as by
        /// outside callers, and each logs its own failure, so one profile operation can log several
        /// brightness errors.
        /// </summary>
        public bool Add(ref Contract.LedBrightnessLib.LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                if (!_ledBrightnessResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _ledBrightnessResolver");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        public bool Delete(Contract.LedBrightnessLib.LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                // A null item skips the resolver and counts as success.
                if (item != null && !_ledBrightnessResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _ledBrightnessResolver");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        /// <summary>
        /// The item may be replaced through ref; Rename and Duplicate then read or reassign
        /// item.Profile on whatever the resolver left in item.
        /// </summary>
        public bool Get(ref Contract.LedBrightnessLib.LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                if (!_ledBrightnessResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _ledBrightnessResolver");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        public bool Set(Contract.LedBrightnessLib.LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                // A null item is treated as success without calling the resolver.
                if (item != null && !_ledBrightnessResolver.Set(item))
                {
                    _logger.Error($"Failed to set using data _ledBrightnessResolver: {item}");
                    return false;
                }

                return true;
            }
            else
            {
                _logger.Error("data _ledBrightnessResolver is null");
                return false;
            }
        }

        #endregion
    }
}
