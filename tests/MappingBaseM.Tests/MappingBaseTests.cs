/*
 * Checks that MappingBase and its helper types pass each call through to the static engine state
 * in Module1. The calls covered are init and de-init, the 16-byte block behind a map control,
 * device add and remove, driver or firmware mode, and the per-device mapping setters. Each case
 * acts through the protected members this class inherits, then reads what Module1 recorded, keyed
 * by device handle or block pointer. Because that state is static and shared, the cases use
 * distinct handles (4711, 1, 99) and compare block counts with a count taken before acting, so
 * entries left by other cases do not change the outcome.
 */
using System;
using Common.DeviceDetection;
using Contract.Common;
using MappingBaseM;
using RSy3_ManagedCommon;
using Xunit;

namespace MappingBaseM.Tests
{
    // The test class is itself a device module: it derives from MappingBase to reach the protected members.
    // The engine stand-in is static, so all cases stay in this one (sequential) class.
    public unsafe class MappingBaseTests : MappingBase
    {
        /// <summary>
        /// Fixed product and edition IDs with a caller-chosen handle; the handle is the key the
        /// asserts use to read Module1's per-device tables.
        /// </summary>
        private static DeviceDetection_EventArgs Args(long handle) =>
            new DeviceDetection_EventArgs(new Device { Product_ID = 0x306, Edition_ID = 1, Handle = handle });

        [Fact]
        public void InitAndDeInitSwitchTheEngine()
        {
            Assert.True(CMappingInit.Init());
            // Init and DeInit run as a pair, so the static Initialized flag ends the case false.
            Assert.True(Module1.Initialized);
            Assert.True(CMappingInit.DeInit());
            Assert.False(Module1.Initialized);
        }

        [Fact]
        public void MapCtrlHoldsA16ByteBlockThatDisposeFreesOnce()
        {
            var ctrl = new CMapCtrlM();
            var p = (IntPtr)ctrl.MapCtrl();
            Assert.NotEqual(IntPtr.Zero, p);
            // Blocks maps each live block pointer to its size, so this entry proves one 16-byte
            // allocation was made for the control.
            Assert.Equal(16u, Module1.Blocks[p]);

            ctrl.Dispose();
            // After Dispose the control hands out a null pointer and the block's entry is gone.
            Assert.True(ctrl.MapCtrl() == null);
            Assert.False(Module1.Blocks.ContainsKey(p));
            ctrl.Dispose(); // the engine throws on a second delete of the same block
        }

        [Fact]
        public void DeviceAddedAndRemovedHandTheDeviceToTheEngineAndFreeTheCopy()
        {
            // The count must match after each call, so any block made to hand the Device over has
            // been released by the time DeviceAdded or DeviceRemoved returns.
            int blocks = Module1.Blocks.Count;

            DeviceAdded(Args(4711));
            // The handle filter tolerates devices other cases left in the shared list, while still
            // requiring exactly one entry for 4711.
            var added = Assert.Single(Module1.Devices, d => d.Handle == 4711);
            Assert.Equal(0x306u, added.Product_ID);
            Assert.Equal(1u, added.Edition_ID);
            Assert.Equal(blocks, Module1.Blocks.Count);

            DeviceRemoved(Args(4711));
            Assert.DoesNotContain(Module1.Devices, d => d.Handle == 4711);
            Assert.Equal(blocks, Module1.Blocks.Count);
        }

        [Fact]
        public void DriverAndFirmwareModeSetTheEngineMode()
        {
            var device = Args(1).Device;
            // The setters take a device, but the asserts read one global DriverMode flag rather
            // than a per-handle entry.
            DriverModeSet(device);
            Assert.True(Module1.DriverMode);
            FirmwareModeSet(device);
            Assert.False(Module1.DriverMode);
        }

        [Fact]
        public void MappingSettersReachTheEngineForTheirDevice()
        {
            using (var inst = new CDeviceInstM(Args(99).Device))
            {
                var dev = (sDeviceInst*)inst.DeviceInst();
                // stackalloc keeps both entries at fixed addresses, so keys and &keys[1] stay
                // valid as raw pointers without pinning.
                sKeymapInfo* keys = stackalloc sKeymapInfo[2];
                keys[0] = new sKeymapInfo { Key = 1, Function = 10 };
                keys[1] = new sKeymapInfo { Key = 2, Function = 20 };

                Assert.True(SetKeymaps(dev, keys, 2));
                // Keymaps[99] holds the entries by value and in call order; ClearMappingCache then
                // removes the device's whole entry rather than emptying it.
                Assert.Equal(new[] { keys[0], keys[1] }, Module1.Keymaps[99]);
                Assert.True(ClearMappingCache(dev));
                Assert.False(Module1.Keymaps.ContainsKey(99));

                Assert.True(SetMappingEnabled(dev, true));
                Assert.True(SetMappingFunctionLock(dev, true));
                Assert.True(SetDPadMode(dev, &keys[1], eDPadMode.Mouse));
                Assert.True(SetGlobalActuationPoint(dev, 15));
                Assert.True(SetGlobalSecondaryActuationPoint(dev, 30));

                // Every setter records under handle 99, the handle of the device behind dev; the
                // D-pad entry keeps both the key and the mode.
                Assert.True(Module1.MappingEnabled[99]);
                Assert.True(Module1.FunctionLock[99]);
                Assert.Equal((keys[1], eDPadMode.Mouse), Module1.DPadModes[99]);
                Assert.Equal(15, Module1.ActuationPoints[99]);
                Assert.Equal(30, Module1.SecondaryActuationPoints[99]);
            }
        }
    }
}
