/*
 * Deletes the stored device folders for each Nanoleaf product id in PIDS and reports the outcome.
 */
using System;
using Common.Internal;
using Contract.Common;
using Contract.NanoleafLib;
using Common.Storage;

namespace NanoleafLib.Storage
{
    /// <summary>
    /// Implementations of Nanoleaf Storage Interfaces
    /// </summary>
    public class NanoleafDataResolver : INanoStorage
    {
        private readonly ITextLogger _logger;
        private readonly Utility _util;
        private readonly IServerWriter _server;

        /// <summary>
        /// Product ids whose device storage folders DeleteAll clears, in this order.
        /// </summary>
        static public uint[] PIDS = { 0x303, 0x306 };

        public NanoleafDataResolver(ITextLogger logger, Utility util, IServerWriter server)
        {
            _logger = logger;
            _util = util;
            _server = server;
        }

        /// <summary>
        /// Delete all storage device information
        /// </summary>
        public bool DeleteAll()
        {
            bool result = false;

            try
            {
                foreach (var pid in PIDS)
                {
                    var storagepath = _util?.GetDeviceStoragePath(new Device() { Product_ID = pid });
                    // The folder is deleted only when its path contains the pid in decimal; for
                    // example, 0x306 gives "774". Otherwise that pid is skipped.
                    if (storagepath.Contains(pid.ToString()))
                    {
                        // result is overwritten on each deletion, so the return value reflects
                        // only the last folder deleted. If no path matches, it stays false.
                        result = _server.DeleteFolder(storagepath);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"DeleteAll: Exception occured {ex.Message}");
                return false;
            }

            return result;
        }
    }
}
