/*
 * Supplies default mappings for Canvas devices (Product_ID 0x306) from the panels that device
 * detection currently reports. Get replaces the item's mapping list with one default entry per
 * panel. Each entry has custom input, is not hypershift, has no mapping group and carries the
 * panel's ID. For example, a controller reporting three panels yields three entries.
 */
using System;
using System.Reflection;
using Common.Internal;
using Common.Storage;
using Common.Storage.Basic;
using Contract.NanoleafLib;
using Contract.DefaultMappingsLib;
using Resolver.Storage.DefaultMappingsLib;

namespace NanoleafLib.Storage
{
    public class NanoCanvasDefaultMappingsDataResolver : DefaultMappingsResolver
    {
        private readonly INanoDeviceDetection _nanoDetection;

        public NanoCanvasDefaultMappingsDataResolver(ITextLogger logger, IServerWriter writer, ILocalWriter reader, Utility util, INanoDeviceDetection nanoDetection)
            : base(logger, writer, reader, util)
        {
            _nanoDetection = nanoDetection;
            Id = 0x306; // Canvas PID
        }

        /// <summary>
        /// Returns true only when the item matches Id and a controller with at least one panel is
        /// found. Otherwise the item is left untouched and false is returned. Any exception is
        /// logged and also yields false.
        /// </summary>
        public override bool Get(ref DefaultMappings item)
        {
            bool result = false;

            try
            {
                if (item == null || (item.Device.Product_ID != Id))
                    return result;
                
                uint pid = item.Device.Product_ID;
                Contract.NanoleafLib.Controller controller;
                if (string.IsNullOrEmpty(pid.ToString()) == false && _nanoDetection.GetController(out controller) && controller != null && controller.Panels.Count > 0)
                {
                    item.MappingList.Clear();
                    foreach (var panel in controller.Panels)
                    {
                        var m = new Contract.MappingsLib.Mapping();
                        m.IsHyperShift = false;
                        m.InputType = Contract.MappingsLib.InputType.Custom;
                        m.IDInput.ID = panel.ID;
                        m.MappingGroup = Contract.MappingsLib.MappingGroup.None;
                        item.MappingList.Add(m);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}");
                return false;
            }

            return result;
        }
    }
}
