/*
 * Declares a manager contract: two lighting switches, panel listing, connecting a controller, and
 * removing the module or device.
 */
using System.Collections.Generic;

namespace Contract.NanoleafLib
{
    public interface INanoManager
    {
        bool IsControllerLightingEnabled { set; get; }
        void RemoveNanoleafModule(bool bDeleteConfig = true);
        bool SynapseLighting { set; get; }
        List<Panel> GetPanels();
        void ConnectController(bool lighting, bool settings);
        void RemoveNanoleafDevice();
    }
}
