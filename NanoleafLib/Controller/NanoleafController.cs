/*
 * Web API controller that lets a client drive Nanoleaf controller discovery, pairing and lighting
 * settings through the detection service, the manager, storage and the Chroma lighting manager.
 * Each action logs the request, checks the dependency it needs, and returns the outcome wrapped in
 * 200 OK. A missing dependency is thrown as NullReferenceException and becomes a 500 whose body is
 * the message. Any other exception is logged and becomes a 500 with no body. Routes come from
 * ActionName. Apart from DeleteAll, which is marked HttpDelete, the HTTP verb follows the method's
 * Put or Get prefix by Web API convention.
 */
using System;
using System.Net;
using System.Web.Http;
using System.Web.Http.Results;
using Common.ChromaSDKLib;
using Common.Internal;
using Contract.NanoleafLib;

namespace NanoleafLib.Controller
{
    public class NanoleafController : ApiController
    {
        private readonly ITextLogger _logger;
        private readonly INanoManager _manager;
        private readonly INanoDeviceDetection _nanoDetection;
        private readonly INanoStorage _nanoStorage;
        private readonly IChromaLightingManager _chromaLightingManager;

        /// <summary>
        /// The dependencies are stored as given with no checks here; each action tests only the
        /// ones it uses.
        /// </summary>
        public NanoleafController(ITextLogger logger, INanoManager manager,
            INanoDeviceDetection nanoDetection, INanoStorage nanoStorage, IChromaLightingManager chromaLightingManager)
        {
            _logger = logger;
            _manager = manager;
            _nanoDetection = nanoDetection;
            _nanoStorage = nanoStorage;
            _chromaLightingManager = chromaLightingManager;
        }

