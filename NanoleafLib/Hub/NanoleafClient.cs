/*
 * Represents one hub connection by passing its connection id to HubClient.
 */
using Common.Internal;

namespace NanoleafLib.Hub
{
    public class NanoleafClient : HubClient
    {
        public NanoleafClient(string connectionid)
            : base(connectionid)
        {

        }
    }
}
