/*
 * Sends level requests to a server and passes each reply to the caller's callbacks. GetAll,
 * PostLevel and DeleteLevel build a URL from serverURL and start the Send coroutine on this
 * component. They return at once, and a callback runs in a later frame. Send issues the request
 * and routes the reply: request errors and a body of exactly "Failed" go to onError, and any other
 * body goes to callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Core.Data
{
    public class DataManager : MonoBehaviour
    {
        public string serverURL;
        private static DataManager _instance;
        /// <summary>
        /// Null until a DataManager has woken. After that it stays the first one that woke, until
        /// DisposeObject clears it.
        /// </summary>
        public static DataManager Instance
        {
            get
            {
                return _instance;
            }
        }

        private WWW _www;

        private void Awake()
        {
            if(_instance == null)
            {
                _instance = this;
            }
        }

        /// <summary>
        /// Fetches the level list and hands the raw reply text to callback unparsed.
        /// </summary>
        public void GetAll(UnityAction<string> callback, UnityAction<string> onError = null)
        {
            string requestString = serverURL + "/api/level";
            StartCoroutine(Send(RequestType.GET, requestString, callback: callback, onError: onError));
        }

        /// <summary>
        /// levelData is sent as the UTF-8 JSON body. It must not be null, because encoding a null
        /// string throws inside Send.
        /// </summary>
        public void PostLevel(string levelData, UnityAction<string> callback, UnityAction<string> onError = null)
        {
            string requestString = serverURL + "/api/level";
            StartCoroutine(Send(RequestType.POST, requestString, data: levelData, callback: callback, onError: onError));
        }

        public void DeleteLevel(string levelId, UnityAction<string> callback, UnityAction<string> onError = null)
        {
            // Escaping keeps the id a single path segment: "a b/c" becomes "a%20b%2Fc".
            string requestString = serverURL + "/api/level/" + Uri.EscapeDataString(levelId);
            StartCoroutine(Send(RequestType.DELETE, requestString, callback: callback, onError: onError));
        }

        private IEnumerator Send(RequestType requestType, string requestString, string data = null,
            UnityAction<string> callback = null, UnityAction<string> onError = null, UnityAction<float> progressCallback = null)
        {
            switch (requestType)
            {
                case RequestType.GET:
                case RequestType.DELETE:
                    // A DELETE reads its reply as a GET does.
                    using (UnityWebRequest req = requestType == RequestType.GET ? UnityWebRequest.Get(requestString)
                        : new UnityWebRequest(requestString, "DELETE") { downloadHandler = new DownloadHandlerBuffer() })
                    {
                        // Suspends the coroutine until the request finishes. The using block
                        // disposes the request after its reply is handled.
                        yield return req.Send();

                        if (req.isError)
                        {
                            if (onError != null) onError(req.error);
                        }
                        else
                        {
                            // The server can report failure inside a successful reply by answering
                            // with the literal text "Failed". Any other text, even an empty one,
                            // counts as success.
                            if (req.downloadHandler.text != "Failed")
                            {
                                if (callback != null) callback(req.downloadHandler.text);
                            }
                            else
                            {
                                if (onError != null) onError("Failed");
                            }
                        }
                    }
                    break;
                    
                case RequestType.POST:
                    UnityWebRequest request = new UnityWebRequest(requestString, "POST");
                    byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(data);
                    request.chunkedTransfer = false;
                    request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                    request.downloadHandler = new DownloadHandlerBuffer();
                    request.SetRequestHeader("Content-Type", "application/json");

                    yield return request.Send();
                    if (request.isError)
                    {
                        if (onError != null) onError(request.error);
                    }
                    else
                    {
                        if (request.downloadHandler.text != "Failed")
                        {
                            if (callback != null) callback(request.downloadHandler.text);
                        }
                        else
                        {
                            if (onError != null) onError("Failed");
                        }
                    }
                    // The POST request is not in a using block, so it is released here, after its
                    // callbacks have run.
                    request.Dispose();
                    break;
            }
        }

        /// <summary>
        /// Clears the static reference so that a later DataManager can register in Awake. The
        /// component itself is not destroyed.
        /// </summary>
        public void DisposeObject()
        {
            _instance = null;
        }

        private enum RequestType
        {
            GET,
            POST,
            UPDATE,
            DELETE
        }
    }
}
