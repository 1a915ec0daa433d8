/*
 * Drives the Nanoleaf detection through a Rig, whose Device object exposes the controller's state
 * and whose Statuses list collects every status the detection raises. The first case flips busy,
 * power and panel state on the controller and checks the reported statuses, the putquerystatus
 * reply and the controller JSON. The second covers a token deleted on the controller side, a find
 * that fails until pairing mode is on, and a model that is rejected. The third pairs a second
 * model and checks that the host list then holds only its device.
 */
using System.Linq;
using System.Net.Http;
using Common.ChromaSDKLib;
using Common.DeviceDetection;
using Common.Internal;
using Contract.NanoleafLib;
using Xunit;

namespace Service.Tests
{
    /// <summary>NanoleafDeviceDetection's own rules: what its watch reports, and the ends of a pairing.</summary>
    public class DetectionTests
    {
        /// <summary>
        /// Integer text of a status, the form putquerystatus replies with.
        /// </summary>
        private static string Number(NanoleafStatus status) => ((int)status).ToString();

        /// <summary>
        /// True when 'then' shows up and 'first' was recorded before it; waiting is left to Saw.
        /// IndexOf compares first occurrences only, so callers clear Statuses beforehand. The lock
        /// holds the list still while it is scanned, since statuses can arrive meanwhile.
        /// </summary>
        private static bool SawInOrder(Rig rig, NanoleafStatus first, NanoleafStatus then)
        {
            if (!rig.Saw(then))
                return false;
            lock (rig.Statuses)
                return rig.Statuses.IndexOf(first) >= 0 && rig.Statuses.IndexOf(first) < rig.Statuses.IndexOf(then);
        }

        [Fact]
        public void WatchReportsLoadPowerLayoutAndLoss()
        {
            using (var rig = new Rig())
            {
                rig.Pair();
                rig.Put("putstart");
                // Clearing after pairing and start leaves only the statuses caused by the state
                // changes below.
                rig.Statuses.Clear();

                rig.Device.Busy = true;
                // A busy controller yields ControllerLimited before Busy, and the status query
                // then reports ControllerLimited, not the later Busy.
                Assert.True(SawInOrder(rig, NanoleafStatus.ControllerLimited, NanoleafStatus.Busy));
                Assert.Equal(Number(NanoleafStatus.ControllerLimited), rig.Put("putquerystatus"));
                rig.Device.Busy = false;
                Assert.True(SawInOrder(rig, NanoleafStatus.Created, NanoleafStatus.Connected));

                rig.Device.On = false;
                Assert.True(rig.Saw(NanoleafStatus.Off));
                rig.Device.On = true;
                Assert.True(rig.Saw(NanoleafStatus.On));

                // One panel given as [33, 0, 100, 0] is reported as PIN_CHANGED and appears in the
                // controller JSON as ID 33, X 0, Y 100, O 0.
                rig.Device.Panels = new[] { new[] { 33, 0, 100, 0 } }.ToList();
                Assert.True(rig.Saw(NanoleafStatus.PIN_CHANGED));
                Assert.Contains("{\"ID\":33,\"X\":0,\"Y\":100,\"O\":0}", rig.Call("GET", "getcontroller").Item2);

                // Once the Device is disposed the controller stops answering, which the watch
                // reports as a network loss and then Disconnected.
                rig.Device.Dispose();
                Assert.True(rig.Saw(NanoleafStatus.NETWORK_DISCONNECTED));
                Assert.True(rig.Saw(NanoleafStatus.Disconnected));
            }
        }

        [Fact]
        public void AForgottenTokenUnpairsAndPairingEndsOnAnIncompatibleModelOrTimeOverWithARetryOfTheSameController()
        {
            using (var rig = new Rig())
            {
                rig.Pair();
                rig.Put("putstart");
                using (var http = new HttpClient())
                    http.DeleteAsync($"http://127.0.0.1:{rig.Device.Port}/api/v1/{rig.Device.Tokens.Single()}").Wait();
                // Deleting the token directly through the controller's own API makes the watch
                // report Deleted, then Unpaired, and drop the controller.
                Assert.True(SawInOrder(rig, NanoleafStatus.Deleted, NanoleafStatus.Unpaired));
                Assert.True(rig.Saw(NanoleafStatus.Disconnected));
                Assert.False(rig.Get<INanoDeviceDetection>().GetController(out _));

                rig.Statuses.Clear();
                // Outside pairing mode the find replies false at once, and PairFailed arrives
                // later within the 6000 ms wait. Pairing mode then lets putpair succeed against
                // the same controller.
                Assert.Equal("false", rig.Put("putfindcontroller?ip=127.0.0.1"));
                Assert.True(rig.Saw(NanoleafStatus.PairFailed, 6000));
                rig.Device.PairingMode = true;
                Assert.Equal("true", rig.Put("putpair"));
                Assert.True(rig.Get<INanoDeviceDetection>().GetController(out _));
            }

            using (var rig = new Rig(model: "NL30"))
            {
                rig.Device.PairingMode = true;
                // Model NL30 is rejected even in pairing mode: Incompatible precedes PairFailed,
                // and getcontroller answers with a server error.
                Assert.Equal("false", rig.Put("putfindcontroller?ip=127.0.0.1"));
                Assert.True(SawInOrder(rig, NanoleafStatus.Incompatible, NanoleafStatus.PairFailed));
                Assert.Equal(System.Net.HttpStatusCode.InternalServerError, rig.Call("GET", "getcontroller").Item1);
            }
        }

        [Fact]
        public void PairingAnotherControllerLeavesOnlyItInTheHost()
        {
            using (var rig = new Rig())
            {
                ((ChromaLightingManager)rig.Get<IChromaLightingManager>()).SynapseLightingEnabled = true;
                // With Synapse lighting on, pairing puts the device in the host list. Re-pairing
                // with another model and serial replaces that entry rather than adding one, so
                // Single holds both times.
                rig.Pair();
                var devices = rig.Get<IThreadSafeList<ConnectedDevice>>();
                Assert.Equal(774u, devices.List.Single().Device.Product_ID);

                rig.Device.Model = "NL22";
                rig.Device.SerialNo = "S19000000002";
                rig.Pair();
                Assert.Equal(771u, devices.List.Single().Device.Product_ID);
            }
        }
    }
}
