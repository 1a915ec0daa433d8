/*
 * Stores and loads mappings for Canvas devices (Product_ID 0x306), building one default mapping
 * per panel reported by device detection. Get first looks in the base class's in-memory store by
 * profile id, then reads through the writer. If both find nothing, it falls back to Add, which
 * creates the panel defaults, writes them and caches them. After any successful load, Get
 * reconciles the list with the current panels, so a panel with no normal mapping gains one.
 * GetProfileId fills in a missing profile id and name from the profile resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Internal;
using Common.ProfileLib;
using Common.IxtelinCentral.Accounts;
using Common.Storage;
using Common.Storage.Basic;
using Contract.NanoleafLib;
using Contract.Common;
using Contract.MappingsLib;
using Resolver.Storage.MappingsLib;

namespace NanoleafLib.Storage
{
    public class NanoCanvasMappingsDataResolver : MappingsDataResolver
    {
        private readonly INanoDeviceDetection _nanoDetection;

        public NanoCanvasMappingsDataResolver(ITextLogger logger, IServerWriter writer, ILocalWriter reader, Utility util,
            IEnumerable<IDataProfileResolver> profiles, IAccounts accounts, INanoDeviceDetection nanoDetection)
            : base(logger, writer, reader, util, profiles, accounts)
        {
            _nanoDetection = nanoDetection;
            Id = 0x306; // Canvas PID
        }

        /// <summary>
        /// Unlike the default-mappings resolver, Add appends panel entries to whatever the list
        /// already holds instead of clearing it first. The item is written under the feature
        /// storage path for its profile, keyed by feature id, and is cached in the base store only
        /// if that write succeeds.
        /// </summary>
        public override bool Add(ref Contract.MappingsLib.Mappings item)
        {
            bool result = false;

            try
            {
                if (item == null || (item.Device.Product_ID != Id))
                    return result;

                if (string.IsNullOrEmpty(item.Device.Product_ID.ToString()) == false)
                {
                    Profile prof = item.Profile;
                    Contract.NanoleafLib.Controller controller;
                    if (_nanoDetection.GetController(out controller) && controller != null && controller.Panels.Count > 0)
                    {
                        foreach (var panel in controller.Panels)
                        {
                            var m = new Mapping();
                            m.IsHyperShift = false;
                            m.InputType = InputType.Custom;
                            m.IDInput.ID = panel.ID;
                            m.MappingGroup = MappingGroup.None;
                            item.MappingList.Add(m);
                        }

                        // A profile without an id is resolved first, because both the storage path
                        // and the cache key use the profile id.
                        if (prof == null || prof.ProfileId.Equals(Guid.Empty))
                        {
                            GetProfileId(ref prof);
                        }

                        result = _writer.Write(_util.GetFeatureStoragePath(item, prof.ProfileId.ToString()), item.Feature.Id.ToString(), item);
                        if (result == true)
                        {
                            base.Add(prof.ProfileId, item);
                        }

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}");
                return false;
            }

            return result;
        }

        /// <summary>
        /// Fails with an "Invalid data." log when the item is not a Canvas item, the writer is
        /// missing, or no controller with panels is found. Exceptions are logged and return false.
        /// </summary>
        public override bool Get(ref Contract.MappingsLib.Mappings item)
        {
            bool result = false;

            try
            {
                if (item != null && item.Device != null && (item.Device.Product_ID == Id))
                {
                    if (string.IsNullOrEmpty(item.Device.Product_ID.ToString()) == false && (_writer != null))
                    {
                        Contract.NanoleafLib.Controller controller;
                        if (!_nanoDetection.GetController(out controller) || controller == null || controller.Panels.Count <= 0)
                        {
                            _logger.Error($"{MethodBase.GetCurrentMethod().Name}: Invalid data.");
                            return false;
                        }

                        Profile prof = item.Profile;
                        // The item's device is copied onto the profile so it can be put back on
                        // the item after the storage read, which fills the item through ref.
                        prof.Device = item.Device;
                        if (item.Profile.ProfileId == Guid.Empty)
                        {
                            GetProfileId(ref prof);
                        }

                        Mappings dataifexists;
                        // A cached entry is used only if it holds at least one mapping. An empty
                        // cached list falls through to the storage read.
                        if (Get(prof.ProfileId, out dataifexists) && dataifexists.MappingList.Count > 0)
                        {
                            item.MappingList.Clear();
                            item.MappingList.AddRange(dataifexists.MappingList);
                            result = true;
                        }
                        else
                        {
                            result = _writer.Read(_util.GetFeatureStoragePath(item, prof.ProfileId.ToString()), item.Feature.Id.ToString(), ref item);
                            item.Profile = prof;
                            item.Device = prof.Device;
                            if (result == false)
                            {
                                // With nothing stored yet, Add builds the panel defaults and saves
                                // them, and then the profile and device are set on the item again.
                                result = Add(ref item);
                                if (result)
                                {
                                    item.Profile = prof;
                                    item.Device = prof.Device;
                                }
                                else
                                {
                                    _logger.Error($"Failed to add default profile for {item.Feature.Name}.");
                                }
                            }
                            if (result == true)
                            {
                                // A storage hit or a newly added item is cached under its profile
                                // id, so the next Get takes the in-memory path.
                                base.Add(item.Profile.ProfileId, item);
                            }
                        }

                        if (result == true)
                        {
                            // Each panel may hold at most a normal and a hypershift mapping. With
                            // more than two, all of that panel's mappings are dropped (the count
                            // follows); if it then has no normal mapping, a fresh default is added.
                            // Example: 3 entries become 0, then 1.
                            foreach (var panel in controller.Panels.ToList())
                            {
                                var count = item.MappingList.Count(x => x.IDInput.ID.Equals(panel.ID));
                                if (count > 2)
                                {
                                    count -= item.MappingList.RemoveAll(x => x.IDInput.ID.Equals(panel.ID));
                                }
                                // A panel with exactly two entries keeps them even when both are
                                // hypershift, because count < 2 fails. A panel with one hypershift
                                // entry gets a normal one added, ending with two.
                                if (count < 2 && (item.MappingList.Any(x => x.IDInput.ID.Equals(panel.ID) && !x.IsHyperShift)) == false)
                                {
                                    var m = new Mapping();
                                    m.IsHyperShift = false;
                                    m.InputType = InputType.Custom;
                                    m.IDInput.ID = panel.ID;
                                    m.MappingGroup = MappingGroup.None;
                                    item.MappingList.Add(m);
                                }
                            }
                        }

                        return result;
                    }
                }
                
                _logger.Error($"{MethodBase.GetCurrentMethod().Name}: Invalid data.");
            }
            catch (Exception ex)
            {
                _logger.Error($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}");
                return false;
            }

            return result;
        }

        /// <summary>
        /// Looks up the profile through the base class's profile resolver and copies its id and
        /// name back onto the caller's profile. Returns false when there is no resolver. Otherwise
        /// it returns true only when the name is non-empty, whether or not the lookup succeeded.
        /// </summary>
        private bool GetProfileId(ref Profile item)
        {
            try
            {
                if (_profile == null)
                    return false;

                Profile tempprof = item;

                if (_profile.Get(ref tempprof))
                {
                    item.ProfileId = tempprof.ProfileId;
                    item.Name = tempprof.Name;
                }

                return item.Name.Length > 0;
            }
            catch(Exception ex)
            {
                _logger.Error($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}");
                return false;
            }
        }
    }
}
