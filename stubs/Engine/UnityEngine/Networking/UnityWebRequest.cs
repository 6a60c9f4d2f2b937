// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient, polled by the frame loop through isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new();
        private readonly string _url;
        private readonly string _method;
        private readonly Dictionary<string, string> _headers = new();
        private readonly CancellationTokenSource _cancel = new();

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        public UploadHandlerRaw uploadHandler { get; set; }

        public DownloadHandlerBuffer downloadHandler { get; set; }

        public int timeout { get; set; }

        public Result result { get; private set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            // The request runs on the thread pool, not on the frame loop's thread as in Unity, so
            // isDone can turn true at any moment; it is written last, after result, responseCode,
            // error and the downloaded data, so those hold their final values once isDone reads
            // true.
            Task.Run(async () =>
            {
                try
                {
                    if (timeout > 0)
                    {
                        _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                    }

                    using var message = new HttpRequestMessage(new HttpMethod(_method), _url);
                    if (uploadHandler != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data);
                    }

                    foreach (var (name, value) in _headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(name, value))
                        {
                            message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                            message.Content.Headers.TryAddWithoutValidation(name, value);
                        }
                    }

                    using var response = await _client.SendAsync(message, _cancel.Token);
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null)
                    {
                        downloadHandler.data = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                    }

                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = response.IsSuccessStatusCode ? null : $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
                catch (Exception ex)
                {
                    result = Result.ConnectionError;
                    error = ex is OperationCanceledException ? "Request aborted or timed out" : ex.Message;
                }

                operation.isDone = true;
            });
            return operation;
        }

        public void Abort() => _cancel.Cancel();

        public void Dispose() => _cancel.Dispose();
    }

    public class UnityWebRequestAsyncOperation
    {
        private volatile bool _isDone;

        public bool isDone
        {
            get => _isDone;
            internal set => _isDone = value;
        }
    }

    public class UploadHandlerRaw
    {
        internal readonly byte[] data;

        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandlerBuffer
    {
        public byte[] data { get; internal set; } = Array.Empty<byte>();

        public string text => Encoding.UTF8.GetString(data);
    }
}
