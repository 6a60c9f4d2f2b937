using System;
using UnityEngine;
using UnityEngine.Networking;

namespace org.ElvoMex.Internal.Transports
{
    public static class WebHelper
    {
        public static string GetWebSocketUrl(string path = "/ws", string url = null)
        {
            try
            {
                string baseUrl = url ?? Application.absoluteURL;

                if (!baseUrl.StartsWith("http"))
                {
                    baseUrl = "http://" + baseUrl; // наивный фикс
                }

                Uri uri = new Uri(baseUrl);
                // Only https maps to wss; every other scheme gives ws.
                string scheme = uri.Scheme == "https" ? "wss" : "ws";
                string host = uri.Host;

                if (uri.Port != -1 && uri.Port != 80 && uri.Port != 443)
                {
                    host += ":" + uri.Port;
                }

                Debug.Log($"{scheme}://{host}{path}");
                return $"{scheme}://{host}{path}";
            }
            catch (Exception ex)
            {
                Debug.LogError($"error create WebSocket URL for {url}: {ex.Message}");
                // On any failure, such as a null or unparsable URL, it falls back to a local
                // address with the requested path.
                return "ws://localhost:8080" + path;
            }
        }

        public static string GetBaseUrl(string url = null)
        {
            try
            {
                string baseUrl = url ?? Application.absoluteURL;

                if (!baseUrl.StartsWith("http"))
                {
                    baseUrl = "http://" + baseUrl;
                }

                Uri uri = new Uri(baseUrl);
                string scheme = uri.Scheme;
                string host = uri.Host;

                if (uri.Port != -1 && uri.Port != 80 && uri.Port != 443)
                {
                    host += ":" + uri.Port;
                }

                string result = $"{scheme}://{host}";
                Debug.Log($"Base URL: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Debug.LogError($"error create base URL: {ex.Message}");
                // Callers get an empty string on failure and must handle it.
                return "";
            }
        }
    }
}