        [ActionName("putstart")]
        public IHttpActionResult PutStart()
        {
            _logger.Info("PutStart: Received start command from client.");
            bool result = false;
            try
            {
                // The explicit throw sends the error to the first catch, so the client gets a 500
                // that carries this message rather than an empty one.
                if (_nanoDetection != null)
                {
                    // The bool from Start is passed through as the body, so a false result still
                    // arrives as 200 OK.
                    result = _nanoDetection.Start();
                }
                else
                {
                    throw new NullReferenceException("PutStart: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        /// <summary>
        /// Uses the same error mapping as PutStart but calls Stop.
        /// </summary>
        [ActionName("putstop")]
        public IHttpActionResult PutStop()
        {
            _logger.Info("PutStop: Received stop command from client.");
            bool result = false;
            try
            {
                if (_nanoDetection != null)
                {
                    result = _nanoDetection.Stop();
                }
                else
                {
                    throw new NullReferenceException("PutStop: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("putdiscover")]
        public IHttpActionResult PutDiscover()
        {
            _logger.Info("PutDiscover: Received discover command from client.");
            bool result = false;
            var controller = new Contract.NanoleafLib.Controller();
            try
            {
                if (_nanoDetection != null)
                {
                    if (_chromaLightingManager != null)
                    {
                        // When no controller is known yet, discovery always runs.
                        if (!(_nanoDetection.GetController(out controller)))
                        {
                            result = _nanoDetection.DiscoverControllers();
                        }
                        else
                        {
                            // When a controller is already known and Synapse lighting is off, no
                            // discovery happens: the status is pushed as NotPairing and the call
                            // reports true. When Synapse lighting is on, discovery runs again.
                            if (!_chromaLightingManager.IsSynapseLightingEnabled())
                            {
                                _nanoDetection.StatusChangedSR(NanoleafStatus.NotPairing);
                                result = true;
                            }
                            else
                            {
                                result = _nanoDetection.DiscoverControllers();
                            }

                        }
                    }
                    else
                    {
                        // This is checked only after _nanoDetection, so when both are null the
                        // client sees the _nanoDetection message.
                        throw new NullReferenceException("PutDiscover: _chromaLightingManager instance is null.");
                    }

                }
                else
                {
                    throw new NullReferenceException("PutDiscover: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("putpair")]
        public IHttpActionResult PutPair()
        {
            _logger.Info("PutPair: Received pair command from client.");
            bool result = false;
            var controller = new Contract.NanoleafLib.Controller();
            try
            {
                if (_nanoDetection != null)
                {
                    if (_chromaLightingManager != null)
                    {
                        // Makes the same three-way decision as PutDiscover but ends in
                        // PairController. Unknown controller: pair. Known controller with Synapse
                        // lighting off: push NotPairing and return true. Known controller with
                        // Synapse lighting on: pair again.
                        if (!(_nanoDetection.GetController(out controller)))
                        {
                            result = _nanoDetection.PairController();
                        }
                        else
                        {
                            if (!_chromaLightingManager.IsSynapseLightingEnabled())
                            {
                                _nanoDetection.StatusChangedSR(NanoleafStatus.NotPairing);
                                result = true;
                            }
                            else
                            {
                                result = _nanoDetection.PairController();
                            }

                        }
                    }
                    else
                    {
                        throw new NullReferenceException("PutPair: _chromaLightingManager instance is null.");
                    }

                }
                else
                {
                    throw new NullReferenceException("PutPair: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("putunpair")]
        public IHttpActionResult PutUnPair()
        {
            _logger.Info("PutUnPair: Received unpair command from client.");
            bool result = false;
            try
            {
                if (_nanoDetection != null)
                {
                    // The manager removes the Nanoleaf module before unpairing. If _manager is
                    // null this step is skipped and unpairing still runs. If removal throws,
                    // UnPairController is never called.
                    _manager?.RemoveNanoleafModule();
                    result = _nanoDetection.UnPairController();
                }
                else
                {
                    throw new NullReferenceException("PutUnPair: _nanoDetection instance is null.");
                }

            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("putabort")]
        public IHttpActionResult PutAbort()
        {
            _logger.Info("PutAbort: Received abort command from client.");
            bool result = false;
            try
            {
                if (_nanoDetection != null)
                {
                    // Abort's bool is returned as is, using the same error mapping as Start and
                    // Stop.
                    result = _nanoDetection.Abort();
                }
                else
                {
                    throw new NullReferenceException("PutAbort: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("putquerystatus")]
        public IHttpActionResult PutQueryStatus()
        {
            _logger.Info("PutQueryStatus: Received putquerystatus command from client.");
            // The initial NoStatus is never sent as a default, because every path either
            // overwrites it with the service's status or returns a 500.
            NanoleafStatus result = NanoleafStatus.NoStatus;
            try
            {
                if (_nanoDetection != null)
                {
                    result = _nanoDetection.GetNanoleafStatus(); ;
                }
                else
                {
                    throw new NullReferenceException("PutQueryStatus: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("putfindcontroller")]
        public IHttpActionResult PutFindController(string ip)
        {
            _logger.Info("PutFindController: Received putfindcontroller command from client.");
            bool result = false;
            try
            {
                if (_nanoDetection != null)
                {
                    // Pairs directly with the controller at the address the client supplied. The
                    // ip string is passed on exactly as received from the query.
                    result = _nanoDetection.PairController(ip); ;
                }
                else
                {
                    throw new NullReferenceException("PutFindController: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("getcontroller")]
        public IHttpActionResult GetController()
        {
            _logger.Info("GetController: Received getcontroller command from client.");
            // This instance is replaced by the out argument of GetController below.
            var result = new Contract.NanoleafLib.Controller();
            try
            {
                if (_nanoDetection != null)
                {
                    // A false result throws a plain Exception, which the second catch turns into
                    // an empty 500.
                    if (!(_nanoDetection.GetController(out result)))
                    {
                        throw new Exception("Failed to get controller");
                    }

                    // The two flags come from the manager and overwrite whatever the detection
                    // service placed in the controller. If _manager is null, this dereference
                    // throws NullReferenceException, which the first catch returns as a 500
                    // carrying the runtime's message.
                    result.IsControllerLightingEnabled = _manager.IsControllerLightingEnabled;
                    result.IsSynapseLightingEnabled = _manager.SynapseLighting;
                    _logger.Info($"GetController: IsControllerLightingEnabled:{result.IsControllerLightingEnabled} IsSynapseLightingEnabled:{result.IsSynapseLightingEnabled}");
                }
                else
                {
                    throw new NullReferenceException("GetController: _nanoDetection instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);;
                return InternalServerError();
            }

            return Ok(result);
        }

        [ActionName("putiscontrollerlightingenabled")]
        public IHttpActionResult PutIsControllerLightingEnabled(bool controllerlighting)
        {
            _logger.Info("PutIsControllerLightingEnabled: Received putiscontrollerlightingenabled command from client.");
            try
            {
                if (_manager != null)
                {
                    // The flag is only written to the manager. The response is true whenever no
                    // exception occurs, whatever the manager does with the value.
                    _manager.IsControllerLightingEnabled = controllerlighting;
                }
                else
                {
                    throw new NullReferenceException("PutIsControllerLightingEnabled: _manager instance is null.");
                }

            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(true);
        }

        [ActionName("putissynapselightingenabled")]
        public IHttpActionResult PutIsSynapseLightingEnabled(bool synapseLighting)
        {
            _logger.Info("PutIsSynapseLightingEnabled: Received putissynapselightingenabled command from client.");
            try
            {
                if (_manager != null)
                {
                    // Works the same way for the Synapse lighting flag. This is the value that
                    // PutDiscover and PutPair later read through the Chroma lighting manager's
                    // IsSynapseLightingEnabled, if the two share state.
                    _manager.SynapseLighting = synapseLighting;
                }
                else
                {
                    throw new NullReferenceException("PutIsSynapseLightingEnabled: _manager instance is null.");
                }

            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(true);
        }

        [HttpDelete]
        [ActionName("deleteall")]
        public IHttpActionResult DeleteAll()
        {
            _logger.Info("DeleteAll: Received deleteall command from client.");
            bool result = false;
            try
            {
                if (_nanoStorage != null)
                {
                    // The body is whatever DeleteAll on the storage reports. An exception from
                    // storage becomes an empty 500.
                    result = _nanoStorage?.DeleteAll() ?? false;
                }
                else
                {
                    throw new NullReferenceException("DeleteAll: _nanoStorage instance is null.");
                }
            }
            catch (NullReferenceException e)
            {
                _logger.Error(e.Message);
                return Content(HttpStatusCode.InternalServerError, e.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }
    }
}
