namespace NanoleafLib.Hub
{
    /// <summary>
    /// Keeps the hub's connected clients; the hub reports each connection change here.
    /// </summary>
    public interface INanoleafHubManager
    {
        void OnConnected(string connectionid);
        void OnDisconnected(bool stopCalled, string connectionid);
        void OnReconnected(string connectionid);
    }
}
