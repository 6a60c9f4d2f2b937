/*
 * Sends GET and POST requests with UnityWebRequest and exposes them as UniRx observables. Each
 * public method wraps a private coroutine in Observable.FromCoroutine, so a request starts only
 * when subscribed and its cancellation token fires when the subscription is disposed. The
 * coroutines join the base URL and the point, apply the shared headers, poll once per frame until
 * done, then push a single result or an error. Typed variants decode JSON with JsonUtility on top
 * of the string results.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace org.ElvoMex.Internal.Http
{
    public class RestApiService
    {
        private string _baseUrl;
        private Dictionary<string, string> _headers;
        private ILog _logger;
        /// <summary>
        /// When true, response logs show only the byte length and omit the body text.
        /// </summary>
        private bool _isBinary;

        public RestApiService(string baseUrl, Dictionary<string, string> headers, ILog logger = null, bool isBinary = false)
        {
            _baseUrl = baseUrl;
            _headers = headers;
            _logger = logger ?? LogManager.GetLogger("HTTP");
            _isBinary = isBinary;
        }

        public IObservable<string> Get(string point)
        {
            return Observable.FromCoroutine<string>((observer, cancel) => this.Get(point, observer, cancel));
        }

        public IObservable<UnityWebRequest> PostRaw(string point, string json)
        {
            // The UTF-8 bytes convert implicitly to an ArraySegment<byte> covering the whole
            // array.
            return Observable.FromCoroutine<UnityWebRequest>((observer, cancel) =>
                this.Post(point, Encoding.UTF8.GetBytes(json), observer, cancel));
        }

        public IObservable<string> Post(string point, string json)
        {
            // The body text is read inside OnNext, before the coroutine's delayed Dispose.
            return PostRaw(point, json).Select(res => res.downloadHandler.text);
        }

        public IObservable<byte[]> PostAndGetBytes(string point, ArraySegment<byte> body)
        {
            return Observable.FromCoroutine<UnityWebRequest>((observer, cancel) => this.Post(point, body, observer, cancel))
                .Select(res => res.downloadHandler.data);
        }

        public IObservable<T> Get<T>(string point)
        {
            // If JsonUtility throws on bad JSON, the Select reports that to the subscriber as
            // OnError.
            return this.Get(point).Select(JsonUtility.FromJson<T>);
        }

        public IObservable<T> Post<T>(string point, string json)
        {
            return this.Post(point, json).Select(JsonUtility.FromJson<T>);
        }

        private IEnumerator Get(string point, IObserver<string> observer, CancellationToken token = default)
        {
            // This is a plain concatenation with no separator added, so "api" + "/items" gives
            // "api/items".
            var url = $"{_baseUrl}{point}";
            _logger.Debug($"GET {url}");
            var request = UnityWebRequest.Get($"{_baseUrl}{point}");
            // The timeout is a fixed 5 seconds and does not come from any setting passed in.
            request.timeout = 5;

            foreach (var header in _headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }

            var operation = request.SendWebRequest();

            while (!operation.isDone && !token.IsCancellationRequested)
            {
                yield return null;
            }

            // A cancelled request is aborted and disposed, then reported as OnError instead of
            // finishing silently.
            if (token.IsCancellationRequested)
            {
                request.Abort();
                request.Dispose();
                observer.OnError(new HttpProtoException("Canceled"));
                yield break;
            }

            if (request.result == UnityWebRequest.Result.Success)
            {
                _logger.Debug(_isBinary ? $"GET RESPONSE {request.downloadHandler.data.Length}" : $"GET RESPONSE {request.downloadHandler.data.Length} {request.downloadHandler.text}");
                observer.OnNext(request.downloadHandler.text);
                observer.OnCompleted();
            }
            else
            {
                // Any non-success result, such as a connection failure or an HTTP error status, is
                // wrapped with the request in HttpProtoException.
                observer.OnError(new HttpProtoException(request));
            }

            // Disposal waits one second after the observer has been notified.
            yield return new WaitForSeconds(1);
            request.Dispose();
        }

        private IEnumerator Post(string point, ArraySegment<byte> bodyRaw, IObserver<UnityWebRequest> observer,
            CancellationToken token = default)
        {
            var url = $"{_baseUrl}{point}";
            _logger.Debug($"POST {url}, {bodyRaw.Count}");
            var request = new UnityWebRequest(url, "POST");
            // ToArray copies just the segment's Count bytes, starting from its Offset.
            request.uploadHandler = new UploadHandlerRaw(bodyRaw.ToArray());
            // A DownloadHandlerBuffer is attached so that both downloadHandler.text and
            // downloadHandler.data can be read from the response.
            request.downloadHandler = new DownloadHandlerBuffer();
            request.timeout = 5;

            foreach (var header in _headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }

            var operation = request.SendWebRequest();
            while (!operation.isDone && !token.IsCancellationRequested)
            {
                yield return null;
            }

            if (token.IsCancellationRequested)
            {
                request.Abort();
                request.Dispose();
                observer.OnError(new HttpProtoException("Canceled"));
                yield break;
            }

            if (request.result == UnityWebRequest.Result.Success)
            {                
                _logger.Debug(_isBinary ? $"POST RESPONSE {request.downloadHandler.data.Length}" : $"POST RESPONSE {request.downloadHandler.data.Length} {request.downloadHandler.text}");
                // The whole request is emitted, and callers map it to text or bytes; it stays
                // readable for the one-second wait before Dispose.
                observer.OnNext(request);
                observer.OnCompleted();
            }
            else
            {
                observer.OnError(new HttpProtoException(request));
            }

            yield return new WaitForSeconds(1);

            request.Dispose();
        }
    }
}
