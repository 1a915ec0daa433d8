/*
 * Keeps one paired controller at a time and reports each change to it as an event. Callers start
 * with DiscoverControllers or PairController, which first cancel any earlier call's work through a
 * shared cancellation source, then search or request a token; a refused token request keeps
 * retrying on a background task. Start runs Poll on a timer, which reads the controller's info and
 * compares it with what was last seen. The paired controller, token and connection, busy, power
 * and effect flags are shared across these threads under one lock, while a second lock lets only
 * one reading run at a time. The constructor loads the saved pairing, pairing saves it and Forget
 * deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Internal;
using Contract.Common;
using Contract.NanoleafLib;
using Newtonsoft.Json.Linq;

namespace NanoleafLib.Common
{
    /// <summary>
    /// Finds a Nanoleaf controller with an SSDP search, pairs with it over its HTTP API (port 16021) and
    /// watches the paired controller. Lifecycle statuses go to NanoleafStatusChanged, UI statuses to
    /// NanoleafStatusChangedSR. The paired controller is kept in the controller file (the Nanoleaf
    /// aggregate as JSON) with its token beside it.
    /// </summary>
    public class NanoleafDeviceDetection : INanoDeviceDetection
    {
        /// <summary>
        /// Product ids that PidOf gives for the two models this class accepts; any other model
        /// gives 0, which refuses the pairing.
        /// </summary>
        private const uint AuroraPid = 0x303;
        private const uint CanvasPid = 0x306;
        /// <summary>
        /// Effect name the controller reports under effects.select while its lighting is driven
        /// from outside; Observe compares against it to raise ChromaCustomOn and ChromaCustomNotOn.
        /// </summary>
        private const string ExternalControlEffect = "*ExtControl*";

        private readonly ITextLogger _logger;
        /// <summary>
        /// Every request to the controller goes through this client, so a call with no answer
        /// within five seconds fails inside its try block and counts as no answer.
        /// </summary>
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        /// <summary>
        /// Held while the paired controller, token, flags, cancellation source and timer change;
        /// the status events are raised after it is released.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Held for the whole of one Poll, so readings never overlap; Stop takes it once to wait
        /// for a reading under way.
        /// </summary>
        private readonly object _polling = new object();
        /// <summary>
        /// host:port that the M-SEARCH goes to; Search splits it at ':' and parses both halves.
        /// </summary>
        private readonly string _discoveryEndpoint = Setting("NANOLEAF_DISCOVERY_ENDPOINT", "239.255.255.250:1900");
        /// <summary>
        /// Port put into the location that PairController(string) builds; a discovered controller
        /// brings its own port in LOCATION.
        /// </summary>
        private readonly int _controllerPort = int.Parse(Setting("NANOLEAF_CONTROLLER_PORT", "16021"));
        /// <summary>
        /// Length of the window Search listens for answers.
        /// </summary>
        private readonly int _discoveryMilliseconds = int.Parse(Setting("NANOLEAF_DISCOVERY_MS", "3000"));
        /// <summary>
        /// How long Pair keeps repeating a refused token request, one try per second, so about 60
        /// tries by default.
        /// </summary>
        private readonly int _pairingSeconds = int.Parse(Setting("NANOLEAF_PAIRING_SECONDS", "60"));
        /// <summary>
        /// Period of the watch timer that Start creates.
        /// </summary>
        private readonly int _pollMilliseconds = int.Parse(Setting("NANOLEAF_POLL_MS", "5000"));
        /// <summary>
        /// Folder holding the controller and token files; Save creates it when missing.
        /// </summary>
        private readonly string _dataDirectory = Setting("NANOLEAF_DATA_DIR",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtelin", "Synapse3", "Nanoleaf"));

        /// <summary>
        /// The paired controller, or null; Paired and Forget replace it whole, while Poll and
        /// DiscoverControllers change its Controller in place under the lock.
        /// </summary>
        private Nanoleaf _paired;
        private string _token;
        /// <summary>
        /// Last controller found by a search or tried by address; PairController() pairs this one
        /// again.
        /// </summary>
        private Contract.NanoleafLib.Controller _discovered;
        /// <summary>
        /// Last status sent on NanoleafStatusChangedSR, returned by GetNanoleafStatus.
        /// </summary>
        private NanoleafStatus _status = NanoleafStatus.NoStatus;
        /// <summary>
        /// Source of the token given to the current search or pairing; Restart replaces it, and
        /// Cancel (used by Abort, Finish, Stop and UnPairController) cancels it.
        /// </summary>
        private CancellationTokenSource _work = new CancellationTokenSource();
        private Timer _watch;
        private bool _connected;
        /// <summary>
        /// Set while the controller refuses for load, so ControllerLimited and Busy go out once per
        /// busy spell.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Power from the last reading; null before the first reading and after Forget.
        /// </summary>
        private bool? _on;
        /// <summary>
        /// Whether the last reading showed the external control effect.
        /// </summary>
        private bool _external;

        public event OnNanoleafStatusChanged NanoleafStatusChanged;
        public event OnNanoleafStatusChanged NanoleafStatusChangedSR;

        public NanoleafDeviceDetection(ITextLogger logger)
        {
            _logger = logger;
            // Restores a saved pairing without raising any event; because _connected starts false,
            // the first Poll after Start reports it as Created and Connected.
            Load();
        }

        /// <summary>
        /// An unset variable gives the fallback; the numeric settings are then parsed with
        /// int.Parse in the field initializers.
        /// </summary>
        private static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        private string ControllerFile => Path.Combine(_dataDirectory, "nanoleaf.json");

        private string TokenFile => Path.Combine(_dataDirectory, "nanoleaf.token");

        public bool Start()
        {
            lock (_sync)
            {
                // A second Start keeps the running timer; with due time 0 the first tick runs at
                // once.
                if (_watch == null)
                    _watch = new Timer(_ => Poll(true), null, 0, _pollMilliseconds);
            }
            return true;
        }

        public bool Stop()
        {
            lock (_sync)
            {
                // Disposing the timer stops new ticks; a tick already running sees the null _watch
                // and returns before reading.
                _watch?.Dispose();
                _watch = null;
                _connected = false;
            }
            // A reading under way ends before Stop returns, so nothing it reports comes after.
            lock (_polling) { }
            // Also stops a search or a pairing retry under way.
            Cancel();
            return true;
        }

        /// <summary>
        /// Searches the network: the paired controller that answers is reconnected, another one is paired.
        /// ConnectError when none answers.
        /// </summary>
        public bool DiscoverControllers()
        {
            // Cancels any earlier search or pairing, including a retry loop, before listening.
            var token = Restart();
            var found = Search(token);
            // An Abort during the search returns false without any status.
            if (token.IsCancellationRequested)
                return false;
            if (found == null)
            {
                StatusChangedSR(NanoleafStatus.ConnectError);
                return false;
            }

            bool known;
            lock (_sync)
            {
                _discovered = found;
                // A controller paired by its address has its serial number as id, not the search's device id.
                known = _paired != null && (_paired.Controller.DeviceID == found.DeviceID || _paired.Controller.Location == found.Location);
                if (known)
                    _paired.Controller.Location = found.Location;
            }
            // A known controller is read at once, waiting for any timer reading to end; that
            // reading reports Created and Connected if the controller had been lost.
            if (known)
                Poll();
            else
                Pair(found);
            return true;
        }

        public bool PairController()
        {
            var controller = _discovered;
            if (controller == null)
            {
                // Nothing has been found or tried yet, so there is nothing to pair.
                StatusChangedSR(NanoleafStatus.ConnectError);
                return false;
            }
            return Pair(controller);
        }

        public bool PairController(string ipAddress)
        {
            if (!IPAddress.TryParse(ipAddress, out IPAddress address))
            {
                StatusChangedSR(NanoleafStatus.ConnectError);
                return false;
            }
            var controller = new Contract.NanoleafLib.Controller { Location = $"http://{address}:{_controllerPort}" };
            // The controller tried at this address is the one a retry (PairController()) pairs again.
            lock (_sync)
                _discovered = controller;
            return Pair(controller);
        }

        /// <summary>
        /// Asks the controller for a token. While the power button is not held the controller refuses: PAIRED
        /// tells the user to hold it, and the request is repeated in the background until the pairing time
        /// ends (PairFailed) or it is aborted.
        /// </summary>
        private bool Pair(Contract.NanoleafLib.Controller controller)
        {
            // Cancels earlier work, so a new pairing stops an older retry loop.
            var cancel = Restart();
            StatusChangedSR(NanoleafStatus.Pairing);
            HttpStatusCode? answer = RequestToken(controller, cancel);
            // No answer reports ConnectError and then returns false below, since null is neither
            // Forbidden nor OK.
            if (answer == null)
                StatusChangedSR(NanoleafStatus.ConnectError);
            // Any code other than Forbidden ends here; the result is true only for OK.
            if (answer != HttpStatusCode.Forbidden)
                return answer == HttpStatusCode.OK;

            StatusChangedSR(NanoleafStatus.PAIRED);
            // The retry runs on a worker, so the caller returns at once and learns the outcome
            // only through events.
            Task.Run(async () =>
            {
                var end = DateTime.UtcNow.AddSeconds(_pairingSeconds);
                // Any answer but Forbidden ends the loop; an OK has already reported PairSuccess
                // through Paired.
                while (answer == HttpStatusCode.Forbidden && DateTime.UtcNow < end && !cancel.IsCancellationRequested)
                {
                    await Task.Delay(1000).ConfigureAwait(false);
                    if (!cancel.IsCancellationRequested)
                        answer = RequestToken(controller, cancel);
                }
                // A cancelled loop stays silent; NotAcceptable is not reported here because Paired
                // already sent PairFailed.
                if (!cancel.IsCancellationRequested && (answer == HttpStatusCode.Forbidden || answer == null))
                    StatusChangedSR(NanoleafStatus.PairFailed);
            });
            // false here means the pairing is still pending, not that it failed.
            return false;
        }

        /// <summary>
        /// One pairing request: OK when paired, Forbidden while the power button is not held, another code when
        /// the controller cannot be kept, null when it does not answer.
        /// </summary>
        private HttpStatusCode? RequestToken(Contract.NanoleafLib.Controller controller, CancellationToken cancel)
        {
            try
            {
                // POST with no body; the blocking Result turns failures such as the timeout or
                // cancellation into exceptions, which the catch below handles.
                using (var response = _http.PostAsync(controller.Location + "/api/v1/new", null, cancel).Result)
                {
                    if (!response.IsSuccessStatusCode)
                        return response.StatusCode;
                    string token = (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["auth_token"];
                    // NotAcceptable differs from Forbidden, so the retry loop stops after a
                    // refused model.
                    return Paired(controller, token) ? HttpStatusCode.OK : HttpStatusCode.NotAcceptable;
                }
            }
            catch (Exception e)
            {
                // Logged as an error, while ReadInfo logs unanswered reads only at debug level.
                _logger.Error($"NanoleafDeviceDetection: pairing with {controller.Location} failed: {e.Message}");
                return null;
            }
        }

        /// <summary>Reads the new controller with its token and keeps it when this plug-in drives its model.</summary>
        private bool Paired(Contract.NanoleafLib.Controller controller, string token)
        {
            JObject info = ReadInfo(controller.Location, token, out HttpStatusCode code);
            // A failed read counts as pid 0.
            uint pid = info == null ? 0 : PidOf((string)info["model"]);
            if (pid == 0)
            {
                // A model this plug-in does not drive ends the pairing as a failed one does.
                if (info != null)
                    StatusChangedSR(NanoleafStatus.Incompatible);
                StatusChangedSR(NanoleafStatus.PairFailed);
                return false;
            }

            // GetRawDevice is non-null exactly when a controller is already paired.
            bool known = GetRawDevice() != null;
            // The device of the controller paired before leaves the host while it is still the paired one.
            if (known)
                StatusChanged(NanoleafStatus.Deleted);
            var paired = new Nanoleaf { Status = NanoleafStatus.PairSuccess, Controller = Describe(controller, info, pid) };
            lock (_sync)
            {
                _paired = paired;
                _token = token;
                _connected = true;
                _busy = false;
                // Records the power and effect of this first reading without reporting them, so
                // the next Poll reports only later changes.
                Observe(info);
                // Saved under the lock so the files match the fields just set.
                Save();
            }
            // On the detection channel, PAIRED marks a replaced controller and Created a first
            // one.
            StatusChanged(known ? NanoleafStatus.PAIRED : NanoleafStatus.Created);
            StatusChangedSR(NanoleafStatus.PairSuccess);
            return true;
        }

        /// <summary>
        /// Forgets the paired controller: the host device goes first (Deleted), then the controller forgets the
        /// token, then the files. ResetDone when the controller confirmed, ResetError when it did not.
        /// </summary>
        public bool UnPairController()
        {
            // Stops any pairing retry or search before the controller is forgotten.
            Cancel();
            Nanoleaf paired;
            string token;
            lock (_sync)
            {
                paired = _paired;
                token = _token;
            }
            // Nothing paired gives false without any event.
            if (paired == null)
                return false;

            StatusChanged(NanoleafStatus.Deleted);
            bool result = false;
            try
            {
                // DELETE /api/v1/{token} asks the controller to drop the token.
                using (var response = _http.DeleteAsync($"{paired.Controller.Location}/api/v1/{token}").Result)
                    result = response.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                _logger.Error($"NanoleafDeviceDetection: unpair failed: {e.Message}");
            }

            // The pairing is forgotten locally whether or not the controller confirmed.
            Forget();
            StatusChanged(NanoleafStatus.Unpaired);
            StatusChangedSR(result ? NanoleafStatus.ResetDone : NanoleafStatus.ResetError);
            StatusChangedSR(NanoleafStatus.Disconnected);
            return result;
        }

        public bool Abort()
        {
            Cancel();
            return true;
        }

        public bool Finish()
        {
            Cancel();
            return true;
        }

        public bool GetControllerStatus()
        {
            return _connected;
        }

        public bool GetControllerFilePath(out string path)
        {
            path = ControllerFile;
            return true;
        }

        public bool GetController(out Contract.NanoleafLib.Controller controller)
        {
            // Read under the lock; the result is false when nothing is paired.
            lock (_sync)
                controller = _paired?.Controller.Clone();
            return controller != null;
        }

        public void StatusChanged(NanoleafStatus status)
        {
            // Raised on the caller's thread, which may be the timer or a pairing worker.
            NanoleafStatusChanged?.Invoke(new NanoleafDeviceDetection_EventArgs(status));
        }

        public void StatusChangedSR(NanoleafStatus status)
        {
            // Stored before raising, so handlers that call GetNanoleafStatus see the new value.
            _status = status;
            NanoleafStatusChangedSR?.Invoke(new NanoleafDeviceDetection_EventArgs(status));
        }

        public Device GetRawDevice()
        {
            lock (_sync)
            {
                if (_paired == null)
                    return null;
                // Handle derived from the device id: h starts at 17, each character c gives
                // h*31+c, and the mask keeps 31 bits so the handle is non-negative. For "AB":
                // 17*31+65 = 592, then 592*31+66 = 18418. An empty id gives 17.
                long handle = _paired.Controller.DeviceID.Aggregate(17L, (h, c) => h * 31 + c) & 0x7FFFFFFF;
                return new Device { Product_ID = _paired.Controller.PID, Edition_ID = 0, Handle = handle };
            }
        }

        public uint GetConnectedControllerCount()
        {
            // At most one controller is tracked.
            return _connected ? 1u : 0u;
        }

        public NanoleafStatus GetNanoleafStatus()
        {
            return _status;
        }

        /// <summary>
        /// Reads the paired controller and reports what changed since the last reading: Created and Connected
        /// when it answers again, Busy and ControllerLimited while it refuses for load, NETWORK_DISCONNECTED
        /// when it no longer answers, Unpaired and Disconnected when it no longer knows the token, PIN_CHANGED
        /// when its panels changed, Off and On with its power, ChromaCustomOn and ChromaCustomNotOn as the
        /// external (host) control of its lighting starts and ends.
        /// </summary>
        private void Poll(bool watching = false)
        {
            bool entered = false;
            try
            {
                // A timer tick that finds a reading under way skips its turn instead of queuing;
                // an explicit Poll waits for the reading to end.
                if (watching)
                    Monitor.TryEnter(_polling, ref entered);
                else
                    Monitor.Enter(_polling, ref entered);
                Nanoleaf paired;
                string token;
                lock (_sync)
                {
                    paired = _paired;
                    token = _token;
                }
                // Returns when the lock was not taken, nothing is paired, or the timer was stopped
                // after this tick began.
                if (!entered || paired == null || (watching && _watch == null))
                    return;

                // Read without holding _sync, since the request can block for up to the client
                // timeout.
                JObject info = ReadInfo(paired.Controller.Location, token, out HttpStatusCode code);
                if (info == null)
                {
                    Lost(code);
                    return;
                }

                // Passing the stored controller keeps its location and id while refreshing its
                // name and panels.
                var now = Describe(paired.Controller, info, paired.Controller.PID);
                bool layoutChanged = !now.Panels.SequenceEqual(paired.Controller.Panels);
                bool reconnected;
                NanoleafStatus? power, effect;
                lock (_sync)
                {
                    // A pairing or Forget during the read replaced the controller, so this reading
                    // belongs to the old one and is dropped.
                    if (_paired != paired)
                        return;
                    reconnected = !_connected;
                    _connected = true;
                    _busy = false;
                    // The files are rewritten only when the panels differ.
                    if (layoutChanged)
                    {
                        _paired.Controller = now;
                        Save();
                    }
                    Observe(info, out power, out effect);
                }

                // A reconnection reports Created instead of PIN_CHANGED, even though the new
                // layout was already saved.
                if (reconnected)
                {
                    StatusChanged(NanoleafStatus.Created);
                    StatusChangedSR(NanoleafStatus.Connected);
                }
                else if (layoutChanged)
                    StatusChanged(NanoleafStatus.PIN_CHANGED);
                // The effect change goes to the UI channel and the power change to the detection
                // channel.
                if (effect != null)
                    StatusChangedSR(effect.Value);
                if (power != null)
                    StatusChanged(power.Value);
            }
            finally
            {
                if (entered)
                    Monitor.Exit(_polling);
            }
        }

        private void Lost(HttpStatusCode code)
        {
            // 503 or 429 mean the controller is loaded; the token is kept.
            if (code == HttpStatusCode.ServiceUnavailable || (int)code == 429)
            {
                bool first;
                lock (_sync)
                {
                    first = !_busy;
                    _busy = true;
                    _connected = false;
                }
                if (first)
                {
                    StatusChangedSR(NanoleafStatus.ControllerLimited);
                    StatusChanged(NanoleafStatus.Busy);
                }
            }
            else if (code == HttpStatusCode.Unauthorized || code == HttpStatusCode.Forbidden)
            {
                // 401 or 403 means the controller no longer accepts the token, so the pairing is
                // dropped as in UnPairController, without the DELETE request.
                StatusChanged(NanoleafStatus.Deleted);
                Forget();
                StatusChanged(NanoleafStatus.Unpaired);
                StatusChangedSR(NanoleafStatus.Disconnected);
            }
            else if (_connected)
            {
                // Any other code, including 0 when no answer came, reports the loss once; later
                // failed reads find _connected false and stay silent.
                _connected = false;
                StatusChangedSR(NanoleafStatus.Disconnected);
                StatusChanged(NanoleafStatus.NETWORK_DISCONNECTED);
            }
        }

        private void Forget()
        {
            lock (_sync)
            {
                _paired = null;
                _token = null;
                _connected = false;
                _on = null;
                _external = false;
                // Deleting the files along with the fields means a restart does not restore the
                // pairing.
                File.Delete(ControllerFile);
                File.Delete(TokenFile);
            }
        }

        private void Observe(JObject info) => Observe(info, out _, out _);

        /// <summary>Keeps power and effect; gives the status of each one that changed.</summary>
        private void Observe(JObject info, out NanoleafStatus? power, out NanoleafStatus? effect)
        {
            // A missing state.on.value counts as on.
            bool on = (bool?)info.SelectToken("state.on.value") ?? true;
            bool external = (string)info.SelectToken("effects.select") == ExternalControlEffect;
            // A null _on counts as on: a first reading that shows off gives Off, and one that
            // shows on gives nothing. Later, on to off gives Off and off to on gives On.
            power = (_on ?? true) == on ? (NanoleafStatus?)null : on ? NanoleafStatus.On : NanoleafStatus.Off;
            // _external starts false, so a first reading with the external effect selected gives
            // ChromaCustomOn.
            effect = _external == external ? (NanoleafStatus?)null : external ? NanoleafStatus.ChromaCustomOn : NanoleafStatus.ChromaCustomNotOn;
            _on = on;
            _external = external;
        }

        /// <summary>GET /api/v1/{token}/: the controller's name, model, firmware, state and layout; null when refused or unreachable.</summary>
        private JObject ReadInfo(string location, string token, out HttpStatusCode code)
        {
            // Stays 0 when no response came, which Lost treats as lost contact.
            code = 0;
            try
            {
                using (var response = _http.GetAsync($"{location}/api/v1/{token}/").Result)
                {
                    code = response.StatusCode;
                    // A body that is not JSON throws inside the try, giving null with the success
                    // code kept, which Lost treats as lost contact.
                    return response.IsSuccessStatusCode ? JObject.Parse(response.Content.ReadAsStringAsync().Result) : null;
                }
            }
            catch (Exception e)
            {
                _logger.Debug($"NanoleafDeviceDetection: {location} does not answer: {e.Message}");
                return null;
            }
        }

        private static uint PidOf(string model)
        {
            switch (model)
            {
                case "NL22": return AuroraPid;
                case "NL29": return CanvasPid;
                default: return 0;
            }
        }

        /// <summary>
        /// found supplies the location and USN; info supplies the name, serial number fallback and
        /// layout.
        /// </summary>
        private static Contract.NanoleafLib.Controller Describe(Contract.NanoleafLib.Controller found, JObject info, uint pid)
        {
            // Without a layout the side length is 0 and the panel list is empty.
            JToken layout = info.SelectToken("panelLayout.layout");
            return new Contract.NanoleafLib.Controller
            {
                USN = found.USN,
                Location = found.Location,
                DeviceID = string.IsNullOrEmpty(found.DeviceID) ? (string)info["serialNo"] ?? string.Empty : found.DeviceID,
                DeviceName = (string)info["name"] ?? found.DeviceName,
                PID = pid,
                PanelSideLenght = (int?)layout?["sideLength"] ?? 0,
                Panels = (layout?["positionData"] ?? new JArray()).Select(p => new Panel
                {
                    ID = (int)p["panelId"],
                    X = (int)p["x"],
                    Y = (int)p["y"],
                    O = (int)p["o"]
                }).ToList()
            };
        }

        /// <summary>
        /// M-SEARCH to the discovery endpoint; the first answer that names a Nanoleaf controller gives its
        /// LOCATION, USN, device id and name.
        /// </summary>
        private Contract.NanoleafLib.Controller Search(CancellationToken cancel)
        {
            // The first part must parse as an IP address and the second as a port.
            string[] endpoint = _discoveryEndpoint.Split(':');
            var target = new IPEndPoint(IPAddress.Parse(endpoint[0]), int.Parse(endpoint[1]));
            // Port 0 lets the system pick the local port that the answers come back to.
            using (var udp = new UdpClient(0))
            {
                // One M-SEARCH per search target, both sent before listening, so either model can
                // answer within the same window.
                foreach (string st in new[] { "nanoleaf_aurora:light", "nanoleaf:nl29" })
                {
                    // MX: 2 lets devices delay their answer up to two seconds, inside the default
                    // 3000 ms window.
                    byte[] search = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: " + _discoveryEndpoint +
                        "\r\nMAN: \"ssdp:discover\"\r\nMX: 2\r\nST: " + st + "\r\n\r\n");
                    udp.Send(search, search.Length, target);
                }

                var end = DateTime.UtcNow.AddMilliseconds(_discoveryMilliseconds);
                while (!cancel.IsCancellationRequested && DateTime.UtcNow < end)
                {
                    var receive = udp.ReceiveAsync();
                    // Waits the time left, but no more than 200 ms and at least 1 ms, so the
                    // deadline and cancellation are checked often: with 150 ms left it waits 150,
                    // with 0.4 ms left it waits 1.
                    if (!receive.Wait((int)Math.Max(1, Math.Min(200, (end - DateTime.UtcNow).TotalMilliseconds))))
                        continue;
                    // Header names are upper-cased for lookup, and each line is split at its first
                    // ':' only, so LOCATION keeps the colons of its URL.
                    var headers = Encoding.ASCII.GetString(receive.Result.Buffer)
                        .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(l => l.Split(new[] { ':' }, 2)).Where(l => l.Length == 2)
                        .ToDictionary(l => l[0].Trim().ToUpperInvariant(), l => l[1].Trim());
                    // Answers without both LOCATION and NL-DEVICEID are skipped; the first answer
                    // with both wins.
                    if (headers.TryGetValue("LOCATION", out string location) && headers.TryGetValue("NL-DEVICEID", out string id))
                    {
                        // The trailing '/' is trimmed because request paths are appended with a
                        // leading '/'.
                        return new Contract.NanoleafLib.Controller
                        {
                            Location = location.TrimEnd('/'),
                            USN = headers.TryGetValue("USN", out string usn) ? usn : string.Empty,
                            DeviceID = id,
                            DeviceName = headers.TryGetValue("NL-DEVICENAME", out string name) ? name : string.Empty
                        };
                    }
                }
            }
            // Reached when the window ends or the search is cancelled.
            return null;
        }

        private CancellationToken Restart()
        {
            lock (_sync)
            {
                // Cancelling the old token stops its search or retry loop before the new work gets
                // a fresh token.
                _work.Cancel();
                _work = new CancellationTokenSource();
                return _work.Token;
            }
        }

        private void Cancel()
        {
            lock (_sync)
                _work.Cancel();
        }

        private void Save()
        {
            Directory.CreateDirectory(_dataDirectory);
            // Load reads the Nanoleaf record back in this same DataContractJsonSerializer format.
            using (var file = File.Create(ControllerFile))
                new DataContractJsonSerializer(typeof(Nanoleaf)).WriteObject(file, _paired);
            // The token is written as plain text in its own file.
            File.WriteAllText(TokenFile, _token);
        }

        private void Load()
        {
            try
            {
                // Both files are needed; with either one missing the service starts unpaired.
                if (!File.Exists(ControllerFile) || !File.Exists(TokenFile))
                    return;
                using (var file = File.OpenRead(ControllerFile))
                    _paired = (Nanoleaf)new DataContractJsonSerializer(typeof(Nanoleaf)).ReadObject(file);
                _token = File.ReadAllText(TokenFile);
            }
            catch (Exception e)
            {
                _logger.Error($"NanoleafDeviceDetection: controller file unreadable: {e.Message}");
                // An unreadable file leaves nothing paired.
                _paired = null;
            }
        }
    }
}
