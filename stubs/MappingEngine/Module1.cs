// Stand-in for the native half of MappingBaseM (the engine behind Module1) and for the host's RSy3_ManagedCommon.CDeviceInstM.
// A plain engine: it keeps what it is told so that a module's calls can be read back.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Contract.Common;

public struct sRSy3_MapCtrl
{
    public long Reserved0;
    public long Reserved1;
}

public struct sDeviceInst
{
    public uint Product_ID;
    public uint Edition_ID;
    public long Handle;
}

public struct sKeymapInfo
{
    public uint Key;
    public uint Function;
}

public enum eDPadMode { Default, Keys, Mouse }

public static unsafe class Module1
{
    public static bool Initialized;
    public static bool DriverMode;
    public static int ModulePid;
    public static readonly List<sDeviceInst> Devices = new List<sDeviceInst>();
    public static readonly List<(bool Error, string FnName, string Msg)> Log = new List<(bool, string, string)>();
    public static readonly Dictionary<long, bool> MappingEnabled = new Dictionary<long, bool>();
    public static readonly Dictionary<long, bool> FunctionLock = new Dictionary<long, bool>();
    public static readonly Dictionary<long, sKeymapInfo[]> Keymaps = new Dictionary<long, sKeymapInfo[]>();
    public static readonly Dictionary<long, (sKeymapInfo Keymap, eDPadMode Mode)> DPadModes = new Dictionary<long, (sKeymapInfo, eDPadMode)>();
    public static readonly Dictionary<long, byte> ActuationPoints = new Dictionary<long, byte>();
    public static readonly Dictionary<long, byte> SecondaryActuationPoints = new Dictionary<long, byte>();
    public static readonly Dictionary<IntPtr, uint> Blocks = new Dictionary<IntPtr, uint>();

    public static void* @new(uint size)
    {
        IntPtr p = Marshal.AllocHGlobal((int)size);
        Blocks[p] = size;
        return (void*)p;
    }

    public static void delete(void* p, uint size)
    {
        if (!Blocks.TryGetValue((IntPtr)p, out uint held) || held != size)
            throw new InvalidOperationException("delete of a block the engine does not hold at this size");
        Blocks.Remove((IntPtr)p);
        Marshal.FreeHGlobal((IntPtr)p);
    }

    public static bool Feature_Init() => Initialized = true;
    public static bool Feature_DeInit() { Initialized = false; return true; }
    public static void Feature_AddDevice(sDeviceInst* dev) => Devices.Add(*dev);
    public static void Feature_RemoveDevice(sDeviceInst* dev) => Devices.RemoveAll(d => d.Handle == dev->Handle);
    public static void Feature_SetDriverMode(bool driver) => DriverMode = driver;
    public static uint Feature_GetModulePid() => (uint)ModulePid;
    public static void Feature_LogMessage(bool error, sbyte* fn, sbyte* msg) => Log.Add((error, new string(fn), new string(msg)));
    public static bool Mapping_ClearMappingCache(sDeviceInst* dev) => Keymaps.Remove(dev->Handle);
    public static bool Mapping_SetEnabled(sDeviceInst* dev, bool enabled) { MappingEnabled[dev->Handle] = enabled; return true; }
    public static bool Mapping_SetFunctionLock(sDeviceInst* dev, bool enabled) { FunctionLock[dev->Handle] = enabled; return true; }

    public static bool Mapping_SetKeymapList(sDeviceInst* dev, sKeymapInfo* keymaps, uint count)
    {
        var list = new sKeymapInfo[count];
        for (int i = 0; i < count; i++)
            list[i] = keymaps[i];
        Keymaps[dev->Handle] = list;
        return true;
    }

    public static bool Mapping_SetDPadMode(sDeviceInst* dev, sKeymapInfo* keymap, eDPadMode mode) { DPadModes[dev->Handle] = (*keymap, mode); return true; }
    public static bool Mapping_SetAnalogGlobalActuationPoint(sDeviceInst* dev, byte point) { ActuationPoints[dev->Handle] = point; return true; }
    public static bool Mapping_SetAnalogGlobalSecondaryActuationPoint(sDeviceInst* dev, byte point) { SecondaryActuationPoints[dev->Handle] = point; return true; }
}

namespace RSy3_ManagedCommon
{
    /// <summary>A native copy of a device, freed on Dispose.</summary>
    public unsafe class CDeviceInstM : IDisposable
    {
        private sDeviceInst* _inst;

        public CDeviceInstM(Device device)
        {
            _inst = (sDeviceInst*)Module1.@new((uint)sizeof(sDeviceInst));
            *_inst = new sDeviceInst { Product_ID = device.Product_ID, Edition_ID = device.Edition_ID, Handle = device.Handle };
        }

        public void* DeviceInst() => _inst;

        public void Dispose()
        {
            if (_inst != null)
                Module1.delete(_inst, (uint)sizeof(sDeviceInst));
            _inst = null;
        }
    }
}
