/*
 * Calls each REST action of the controller endpoint over HTTP through a Rig. Each case checks the
 * reply text ("true", "false" or a status number), the HTTP status code, the statuses raised, and
 * side effects on the controller's tokens, the host list, the controller file, the registry and
 * the storage folders. Rig.Put sends a PUT and returns the body. Rig.Call takes the method and
 * returns the code with the body. Rig.Saw waits for a status to appear in Statuses. Pairing is
 * driven through the Device's PairingMode, and a disposed Device stands for a controller that does
 * not answer.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Common.ChromaSDKLib;
using Common.DeviceDetection;
using Common.Internal;
using Contract.NanoleafLib;
using Microsoft.Win32;
using ServiceStart;
using Xunit;

namespace Service.Tests
{
    /// <summary>Each REST action of NanoleafController over HTTP, against the controller stand-in.</summary>
    public class RestJobsTests
    {
        /// <summary>
        /// Integer text of a status, as putquerystatus returns it.
        /// </summary>
        private static string Number(NanoleafStatus status) => ((int)status).ToString();

        [Fact]
        public void StartAndStopAnswerOnlyToPut()
        {
            using (var rig = new Rig())
            {
                Assert.Equal("true", rig.Put("putstart"));
                Assert.Equal("true", rig.Put("putstop"));
                // An action only answers to the verb in its name, so a GET on putstart gets 405.
                Assert.Equal(HttpStatusCode.MethodNotAllowed, rig.Call("GET", "putstart").Item1);
            }
        }

        [Fact]
        public void DiscoverFindsTheControllerAndPairsOnceThePowerButtonIsHeld()
        {
            using (var rig = new Rig())
            {
                // Discover replies true and raises PAIRED while the controller is not yet in
                // pairing mode; until pairing completes, getcontroller answers 500.
                Assert.Equal("true", rig.Put("putdiscover"));
                Assert.True(rig.Saw(NanoleafStatus.PAIRED));
                Assert.Equal(HttpStatusCode.InternalServerError, rig.Call("GET", "getcontroller").Item1);

                // Entering pairing mode lets the pending attempt finish with PairSuccess. The JSON
                // then carries PID 774 and panel 22 as ID 22, X 100, Y 0, O 60.
                rig.Device.PairingMode = true;
                Assert.True(rig.Saw(NanoleafStatus.PairSuccess));
                var (code, body) = rig.Call("GET", "getcontroller");
                Assert.Equal(HttpStatusCode.OK, code);
                Assert.Contains("\"PID\":774", body);
                Assert.Contains("{\"ID\":22,\"X\":100,\"Y\":0,\"O\":60}", body);
                Assert.Equal(Number(NanoleafStatus.PairSuccess), rig.Put("putquerystatus"));
            }
        }

        [Fact]
        public void DiscoverWithNoControllerAnsweringReportsConnectError()
        {
            using (var rig = new Rig())
            {
                // With the Device disposed nothing answers, so discover and pair both reply false
                // and ConnectError is raised.
                rig.Device.Dispose();
                Assert.Equal("false", rig.Put("putdiscover"));
                Assert.True(rig.Saw(NanoleafStatus.ConnectError));
                Assert.Equal("false", rig.Put("putpair"));
            }
        }

        [Fact]
        public void FindControllerIsRefusedWithoutThePowerButtonAndAbortEndsTheAttempt()
        {
            using (var rig = new Rig())
            {
                // Outside pairing mode the find replies false. After putabort, switching pairing
                // mode on and waiting 1.5 s still yields no token, so the aborted attempt no
                // longer polls.
                Assert.Equal("false", rig.Put("putfindcontroller?ip=127.0.0.1"));
                Assert.True(rig.Saw(NanoleafStatus.PAIRED));
                Assert.Equal("true", rig.Put("putabort"));
                rig.Device.PairingMode = true;
                Thread.Sleep(1500);
                Assert.Empty(rig.Device.Tokens);

                // A new find with pairing mode already on replies true and leaves a controller for
                // getcontroller.
                Assert.Equal("true", rig.Put("putfindcontroller?ip=127.0.0.1"));
                Assert.Equal(HttpStatusCode.OK, rig.Call("GET", "getcontroller").Item1);
            }
        }

        [Fact]
        public void DiscoverAndPairWithAKnownControllerAndHostLightingOffSendNotPairing()
        {
            using (var rig = new Rig())
            {
                // With a controller already paired and Synapse lighting off, discover and pair
                // both reply true but each raises NotPairing once, so two are counted.
                rig.Pair();
                rig.Statuses.Clear();
                Assert.Equal("true", rig.Put("putdiscover"));
                Assert.Equal(Number(NanoleafStatus.NotPairing), rig.Put("putquerystatus"));
                Assert.Equal("true", rig.Put("putpair"));
                Assert.Equal(2, rig.Statuses.Count(s => s == NanoleafStatus.NotPairing));

                ((ChromaLightingManager)rig.Get<IChromaLightingManager>()).SynapseLightingEnabled = true;
                rig.Statuses.Clear();
                // With Synapse lighting on, the same discover raises no NotPairing.
                Assert.Equal("true", rig.Put("putdiscover"));
                Assert.DoesNotContain(NanoleafStatus.NotPairing, rig.Statuses);
            }
        }

        [Fact]
        public void LightingFlagsAreStoredInTheRegistryAndReadBack()
        {
            using (var rig = new Rig())
            {
                rig.Pair();
                // Both flags go in through query strings, come back in the controller JSON and are
                // stored in HKLM. Reading the value as Int64 through Convert accepts it stored as
                // either a DWORD or a QWORD.
                Assert.Equal("true", rig.Put("putiscontrollerlightingenabled?controllerlighting=true"));
                Assert.Equal("true", rig.Put("putissynapselightingenabled?synapseLighting=true"));
                string body = rig.Call("GET", "getcontroller").Item2;
                Assert.Contains("\"IsControllerLightingEnabled\":true", body);
                Assert.Contains("\"IsSynapseLightingEnabled\":true", body);
                using (var key = Registry.LocalMachine.OpenSubKey(ServiceHost.NanoleafKey))
                    Assert.Equal(1L, System.Convert.ToInt64(key.GetValue("IsSynapseLightingEnabled")));
            }

            // Without the broadcaster installed, Synapse lighting reads as off whatever is stored.
            using (var rig = new Rig(broadcaster: false))
            {
                rig.Pair();
                rig.Put("putissynapselightingenabled?synapseLighting=true");
                Assert.Contains("\"IsSynapseLightingEnabled\":false", rig.Call("GET", "getcontroller").Item2);
            }
        }

        [Fact]
        public void UnpairRemovesTheDeviceAndTheFileAndTheControllerForgetsTheToken()
        {
            using (var rig = new Rig())
            {
                rig.Pair();
                var devices = rig.Get<IThreadSafeList<ConnectedDevice>>();
                Assert.Equal(774u, devices.List.Single().Device.Product_ID);
                rig.Get<INanoDeviceDetection>().GetControllerFilePath(out string file);
                Assert.True(File.Exists(file));

                // Unpair empties the host list, deletes the controller file, blanks the SDK path
                // and removes the token on the controller; getcontroller then answers 500.
                Assert.Equal("true", rig.Put("putunpair"));
                Assert.Empty(devices.List);
                Assert.False(File.Exists(file));
                Assert.Equal("", ((ChromaSDKManager)rig.Get<IChromaSDKManager>()).NanoleafPath);
                Assert.Empty(rig.Device.Tokens);
                Assert.Equal(HttpStatusCode.InternalServerError, rig.Call("GET", "getcontroller").Item1);
            }
        }

        [Fact]
        public void DeleteAllRemovesTheHostStorageOfBothControllers()
        {
            using (var rig = new Rig())
            {
                // Profile folders are created under storage/771 and storage/774 so deleteall has
                // both to remove; its reply body is the literal true.
                foreach (var pid in new[] { "771", "774" })
                    Directory.CreateDirectory(Path.Combine(rig.Root, "storage", pid, "profile"));
                Assert.Equal("true", rig.Call("DELETE", "deleteall").Item2);
                Assert.False(Directory.Exists(Path.Combine(rig.Root, "storage", "771")));
                Assert.False(Directory.Exists(Path.Combine(rig.Root, "storage", "774")));
            }
        }
    }
}
