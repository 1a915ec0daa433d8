/*
 * Exposes a mapping feature, reached through Module1 calls, to managed code. CMapCtrlM allocates
 * and owns one unmanaged control block and frees it on Dispose. CMappingInit forwards start-up and
 * shut-down of the feature. MappingBase turns device add and remove events into feature calls
 * through a short-lived device wrapper, switches between driver and firmware mode, and offers
 * subclasses thin helpers that pass a device pointer plus one setting straight through and return
 * the feature's success flag.
 */
using System;
using Common.DeviceCallbacks;
using Common.DeviceDetection;
using Contract.Common;
using System.Runtime.InteropServices;
using RSy3_ManagedCommon;
using Common.MacroLib;

namespace MappingBaseM
{
    /// <summary>
    /// Release runs only from Dispose(true), so the control block is freed only when Dispose is
    /// called.
    /// </summary>
    public class CMapCtrlM : IDisposable
    {
        /// <summary>
        /// Points to the 16-byte control block; it is set in the constructor and becomes null once
        /// Release has run.
        /// </summary>
        private unsafe sRSy3_MapCtrl* m_pCtrl;

        public unsafe CMapCtrlM()
        {
            // The native control block, value-initialised; Release frees it with the same 16 bytes.
            sRSy3_MapCtrl* pRSy3_MapCtrl = (sRSy3_MapCtrl*)Module1.@new(16u);
            *pRSy3_MapCtrl = new sRSy3_MapCtrl();
            this.m_pCtrl = pRSy3_MapCtrl;
        }

        private unsafe void Release()
        {
            sRSy3_MapCtrl* pRSy3_MapCtrl = this.m_pCtrl;
            if (pRSy3_MapCtrl != null)
            {
                Module1.delete(pRSy3_MapCtrl, 16u);
            }
            // The pointer is cleared after freeing so a second Dispose or Release call sees null and
            // does not free the same block twice.
            this.m_pCtrl = null;
        }

        /// <summary>
        /// Hands out the raw pointer without passing ownership; after Dispose it returns null, so
        /// callers must not hold it past the object's lifetime.
        /// </summary>
        public unsafe sRSy3_MapCtrl* MapCtrl()
        {
            return this.m_pCtrl;
        }

        /// <summary>
        /// With disposing false nothing is released, so the control block is not freed on that
        /// path.
        /// </summary>
        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.Release();
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Static pass-throughs; each returns the feature's own success flag unchanged.
    /// </summary>
    public class CMappingInit
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Init()
        {
            return Module1.Feature_Init();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DeInit()
        {
            return Module1.Feature_DeInit();
        }
    }

    public abstract class MappingBase : IDisposable
    {
        protected IMacroCallback m_pIWsCbMacro;
        protected IGUIDCallback m_pIWsCbGUID;
        protected IKeymapSwitchCallback m_pIWsCbKMSwitch;
        protected IBrightnessCallback m_pIWsCbLed;
        protected IWindowsCommandCallback m_pIWsCbCmd;
        protected IInterDeviceCallback m_pIWsCbID;
        protected IProfileCallback m_pIWsCbProfile;
        protected MacroEventDictionary m_pWsMacroEvents;

        private void Release()
        {
        }

        /// <summary>
        /// A temporary wrapper is built from args.Device so that its device-instance pointer can be
        /// passed to the feature. The finally block disposes it even if the call throws, and the
        /// null check covers a constructor that throws before the assignment.
        /// </summary>
        public virtual unsafe void DeviceAdded(DeviceDetection_EventArgs args)
        {
            CDeviceInstM pDevInst = null;
            try
            {
                pDevInst = new CDeviceInstM(args.Device);
                Module1.Feature_AddDevice((sDeviceInst*)pDevInst.DeviceInst());
            }
            finally
            {
                if (pDevInst != null)
                    pDevInst.Dispose();
            }
        }

        /// <summary>
        /// Mirrors DeviceAdded: a fresh wrapper is built from the event's device rather than
        /// reusing one from the add event.
        /// </summary>
        public virtual unsafe void DeviceRemoved(DeviceDetection_EventArgs args)
        {
            CDeviceInstM pDevInst = null;
            try
            {
                pDevInst = new CDeviceInstM(args.Device);
                Module1.Feature_RemoveDevice((sDeviceInst*)pDevInst.DeviceInst());
            }
            finally
            {
                if (pDevInst != null)
                    pDevInst.Dispose();
            }
        }

        /// <summary>
        /// pDevice is not used; the mode is one feature-wide flag, set to true here and to false in
        /// FirmwareModeSet.
        /// </summary>
        public virtual void DriverModeSet(Device pDevice)
        {
            Module1.Feature_SetDriverMode(true);
        }

        public virtual void FirmwareModeSet(Device pDevice)
        {
            Module1.Feature_SetDriverMode(false);
        }

        /// <summary>
        /// Whatever Module1 returns is cast to int.
        /// </summary>
        protected int GetModulePid()
        {
            return (int)Module1.Feature_GetModulePid();
        }

        /// <summary>
        /// This helper and the ones below pass their arguments to the matching Module1 call
        /// unchanged and return its success result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool ClearMappingCache(sDeviceInst *pDevInst)
        {
            return Module1.Mapping_ClearMappingCache(pDevInst);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected bool SetMappingEnabled(sDeviceInst* pDevInst, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            return Module1.Mapping_SetEnabled(pDevInst, bEnabled);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected bool SetKeymaps(sDeviceInst* pDevInst, sKeymapInfo* pKeymaps, uint KeymapsCount)
        {
            return Module1.Mapping_SetKeymapList(pDevInst, pKeymaps, KeymapsCount);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected bool SetDPadMode(sDeviceInst* pDevInst, sKeymapInfo* rKMInfo, eDPadMode DPadMode)
        {
            return Module1.Mapping_SetDPadMode(pDevInst, rKMInfo, DPadMode);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected bool SetMappingFunctionLock(sDeviceInst* pDevInst, 
            [MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            return Module1.Mapping_SetFunctionLock(pDevInst, bEnabled);
        }

        /// <summary>
        /// The actuation point is a byte, so the value range is 0 to 255, and it is forwarded
        /// without any range check.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected bool SetGlobalActuationPoint(sDeviceInst* pDevInst, byte ActuationPt)
        {
            return Module1.Mapping_SetAnalogGlobalActuationPoint(pDevInst, ActuationPt);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected bool SetGlobalSecondaryActuationPoint(sDeviceInst* pDevInst, byte ActuationPt)
        {
            return Module1.Mapping_SetAnalogGlobalSecondaryActuationPoint(pDevInst, ActuationPt);
        }

        /// <summary>
        /// Always passes false as the first argument to Feature_LogMessage.
        /// </summary>
        unsafe protected void LogMessage(sbyte* FnName, sbyte* Msg)
        {
            Module1.Feature_LogMessage(false, FnName, Msg);
        }


        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.Release();
        }
        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization, the usual dispose pattern.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
