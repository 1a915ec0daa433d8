/*
 * Serves storage calls for a Canvas device by passing each feature (default mappings, UI settings,
 * profiles, LED brightness, mappings) to one data resolver picked in the constructor. Profile
 * operations fan out: adding, importing or duplicating a profile also creates or copies its
 * brightness and mapping records, renaming rewrites the names stored in them, and deleting one
 * passes the first remaining profile to Set. Reading mappings validates them against the device's
 * default mappings and saves a repaired list. Each call returns false and logs when a resolver it
 * needs is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Internal;
using Common.MappingsLib;
using Common.ProfileLib;
using Contract.Common;
using Contract.LedBrightnessLib;
using Contract.MappingsLib;
using Contract.NanoleafLib;

namespace NanoleafLib.Configurator
{
    /// <summary>
    /// Storage-side resolver for a Canvas device. Each feature resolver is chosen by the device's
    /// product id, falling back to the resolver registered with id 0.
    /// </summary>
    public class DataNanoleafCanvasFeatureImpl : IFeatureResolver<Contract.DefaultMappingsLib.DefaultMappings>,
        IFeatureResolver<Contract.UISettingsLib.UISettings>,
        IProfileResolver,
        IFeatureResolver<Contract.Common.Profile>,
        IFeatureResolver<LedBrightness>,
        IMappingsResolver,
        IFeatureResolver<Mappings>
    {
        private readonly ITextLogger _logger;
        /// <summary>
        /// Validates mapping lists against the device's default mappings; without it Get(ref
        /// Mappings) and MappingsChanged return false.
        /// </summary>
        private readonly IMappingsChecker _checker;
        private readonly INanoManager _manager;

        /// <summary>
        /// Each resolver is picked once in the constructor and may be null; every method checks for
        /// null before passing the call on.
        /// </summary>
        private readonly IDataFeatureResolver<Contract.DefaultMappingsLib.DefaultMappings> _defaultMappingsResolver;
        private readonly IDataFeatureResolver<Contract.UISettingsLib.UISettings> _uiSettingsResolver;
        private readonly IDataProfileResolver _profileResolver;
        private readonly IDataFeatureResolver<LedBrightness> _ledBrightnessResolver;
        private readonly IDataMappingsResolver _mappingResolver;

        /// <summary>
        /// device is used only for its Product_ID when picking resolvers and is not kept.
        /// </summary>
        public DataNanoleafCanvasFeatureImpl(
            ITextLogger logger,
            IMappingsChecker checker,
            INanoManager manager,
            NanoleafCanvasDeviceInstance device,
            IEnumerable<IDataFeatureResolver<Contract.DefaultMappingsLib.DefaultMappings>> defaultMappingsResolvers,
            IEnumerable<IDataFeatureResolver<Contract.UISettingsLib.UISettings>> uiSettingsResolvers,
            IEnumerable<IDataProfileResolver> profileResolvers,
            IEnumerable<IDataFeatureResolver<LedBrightness>> ledBrightnessResolvers,
            IEnumerable<IDataMappingsResolver> mappingResolvers
            )
        {
            _logger = logger;
            _checker = checker;
            _manager = manager;

            // Each lookup falls back to id 0 so that products without their own resolver use the
            // shared default. A missing resolver is only logged here; the calls that need it later
            // return false.
            _uiSettingsResolver = uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            // FirstOrDefault takes the first resolver with a matching Id, so when several share an
            // Id the earlier one in the sequence wins; a Product_ID with no match falls back to Id
            // 0, and with neither the field stays null.
            if (_uiSettingsResolver == null)
                _uiSettingsResolver = uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _defaultMappingsResolver = defaultMappingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_defaultMappingsResolver == null)
                _defaultMappingsResolver = defaultMappingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _profileResolver = profileResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_profileResolver == null)
                _profileResolver = profileResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledBrightnessResolver = ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_ledBrightnessResolver == null)
                _ledBrightnessResolver = ledBrightnessResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _mappingResolver = mappingResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID);
            if (_mappingResolver == null)
                _mappingResolver = mappingResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // Logged once here; each later call on that feature logs again and returns false.
            if (_defaultMappingsResolver == null)
                logger.Error("Data default mappings resolver unavailable.");
            if (_uiSettingsResolver == null)
                logger.Error("Data uiSettings resolver unavailable.");
            if (_profileResolver == null)
                logger.Error("Data profile resolver unavailable.");
            if (_ledBrightnessResolver == null)
                logger.Error("Data led brightness resolver unavailable.");
            if (_mappingResolver == null)
                logger.Error("Data mappings resolver unavailable.");
        }

        /// <summary>
        /// Passed by ref so the resolver can hand back the stored item; a failure is logged and
        /// returns false.
        /// </summary>
        public bool Add(ref Contract.DefaultMappingsLib.DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                if (!_defaultMappingsResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _defaultMappingsResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _defaultMappingsResolver is null");
            return false;
        }

        public bool Delete(Contract.DefaultMappingsLib.DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                // A null item is treated as nothing to delete and returns true without calling the
                // resolver.
                if (item != null && !_defaultMappingsResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _defaultMappingsResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _defaultMappingsResolver is null");
            return false;
        }

        /// <summary>
        /// Through the ref the resolver replaces item with the stored record.
        /// </summary>
        public bool Get(ref Contract.DefaultMappingsLib.DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                if (!_defaultMappingsResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _defaultMappingsResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _defaultMappingsResolver is null");
            return false;
        }

        /// <summary>
        /// A null item is skipped and reported as success, as in Delete.
        /// </summary>
        public bool Set(Contract.DefaultMappingsLib.DefaultMappings item)
        {
            if (_defaultMappingsResolver != null)
            {
                if (item != null && !_defaultMappingsResolver.Set(item))
                {
                    _logger.Error($"Failed to set using data _defaultMappingsResolver: {item}");
                    return false;
                }
                return true;
            }
            _logger.Error("data _defaultMappingsResolver is null");
            return false;
        }

        /// <summary>
        /// The UI settings calls pass the resolver's result straight through and log only a missing
        /// resolver, not a failed call.
        /// </summary>
        public bool Add(ref Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Add(ref item);
            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        public bool Delete(Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Delete(item);
            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        public bool Get(ref Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Get(ref item);
            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        public bool Set(Contract.UISettingsLib.UISettings item)
        {
            if (_uiSettingsResolver != null)
                return _uiSettingsResolver.Set(item);
            _logger.Error("_uiSettingsResolver is null");
            return false;
        }

        /// <summary>
        /// Counts the profiles of device into item; a false from the resolver is logged.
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
            _logger.Error("data _profileResolver is null");
            return false;
        }

        /// <summary>
        /// Reads by position; Delete(Profile) uses index 0 to pick the next profile.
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
            _logger.Error("data _profileResolver is null");
            return false;
        }

        public bool Rename(Contract.Common.Profile item)
        {
            // A null item and a missing resolver both reach the same "is null" log at the end.
            if (item != null && _profileResolver != null)
            {
                // The record is keyed by the profile, so the Get below finds the brightness stored
                // under it.
                LedBrightness ledBrightness = new LedBrightness();
                ledBrightness.Profile = item;
                // The brightness and mapping records embed a copy of the profile's name, so they
                // are rewritten before the profile itself is renamed. Their Get and Set results
                // are ignored, so a failure there does not block the rename.
                Get(ref ledBrightness);
                // Get may replace ledBrightness.Profile through the ref, which is why the new name
                // is set again after reading.
                ledBrightness.Profile.Name = item.Name;
                Set(ledBrightness);

                Mappings mapping = new Mappings { Device = item.Device };
                mapping.Profile = item;
                // This Get also validates the mappings and may save a repaired list before the
                // rename writes them again.
                Get(ref mapping);
                mapping.Profile.Name = item.Name;
                Set(mapping);

                // The profile is renamed last, so a failure here leaves the brightness and
                // mappings already carrying the new name.
                if (!_profileResolver.Rename(item))
                {
                    _logger.Error($"Failed to rename using data _profileResolver: {item}");
                    return false;
                }
                return true;
            }
            _logger.Error("data _profileResolver is null");
            return false;
        }

        public bool Add(ref Contract.Common.Profile item)
        {
            // A resolver failure is logged with the same "is null" message as a missing resolver.
            if (_profileResolver == null || !_profileResolver.Add(ref item))
            {
                _logger.Error("data _profileResolver is null");
                return false;
            }

            // The new record is keyed by the profile as the resolver returned it through the ref.
            LedBrightness ledBrightness = new LedBrightness();
            ledBrightness.Profile = item;
            // Each new profile gets its own brightness and mapping records. Their add results are
            // ignored, so Add reports success once the profile itself is stored.
            Add(ref ledBrightness);

            Mappings mapping = new Mappings { Device = item.Device };
            mapping.Profile = item;
            // A failure of either record leaves the profile stored without it, since nothing is
            // undone.
            Add(ref mapping);
            return true;
        }

        public bool Delete(Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                // A failed delete returns false; no new active profile is picked.
                if (!_profileResolver.Delete(item))
                {
                    _logger.Error($"Failed to delete using data _profileResolver: {item}");
                    return false;
                }
                // A fresh profile carrying only the device is the key that GetAt fills in.
                Contract.Common.Profile profile = new Contract.Common.Profile();
                profile.Device = item.Device;
                // The first remaining profile of the device becomes the active one. If none
                // remain, the method falls through to the null-resolver log and returns false.
                if (GetAt(0, ref profile) && profile != null)
                    return Set(profile);
            }
            _logger.Error("data _profileResolver is null");
            return false;
        }

        public bool Get(ref Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                // Through the ref the resolver replaces item with the stored profile.
                if (!_profileResolver.Get(ref item))
                {
                    _logger.Error("Failed to get using data _profileResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _profileResolver is null");
            return false;
        }

        public bool Set(Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                // Delete(Profile) uses this to pass on the next profile after a deletion.
                if (!_profileResolver.Set(item))
                {
                    _logger.Error($"Failed to set using data _profileResolver: {item}");
                    return false;
                }
                return true;
            }
            _logger.Error("data _profileResolver is null");
            return false;
        }

        public bool Duplicate(ref Contract.Common.Profile item)
        {
            if (_profileResolver != null)
            {
                // Keeps a reference to the source, because Duplicate may replace item through the
                // ref with the new copy.
                Contract.Common.Profile srcProfile = item;

                // A failed duplicate falls through to the "is null" log below, like a missing
                // resolver.
                if (_profileResolver.Duplicate(ref item))
                {
                    LedBrightness srcLed = new LedBrightness { Profile = srcProfile };
                    // If this read fails, the record holds only the profile and is still written
                    // under the copy.
                    Get(ref srcLed);
                    // The source's brightness and mappings are read and then written under the new
                    // profile, which copies the settings across. Their results are ignored.
                    srcLed.Profile = item;
                    Set(srcLed);

                    Mappings srcMap = new Mappings { Device = srcProfile.Device, Profile = srcProfile };
                    // Reading the source's mappings also validates them, so a repaired list may be
                    // saved for the source first.
                    Get(ref srcMap);
                    srcMap.Profile = item;
                    Set(srcMap);
                    // true once the profile is duplicated, whatever happened to its settings.
                    return true;
                }
            }
            _logger.Error("data _profileResolver is null");
            return false;
        }

        public bool Import(ref Contract.Common.Profile item)
        {
            // A failed import is logged with the same "is null" message as a missing resolver.
            if (_profileResolver != null && _profileResolver.Import(ref item))
            {
                LedBrightness ledBrightness = new LedBrightness { Profile = item };
                Add(ref ledBrightness);

                // Imported profiles get fresh brightness and mapping records, the same as Add,
                // rather than any imported values.
                Mappings mapping = new Mappings { Device = item.Device, Profile = item };
                Add(ref mapping);
                return true;
            }
            _logger.Error("data _profileResolver is null");
            return false;
        }

        public bool Add(ref LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                // Add(ref Profile) and Import call this with a record keyed by the new profile.
                if (!_ledBrightnessResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _ledBrightnessResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _ledBrightnessResolver is null");
            return false;
        }

        public bool Delete(LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                // A null item is accepted as a no-op that returns true.
                if (item != null && !_ledBrightnessResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _ledBrightnessResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _ledBrightnessResolver is null");
            return false;
        }

        /// <summary>
        /// Rename and Duplicate ignore this result, but a failure is still logged here.
        /// </summary>
        public bool Get(ref LedBrightness item)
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
            _logger.Error("data _ledBrightnessResolver is null");
            return false;
        }

        public bool Set(LedBrightness item)
        {
            if (_ledBrightnessResolver != null)
            {
                // A null item is skipped and reported as success.
                if (item != null && !_ledBrightnessResolver.Set(item))
                {
                    _logger.Error($"Failed to set using data _ledBrightnessResolver: {item}");
                    return false;
                }
                return true;
            }
            _logger.Error("data _ledBrightnessResolver is null");
            return false;
        }

        public bool Add(ref Mappings item)
        {
            if (_mappingResolver != null)
            {
                // Add(ref Profile) and Import call this for each new profile's mapping record.
                if (!_mappingResolver.Add(ref item))
                {
                    _logger.Error("Failed to add using data _mappingResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _mappingResolver is null");
            return false;
        }

        public bool Delete(Mappings item)
        {
            if (_mappingResolver != null)
            {
                // A null item is accepted as success, as in the other Delete methods.
                if (item != null && !_mappingResolver.Delete(item))
                {
                    _logger.Error("Failed to delete using data _mappingResolver");
                    return false;
                }
                return true;
            }
            _logger.Error("data _mappingResolver is null");
            return false;
        }

        public bool Get(ref Mappings item)
        {
            // The checker and the default-mappings resolver are required, so mappings are never
            // returned unvalidated.
            if (_mappingResolver != null && _defaultMappingsResolver != null && _checker != null)
            {
                // Device is read from item before the Get call below, so a null item throws here.
                Contract.DefaultMappingsLib.DefaultMappings defaultMappings = new Contract.DefaultMappingsLib.DefaultMappings { Device = item.Device };
                // Both lookups must succeed; the default mappings are those of the same device.
                if (!_mappingResolver.Get(ref item) || !_defaultMappingsResolver.Get(ref defaultMappings))
                {
                    _logger.Error("Failed to get using data _mappingResolver");
                    return false;
                }
                List<Mapping> mappingList = item.MappingList;
                // ValidateMappings returns false when it had to repair the list. The repaired list
                // is written back and persisted, while the caller still receives true.
                if (!_checker.ValidateMappings(item.Device, ref mappingList, defaultMappings.MappingList))
                {
                    item.MappingList = mappingList;
                    // A failed save is only logged; the caller still gets the repaired list
                    // through the ref.
                    if (!Set(item))
                        _logger.Error("Failed to save mappings to storage.");
                }

                return true;
            }
            _logger.Error("data _mappingResolver is null");
            return false;
        }

        public bool Set(Mappings item)
        {
            if (_mappingResolver != null)
            {
                // Get(ref Mappings) and MappingsChanged call this to store a repaired list.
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

        /// <summary>
        /// A MappingState goes to the mappings resolver under the same null rules as Set(Mappings).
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

        /// <summary>
        /// Same check as Get, but it returns true only when validation changed the mappings. When
        /// nothing changed, or on a failure, it returns false, so the two cases cannot be told
        /// apart from the result alone.
        /// </summary>
        public bool MappingsChanged(ref Mappings item)
        {
            // Needs the same three objects as Get(ref Mappings).
            if (_mappingResolver != null && _defaultMappingsResolver != null && _checker != null)
            {
                // item.Device is read before the resolver fills item, so a null item throws here
                // as well.
                Contract.DefaultMappingsLib.DefaultMappings defaultMappings = new Contract.DefaultMappingsLib.DefaultMappings { Device = item.Device };
                if (!_mappingResolver.Get(ref item) || !_defaultMappingsResolver.Get(ref defaultMappings))
                {
                    _logger.Error("Failed to get using data _mappingResolver");
                    return false;
                }
                List<Mapping> mappingList = item.MappingList;
                if (!_checker.ValidateMappings(item.Device, ref mappingList, defaultMappings.MappingList))
                {
                    item.MappingList = mappingList;
                    if (!Set(item))
                        _logger.Error("Failed to save mappings to storage.");
                    // The repaired list is handed back through the ref even when saving it failed.
                    return true;
                }
                // The mappings were already valid, so nothing was written.
                return false;
            }
            _logger.Error("data _mappingResolver is null");
            return false;
        }
    }
}
