/*
 * Defines the status codes, the detection contract and the event payload used to find, pair and
 * watch a controller. NanoleafStatus has two numbered blocks. The first runs in sequence from -1
 * to 23 and ends at the LAST alias; the second counts up from 100. Both events of the interface
 * share the OnNanoleafStatusChanged delegate, whose argument carries one read-only NanoleafStatus.
 * The two StatusChanged methods take that same enum.
 */
using System;
using Contract.Common;

namespace Contract.NanoleafLib
{
    /// <summary>
    /// Members without an explicit value count up from the one before: DONE_NO_CONTROLLER_FOUND is
    /// 1 and INVALID_FW_VERSION is 23. Inserting a member inside this block shifts the number of
    /// every member after it, LAST included.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum NanoleafStatus
    {
        /// <summary>
        /// Invalid is the only negative value, one below RESERVED's 0.
        /// </summary>
        [System.Runtime.Serialization.EnumMember()]
        Invalid = -1,
        [System.Runtime.Serialization.EnumMember()]
        RESERVED = 0,
        [System.Runtime.Serialization.EnumMember()]
        DONE_NO_CONTROLLER_FOUND,
        [System.Runtime.Serialization.EnumMember()]
        DONE_CONTROLLER_FOUND,
        [System.Runtime.Serialization.EnumMember()]
        DONE_RESET,
        [System.Runtime.Serialization.EnumMember()]
        DONE_ABORTED,
        [System.Runtime.Serialization.EnumMember()]
        DONE_GET_PANEL_LIST,
        [System.Runtime.Serialization.EnumMember()]
        PRESS_PUSH_LINK,
        [System.Runtime.Serialization.EnumMember()]
        PAIRED,
        [System.Runtime.Serialization.EnumMember()]
        DONE_COMPLETED,
        [System.Runtime.Serialization.EnumMember()]
        AUTHORIZING_FAILED,
        [System.Runtime.Serialization.EnumMember()]
        INTERNAL_ERROR,
        [System.Runtime.Serialization.EnumMember()]
        DISCOVER_NEEDED,
        [System.Runtime.Serialization.EnumMember()]
        AUTHORIZATION_NEEDED,
        [System.Runtime.Serialization.EnumMember()]
        API_TIMEOUT,
        [System.Runtime.Serialization.EnumMember()]
        CONTROLLER_DISCOVERED,
        [System.Runtime.Serialization.EnumMember()]
        PANEL_CHANGED,
        [System.Runtime.Serialization.EnumMember()]
        NOTIFICATION_LAYOUT,
        [System.Runtime.Serialization.EnumMember()]
        NOTIFICATION_EFFECT,
        [System.Runtime.Serialization.EnumMember()]
        NOTIFICATION_POWER_ON,
        [System.Runtime.Serialization.EnumMember()]
        NOTIFICATION_POWER_OFF,
        [System.Runtime.Serialization.EnumMember()]
        CONTROLLER_ALIVE,
        [System.Runtime.Serialization.EnumMember()]
        CONTROLLER_DISCONNECTED,
        [System.Runtime.Serialization.EnumMember()]
        NETWORK_DISCONNECTED,
        /// <summary>
        /// INVALID_FW_VERSION shares the value 23 with LAST, so converting 23 back to text through
        /// Enum.ToString can yield either name.
        /// </summary>
        [System.Runtime.Serialization.EnumMember()]
        INVALID_FW_VERSION,
        /// <summary>
        /// LAST is an alias of INVALID_FW_VERSION's value and marks the end of the range.
        /// </summary>
        [System.Runtime.Serialization.EnumMember()]
        LAST = INVALID_FW_VERSION,
        /// <summary>
        /// Statuses of the controller's lifecycle (NanoleafStatusChanged) and of the UI
        /// (NanoleafStatusChangedSR), each with a value of its own from 100 on.
        /// </summary>
        [System.Runtime.Serialization.EnumMember()]
        NoStatus = 100,
        /// <summary>
        /// Counting restarts from NoStatus's explicit 100, so Created is 101 and PIN_CHANGED is
        /// 102, up to ChromaCustomOn at 120. All of these lie above LAST.
        /// </summary>
        [System.Runtime.Serialization.EnumMember()]
        Created,
        [System.Runtime.Serialization.EnumMember()]
        PIN_CHANGED,
        [System.Runtime.Serialization.EnumMember()]
        Busy,
        [System.Runtime.Serialization.EnumMember()]
        Off,
        [System.Runtime.Serialization.EnumMember()]
        On,
        [System.Runtime.Serialization.EnumMember()]
        Unpaired,
        [System.Runtime.Serialization.EnumMember()]
        Deleted,
        [System.Runtime.Serialization.EnumMember()]
        NotPairing,
        [System.Runtime.Serialization.EnumMember()]
        Connected,
        [System.Runtime.Serialization.EnumMember()]
        ConnectError,
        [System.Runtime.Serialization.EnumMember()]
        Disconnected,
        [System.Runtime.Serialization.EnumMember()]
        PairSuccess,
        [System.Runtime.Serialization.EnumMember()]
        Pairing,
        [System.Runtime.Serialization.EnumMember()]
        ResetDone,
        [System.Runtime.Serialization.EnumMember()]
        PairFailed,
        [System.Runtime.Serialization.EnumMember()]
        ResetError,
        [System.Runtime.Serialization.EnumMember()]
        Incompatible,
        [System.Runtime.Serialization.EnumMember()]
        ControllerLimited,
        [System.Runtime.Serialization.EnumMember()]
        ChromaCustomNotOn,
        [System.Runtime.Serialization.EnumMember()]
        ChromaCustomOn,
    }

    /// <summary>
    /// Every operation that returns a value reports a bool. GetControllerFilePath and GetController
    /// hand their actual result back through an out parameter.
    /// </summary>
    public interface INanoDeviceDetection
    {
        event OnNanoleafStatusChanged NanoleafStatusChanged;
        event OnNanoleafStatusChanged NanoleafStatusChangedSR;

        bool Start();
        bool Stop();

        bool DiscoverControllers();
        bool PairController();
        bool PairController(string ipAddress);
        bool UnPairController();
        bool Abort();
        bool Finish();

        bool GetControllerStatus();
        bool GetControllerFilePath(out string path);
        bool GetController(out Controller controller);

        void StatusChanged(NanoleafStatus status);
        void StatusChangedSR(NanoleafStatus status);

        /// <summary>
        /// Device is declared in Contract.Common, which is why that namespace is imported.
        /// </summary>
        Device GetRawDevice();
        UInt32 GetConnectedControllerCount();
        NanoleafStatus GetNanoleafStatus();
    }

    /// <summary>
    /// Both events of INanoDeviceDetection use this delegate, so one handler method can subscribe
    /// to either.
    /// </summary>
    public delegate void OnNanoleafStatusChanged(NanoleafDeviceDetection_EventArgs args);
    public class NanoleafDeviceDetection_EventArgs : EventArgs
    {
        /// <summary>
        /// The private setter means the status is fixed by the constructor, and handlers receiving
        /// the args cannot change it.
        /// </summary>
        public NanoleafStatus Status
        {
            get;
            private set;
        }

        public NanoleafDeviceDetection_EventArgs(NanoleafStatus status)
        {
            Status = status;
        }
    }
}
