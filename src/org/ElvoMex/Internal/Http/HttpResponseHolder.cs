/*
 * Holds one request's slot in ordered delivery. It keeps the first outcome only, response or
 * error, plus the clock time the response arrived. Complete then hands that outcome to the
 * observer exactly once, unless the holder was cancelled.
 */
using System;

namespace org.ElvoMex.Internal.Http
{
    public class HttpResponseHolder<RS>
    {
        public long Order { get; }
        public IObserver<RS> Observer { get; }

        public RS Response { get; private set; }
        public Exception Error { get; private set; }
        
        /// <summary>
        /// Time on the processor's accumulated clock. The processor compares it with the latency
        /// window to decide when a later response may go ahead of earlier ones.
        /// </summary>
        public float TimeSetResponse { get; private set; }

        public bool HasResponse { get; private set; }
        public bool HasError { get; private set; }
        public bool IsCancelled { get; private set; }
        public bool IsComplete { get; private set; }

        public HttpResponseHolder(long order, IObserver<RS> observer)
        {
            Order = order;
            Observer = observer;
        }

        public void SetResponse(RS response, float now)
        {
            if (HasResponse || HasError)
                return;
            Response = response;
            TimeSetResponse = now;
            HasResponse = true;
        }

        public void SetError(Exception error)
        {
            if (HasResponse || HasError)
                return;
            Error = error;
            HasError = true;
        }

        public void Cancel()
        {
            IsCancelled = true;
        }

        public void Complete()
        {
            if (IsComplete)
                return;

            IsComplete = true;

            // A cancelled holder is marked complete but its observer gets nothing, not even
            // OnCompleted.
            if (IsCancelled)
                return;
            
            
            if (HasResponse)
                Observer.OnNext(Response);
            else if (HasError)
                Observer.OnError(Error);
            
            // When neither outcome was set, the observer sees only OnCompleted.
            Observer.OnCompleted();
        }
    }
}
