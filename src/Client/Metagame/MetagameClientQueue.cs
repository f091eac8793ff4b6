using Google.Protobuf;
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
    /// <summary>
    /// A FIFO request queue for the Metagame Client that prevents multiple requests from being sent to the server simultaneously.
    /// You may also set requests to be made independently of this queue to provide better user experience to specific calls.
    /// </summary>
    public class MetagameClientQueue {
        /// <summary>
        /// Queued requests run one at a time in FIFO order: the head stays in the queue until it
        /// finishes, and only then is the next one started.
        /// </summary>
        private readonly MetagameClient client;
        private readonly Queue<MetagameClientQueueRequest> requestQueue;
        /// <summary>
        /// Off-queue requests are kept by identifier so Abort can cancel them and finishing can
        /// drop them.
        /// </summary>
        private readonly IDictionary<long, MetagameClientQueueRequest> independentRequests;
        /// <summary>
        /// Increased before each use, so the first request gets id 1 and ids never repeat within
        /// one queue.
        /// </summary>
        private long counter;
        private Action<string, string> afterError;

        public MetagameClientQueue(MetagameClient client) {
            this.client = client;
            requestQueue = new Queue<MetagameClientQueueRequest>();
            independentRequests = new Dictionary<long, MetagameClientQueueRequest>();
        }

        /// <summary>
        /// Called when an error is encountered when a Client request is executed.
        /// This callback can be utilized to add error behaviours, such as triggering a
        /// global popup when a request fails, or disconnecting the user when an unexpected
        /// failure is seen.
        /// </summary>
        /// <param name="errorCallback"></param>
        public void SetAfterErrorCallback(Action<string, string> errorCallback) => afterError = errorCallback;

        #region C# API
        /// <summary>
        /// Submit a request to the queue with the desired server endpoint, data parameters to pass to the endpoint,
        /// and the methods to execute on success or failure.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="route">The server endpoint.</param>
        /// <param name="parameters">The request parameters.</param>
        /// <param name="success">The success callback.</param>
        /// <param name="failure">The failure callback.</param>
        /// <param name="failureType">Defines if the request should still trigger global actions if a failure is sent. Ignored if a failure callback is not passed. Defaults to Handle, and triggers the global failure callback.</param>
        public void Request<T>(string route, IMessage parameters, Action<T> success, Action<string, string> failure = null, RequestFailureType failureType = RequestFailureType.Handle) where T : IMessage {
            Request(route, parameters, new MetagameClientQueueRequest.OptionConfig(), success, failure, failureType);
        }

        /// <summary>
        /// Submit a request to the queue with the desired server endpoint, data parameters to pass to the endpoint,
        /// the method options to process the request with, and the methods to execute on success or failure.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="route">The server endpoint.</param>
        /// <param name="parameters">The request parameters.</param>
        /// <param name="options">The request options.</param>
        /// <param name="success">The success callback.</param>
        /// <param name="failure">The failure callback.</param>
        /// <param name="failureType">Defines if the request should still trigger global actions if a failure is sent. Ignored if a failure callback is not passed. Defaults to Handle, and triggers the global failure callback.</param>
        public void Request<T>(string route, IMessage parameters, MetagameClientQueueRequest.OptionConfig options, Action<T> success, Action<string, string> failure = null, RequestFailureType failureType = RequestFailureType.Handle) where T : IMessage {
            var request = BuildQueuedRequest(route, parameters, options, success, failure, failureType);
            AddRequestToQueue(request);
        }

        /// <summary>
        /// Submit an independent request with the desired server endpoint, data parameters to pass to the endpoint,
        /// and the methods to execute on success or failure.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="route">The server endpoint.</param>
        /// <param name="parameters">The request parameters.</param>
        /// <param name="success">The success callback.</param>
        /// <param name="failure">The failure callback.</param>
        /// <param name="failureType">Defines if the request should still trigger global actions if a failure is sent. Ignored if a failure callback is not passed. Defaults to Ignore, and does not trigger the global failure callback.</param>
        public void RequestOffQueue<T>(string route, IMessage parameters, Action<T> success, Action<string, string> failure = null, RequestFailureType failureType = RequestFailureType.Ignore) where T : IMessage {
            RequestOffQueue(route, parameters, new MetagameClientQueueRequest.OptionConfig(), success, failure, failureType);
        }

        /// <summary>
        /// Submit an independent request with the desired server endpoint, data parameters to pass to the endpoint,
        /// the method options to process the request with, and the methods to execute on success or failure.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="route">The server endpoint.</param>
        /// <param name="parameters">The request parameters.</param>
        /// <param name="options">The request options.</param>
        /// <param name="success">The success callback.</param>
        /// <param name="failure">The failure callback.</param>
        /// <param name="failureType">Defines if the request should still trigger global actions if a failure is sent. Ignored if a failure callback is not passed. Defaults to Ignore, and does not trigger the global failure callback.</param>
        public void RequestOffQueue<T>(string route, IMessage parameters, MetagameClientQueueRequest.OptionConfig options, Action<T> success, Action<string, string> failure = null, RequestFailureType failureType = RequestFailureType.Ignore) where T : IMessage {
            var request = BuildIndependentRequest(route, parameters, options, success, failure, failureType);
            StartIndependentRequest(request);
        }
        #endregion

        #region Request Building
        private MetagameClientQueueRequest BuildRequest<T>(Action<long> finish, Action<string, string> handleFailure, string route, IMessage parameters, MetagameClientQueueRequest.OptionConfig options, Action<T> success, Action<string, string> failure, RequestFailureType failureType) where T : IMessage {
            // Options are checked and defaulted once, when the request is built; retries reuse the
            // same request and identifier.
            var request = new MetagameClientQueueRequest(++counter) { Route = route, Options = BuildRequestOptions(options) };
            request.Block = BuildRequestExecuteBlock(route, finish, handleFailure, parameters, success, failure, failureType, request);

            return request;
        }

        private MetagameClientQueueRequest BuildQueuedRequest<T>(string route, IMessage parameters, MetagameClientQueueRequest.OptionConfig options, Action<T> success, Action<string, string> failure, RequestFailureType failureType) where T : IMessage {
            return BuildRequest(FinishQueuedRequest, HandleRequestFailed, route, parameters, options, success, failure, failureType);
        }

        private MetagameClientQueueRequest BuildIndependentRequest<T>(string route, IMessage parameters, MetagameClientQueueRequest.OptionConfig options, Action<T> success, Action<string, string> failure, RequestFailureType failureType) where T : IMessage {
            return BuildRequest(FinishIndependentRequest, HandleRequestFailed, route, parameters, options, success, failure, failureType);
        }

        private Action BuildRequestExecuteBlock<T>(string route, Action<long> finish, Action<string, string> handleFailure, IMessage parameters, Action<T> success, Action<string, string> failure, RequestFailureType failureType, MetagameClientQueueRequest request) where T : IMessage {
            return () => {
                var processSuccess = new Action<T>((data) => {
                    success?.Invoke(data);
                    // The request is finished only after the caller's success callback has run, so
                    // the next queued request starts after that callback.
                    finish?.Invoke(request.Identifier);
                });

                var processFailure = new Action<string, string>((code, error) => {
                    // On a known disconnect there is no retry: the global handling aborts
                    // everything and the caller still gets the error.
                    if (!client.IsConnected) {
                        // Handle global behaviours when connection loss is detected
                        handleFailure?.Invoke(code, error);

                        // Then propagate error to calling method
                        failure?.Invoke(code, error);
                        return;
                    }

                    // Retry with backoff if the disconnection wasn't detected and the error is not a game server error code.
                    if (request.CanRetry && !code.Contains("KAR")) {
                        RetryWithBackoff(request);
                        return;
                    }

                    // Handle runs the global failure path, which aborts and clears the queue;
                    // Ignore only finishes this request so the queue moves on.
                    if (failureType == RequestFailureType.Handle) {
                        // The caller's failure first: what it closes must not take the global popup with it.
                        failure?.Invoke(code, error);
                        handleFailure?.Invoke(code, error);
                        return;
                    }
                    else {
                        finish?.Invoke(request.Identifier);
                    }

                    failure?.Invoke(code, error);
                });

                client.Request<T>(request.Route, parameters, request.Options.Timeout, processSuccess, processFailure);
            };
        }

        private void RetryWithBackoff(MetagameClientQueueRequest request) {
            // Backoff uses the attempt number starting at 1, with 16 as the second argument; the
            // result is in seconds and is turned into milliseconds here.
            var retrySeconds = NetworkUtils.CalculateRetryBackoff(request.Retries + 1, 16);
            // A request cancelled during the delay does not run, since Retry checks CanRetry.
            AsyncUtils.DelayAction(() => request.Retry(), retrySeconds * 1000);
        }

        private MetagameClientQueueRequest.OptionConfig BuildRequestOptions(MetagameClientQueueRequest.OptionConfig options) {
            // Defaults are 3 retries and a 10 second timeout; zero is kept, so MaxRetries 0 means
            // no retry.
            if (options.MaxRetries < 0) { options.MaxRetries = 3; }
            if (options.Timeout < 0) { options.Timeout = 10; }
            return options;
        }
        #endregion

        #region Request Queue
        /// <summary>
        /// Adds a new request to the queue.
        /// If there are no other pending requests, the request is executed immediately.
        /// </summary>
        /// <param name="request">The request to add to the queue.</param>
        private void AddRequestToQueue(MetagameClientQueueRequest request) {
            // Only the request that makes the queue non-empty starts it; later ones wait until
            // FinishQueuedRequest moves the queue on.
            bool wasEmpty = requestQueue.Count == 0;
            requestQueue.Enqueue(request);

            if (wasEmpty) { TriggerNextQueuedRequest(); }
        }

        /// <summary>
        /// A request that should be sent immediately, regardless of any requests that are currently being executed or pending execution.
        /// </summary>
        /// <param name="request">The request to execute immediately.</param>
        private void StartIndependentRequest(MetagameClientQueueRequest request) {
            // The id is always new, so the same request is never listed twice.
            independentRequests[request.Identifier] = request;
            request.Execute();
        }

        public void Abort() {
            // Queued requests are cancelled and removed; one already sent may still answer, but
            // its finish finds no matching head.
            void AbortQueued() {
                while (requestQueue.Count > 0) {
                    requestQueue.Dequeue().Cancel();
                }
            }

            // Cancelling clears Block, so cancelled requests cannot run again, including on a
            // pending retry.
            void AbortIndependent() {
                foreach (var request in independentRequests) {
                    request.Value.Cancel();
                }

                independentRequests.Clear();
            }

            AbortQueued();
            AbortIndependent();
        }

        /// <summary>
        /// Executes the requests in FIFO order until the queue is empty. Independent requests are executed immeditely.
        /// </summary>
        /// <remarks>
        /// The request always queues`, and may execute in one frame immediately after its enqueued in `AddRequestToQueue`
        /// or executed in the next frame when `FinishQueuedRequest` is called. Independent requests are triggered independently
        /// of this, but will execute within one frame.
        /// </remarks>
        private void TriggerNextQueuedRequest() {
            if (requestQueue.Count <= 0) { return; }

            var request = requestQueue.Peek();
            // Cancelled heads are skipped one after another until a live request runs or the queue
            // is empty.
            if (request.WasCancelled) {
                requestQueue.Dequeue();
                TriggerNextQueuedRequest();
                return;
            }

            request.Execute();
        }

        private void TriggerIndependentRequests() {
            foreach (var request in independentRequests) {
                request.Value.Execute();
            }
        }

        /// <summary>
        /// Callback with which to execute when the request data is returned from the server.
        /// Mark this request as finished and to trigger the next queued request.
        /// </summary>
        /// <param name="requestId">The request Id that has finished.</param>
        private void FinishQueuedRequest(long requestId) {
            // A late answer for a request that is no longer at the head is ignored, so an aborted
            // request cannot remove the next one.
            if (requestQueue.Count <= 0) { return; }
            if (requestQueue.Peek().Identifier != requestId) { return; }

            requestQueue.Dequeue();
            TriggerNextQueuedRequest();
        }

        /// <summary>
        /// Remove the independent request from memory after it was handled to avoid duplicates.
        /// </summary>
        /// <param name="requestId">The independent request Id that has finished.</param>
        private void FinishIndependentRequest(long requestId) {
            // Removing an id that is not present is harmless, so an answer after Abort changes
            // nothing.
            if (independentRequests.ContainsKey(requestId)) { independentRequests.Remove(requestId); }
        }

        private void HandleRequestFailed(string code, string error) {
            // Stop any pending requests that are in the queue
            Abort();

            if (client.IsConnected) {
                // Need to force a disconnect because socket connections are sketchy
                client.ForceDisconnect();
            }

            // The global callback runs last, after the queue is cleared and the connection is
            // closed.
            afterError?.Invoke(code, error);
        }
        #endregion
    }

    /// <summary>
    /// A request handled by the Metagame Client queue, with its options, retry count and cancellation state.
    /// </summary>
    public class MetagameClientQueueRequest {
        /// <summary>
        /// Options that provide custom behaviours for request processing, such as retries and timeout.
        /// </summary>
        public class OptionConfig {
            /// <summary>
            /// The maximum number of retries to attempt with the Metagame Client when the request fails.
            /// Any value less than 0 is ignored and will use the default behaviour to prevent infinite repeats.
            /// </summary>
            public int MaxRetries = -1;

            /// <summary>
            /// The time in seconds before the request times out and fails.
            /// Any value less than 0 is ignored and will use the default behaviour.
            /// </summary>
            public int Timeout = -1;
        }

        public readonly long Identifier;

        public OptionConfig Options;
        public Action Block;

        public string Route;
        public bool WasCancelled { get; set; }
        public int Retries;
        /// <summary>
        /// False once cancelled or after MaxRetries retries; with the default 3 there are up to
        /// four sends in total.
        /// </summary>
        public bool CanRetry => !WasCancelled && Retries < Options.MaxRetries;

        public MetagameClientQueueRequest(long identifier) {
            this.Identifier = identifier;
            Options = null;
            Block = null;
            Route = string.Empty;
            Retries = 0;
            WasCancelled = false;
        }

        public bool Retry() {
            if (!CanRetry) { return false; }
            // The counter goes up before Execute, so a failure reported synchronously already
            // sees this retry counted and the last retry ends in the failure path.
            Retries++;
            Execute();
            return true;
        }

        public void Cancel() {
            WasCancelled = true;
            // Clearing Block makes Execute do nothing for cancelled requests.
            Block = null;
        }

        public void Execute() => Block?.Invoke();

        public string Dump => string.Format("R#{0}-{1}", Identifier.ToString(), Retries.ToString());
    }
}
