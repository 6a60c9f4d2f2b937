/*
 * Releases responses to their observers in the order requests were registered, even when replies
 * arrive out of order. OnResponse, OnError and Tick each record their change and then run Drain.
 * Drain delivers the expected order as soon as it is ready. It flushes ready holders left behind
 * the cursor as expired. When the expected order is still missing, it lets the cursor jump to a
 * later response that has waited longer than the latency window.
 */
using System;
using System.Collections.Generic;

namespace org.ElvoMex.Internal.Http
{
    public class HttpResponseOrderProcessor<RS>
    {
        public int PendingCount => _pending.Count;
        private readonly Action<RS> _setExpired;
        private readonly Action<RS, bool, long> _onDelivered;
        private readonly float _latencySeconds;

        private readonly Dictionary<long, HttpResponseHolder<RS>> _pending = new();
        /// <summary>
        /// Next order to deliver. It starts at 1 because the first Register pre-increments
        /// _orderCurrent from 0.
        /// </summary>
        private long _orderNext = 1;
        private long _orderCurrent;
        private float _timeCurrent;

        public HttpResponseOrderProcessor(Action<RS> setExpired, float latencyMls,
            Action<RS, bool, long> onDelivered = null)
        {
            _setExpired = setExpired ?? throw new ArgumentNullException(nameof(setExpired));
            // Float division, for example 250 ms gives 0.25 s.
            _latencySeconds = latencyMls / 1000;
            _onDelivered = onDelivered;
        }

        public HttpResponseHolder<RS> Register(IObserver<RS> observer)
        {
            var order = ++_orderCurrent;
            var holder = new HttpResponseHolder<RS>(order, observer);
            _pending[order] = holder;
            return holder;
        }

        public void OnResponse(long order, RS response)
        {
            // Orders that were never registered or were already delivered are ignored, so late or
            // repeated results do nothing.
            if (!_pending.TryGetValue(order, out var holder))
                return;


            holder.SetResponse(response, _timeCurrent);


            Drain();
        }


        public void OnError(long order, Exception ex)
        {
            if (!_pending.TryGetValue(order, out var holder))
                return;

            holder.SetError(ex);

            Drain();
        }

        public void Tick(float deltaTime)
        {
            _timeCurrent += deltaTime;
            Drain();
        }

        public void CancelAll(Exception ex)
        {
            // The snapshot is taken and the dictionary cleared before any observer runs. A
            // response already stored wins over ex.
            var list = new List<HttpResponseHolder<RS>>(_pending.Values);
            _pending.Clear();
            foreach (var h in list)
            {
                h.SetError(ex);
                h.Complete();
            }
        }

        private void Drain()
        {
            while (true)
            {
                // Fast path: the expected order is ready, so it is delivered and the cursor
                // advances by one.
                if (_pending.TryGetValue(_orderNext, out var cur))
                {
                    if (cur.HasResponse || cur.HasError)
                    {
                        _pending.Remove(_orderNext);
                        cur.Complete();

                        if (cur.HasResponse)
                            _onDelivered?.Invoke(cur.Response, false, cur.Order);

                        _orderNext++;
                        continue;
                    }
                }

                // Holders below the cursor exist only after a jump skipped them. The lowest ready
                // one is marked expired and then delivered; errors pass through unmarked.
                HttpResponseHolder<RS> priorReady = null;

                foreach (var h in _pending.Values)
                {
                    if (h.Order < _orderNext)
                    {
                        if (h.HasResponse || h.HasError)
                        {
                            if (priorReady == null || h.Order < priorReady.Order)
                                priorReady = h;
                        }
                    }
                }

                if (priorReady != null)
                {
                    if (priorReady.HasResponse)
                        _setExpired(priorReady.Response);

                    _pending.Remove(priorReady.Order);
                    priorReady.Complete();

                    if (priorReady.HasResponse)
                        _onDelivered?.Invoke(priorReady.Response, true, priorReady.Order);

                    continue;
                }

                // Example: latency 0.5 s, order 1 unanswered, order 2 answered at t=1.0. A Tick
                // reaching t=1.6 gives 0.6 > 0.5, so the cursor jumps to 2 and delivers it. If
                // order 1 replies later, it is delivered as expired. Errors never trigger a jump.
                HttpResponseHolder<RS> jumpTo = null;

                foreach (var h in _pending.Values)
                {
                    if (h.Order > _orderNext)
                    {
                        if (h.HasResponse && _timeCurrent - h.TimeSetResponse > _latencySeconds)
                        {
                            if (jumpTo == null || h.Order < jumpTo.Order)
                                jumpTo = h;
                        }
                    }
                }

                // Nothing is deliverable yet; later results or ticks will call Drain again.
                if (jumpTo == null)
                    break;

                _orderNext = jumpTo.Order;
            }
        }
    }
}
