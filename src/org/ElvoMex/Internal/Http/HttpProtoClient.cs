/*
 * Sends protobuf requests as HTTP POSTs and gives the responses back to callers in the order their
 * requests were subscribed. Each Request packs the prepared message, posts it, then unpacks and
 * prepares the reply. The result or failure goes to an order processor under a sequence number.
 * Every frame the processor is ticked with unscaled time; it releases results in order and passes
 * late ones through SetExpiredStatus. An optional scene-change hook cancels requests still in
 * flight, and Dispose fails every pending request with ObjectDisposedException.
 */
using Google.Protobuf;
using log4net;
using org.ElvoMex.Internal.Tools;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace org.ElvoMex.Internal.Http
{
    public abstract partial class HttpProtoClient<RQ, RS> : IDisposable
        where RQ : IMessage<RQ>
        where RS : IMessage<RS>, new()
    {
        private readonly RestApiService _restService;
        private readonly IPacketPacker<RQ> _packetPacker;
        private readonly IPacketUnPacker<RS> _packetUnPacker;
        private readonly HttpConfig _config;
        private readonly ILog _logger;

        private readonly HttpResponseOrderProcessor<RS> _orderProcessor;
        private IDisposable _tickSubscription;

        private bool _disposed;

        private readonly Subject<Unit> _cancelOnSceneChanged = new();
        private UnityEngine.Events.UnityAction<Scene, Scene> _onActiveSceneChanged;

        protected abstract void SetExpiredStatus(RS response);

        protected ILog Logger => _logger;

        protected HttpProtoClient(HttpConfig config, ILog logger, IPacketPacker<RQ> packer, IPacketUnPacker<RS> unPacker,
            bool cancelAllOnSceneChange = false)
        {
            _config = config;
            this._logger = logger;
            _packetPacker = packer;
            _packetUnPacker = unPacker;
            // Headers are defaulted on the config object that was passed in, so the caller's
            // config is changed too.
            config.Headers ??= new();
            _restService = new RestApiService(config.Url, config.Headers, LogManager.GetLogger("HTTP"), true);

            // OrderLatencyMls is in milliseconds; the processor divides it by 1000 to get the
            // wait, in seconds, before a later response may skip an unanswered earlier one.
            _orderProcessor = new HttpResponseOrderProcessor<RS>(
                SetExpiredStatus,
                _config.OrderLatencyMls,
                LogResponseDelivered
            );

            // Unscaled delta keeps the ordering clock running when timeScale is zero. The
            // subscription is kept so Dispose can stop the ticking.
            _tickSubscription = Observable.EveryUpdate().Subscribe(_ => { _orderProcessor.Tick(Time.unscaledDeltaTime); });

            // Without this flag the cancel subject never fires, and requests end only by reply,
            // error or timeout.
            if (cancelAllOnSceneChange)
                EnsureSceneCancelSubscription();
        }

        /// <summary>
        /// Override point for subclasses: requests pass through it before packing, and responses
        /// pass through the other overload after unpacking.
        /// </summary>
        protected virtual RQ Prepare(RQ request)
        {
            return request;
        }

        protected virtual RS Prepare(RS response)
        {
            return response;
        }

        private void EnsureSceneCancelSubscription()
        {
            // Guards against adding the handler twice, which would raise the cancel signal twice
            // per scene change.
            if (_onActiveSceneChanged != null)
                return;

            _onActiveSceneChanged = OnActiveSceneChanged;
            SceneManager.activeSceneChanged += _onActiveSceneChanged;
        }

        private void OnActiveSceneChanged(Scene oldScene, Scene newScene)
        {
            if (_cancelOnSceneChanged.HasObservers)
                _cancelOnSceneChanged.OnNext(Unit.Default);
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;

            _tickSubscription?.Dispose();
            _tickSubscription = null;

            // Pending requests end at once with this exception. SetError keeps any response that
            // already arrived, so those holders still deliver their response.
            _orderProcessor.CancelAll(new ObjectDisposedException(GetType().Name));

            if (_onActiveSceneChanged != null)
            {
                SceneManager.activeSceneChanged -= _onActiveSceneChanged;
                _onActiveSceneChanged = null;
            }

            _cancelOnSceneChanged.OnCompleted();
            _cancelOnSceneChanged.Dispose();
        }

        public IObservable<RS> Request(RQ request, string path) => Request(request, _cancelOnSceneChanged, path);

        private IObservable<RS> Request(RQ request, IObservable<Unit> cancel, string path)
        {
            // Prepare runs once, when Request is called. Packing and order registration happen on
            // each subscription, so the order follows subscription order, not call order.
            var prepared = Prepare(request);

            return Observable.Create<RS>(observer =>
            {
                // The holder gets the next sequence number. Its observer is notified only when the
                // processor drains that order.
                var holder = _orderProcessor.Register(observer);
                var order = holder.Order;

                // A timeout surfaces as an error. A scene-change cancel completes the stream with
                // no value, which the completion handler reports as OperationCanceledException.
                // After a normal reply, that completion error is dropped, because the holder
                // already has a result or was removed from pending.
                var inner = _restService.PostAndGetBytes(path, _packetPacker.Pack(prepared))
                    .TakeUntil(cancel)
                    .Timeout(TimeSpan.FromMilliseconds(_config.TimeoutMls))
                    .Subscribe(bytes =>
                        {
                            // Unpack or Prepare failures are routed to the same order as errors,
                            // so ordering continues past a bad payload.
                            try
                            {
                                var res = _packetUnPacker.Unpack(bytes);
                                res = Prepare(res);
                                _orderProcessor.OnResponse(order, res);
                            }
                            catch (Exception ex)
                            {
                                _orderProcessor.OnError(order, ex);
                            }
                        },
                        err => { _orderProcessor.OnError(order, err); },
                        () => { _orderProcessor.OnError(order, new OperationCanceledException("Request cancelled")); }
                    );
                // Cancel first, so a later Complete skips the observer. The error call then only
                // matters if no result was recorded yet, and it lets Drain move past this order.
                return Disposable.Create(() =>
                {
                    holder.Cancel();
                    inner.Dispose();
                    _orderProcessor.OnError(order, new OperationCanceledException("Subscription disposed"));
                });
            });
        }
    }
}
