/*
 * Gives derived services three ways to fetch text or bytes from a URL. RequestAsync and
 * RequestAsyncBytes build a Unity WWW through GetWWW, run it as a coroutine started by
 * Env.JobManager, and pass the outcome to the callback once the download ends. Request fetches
 * synchronously through Env.WebClient and turns exceptions and null content into response codes.
 * The generic requestWorker handlers wrap Request for a BackgroundWorker: one RequestData object
 * goes from DoWork to RunWorkerCompleted, and the callback is then handed to
 * Env.CallbackDispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using UnityEngine;
using Core;

namespace Core.Services
{
    public abstract class WebService
    {
        protected WebService()
        {
        }

        /// <summary>
        /// The base address depends on the CoreController flag: when it is set, the URL comes from
        /// GameProperties; otherwise MelviNexDataSet's default is used.
        /// </summary>
        protected string ServerUrl
        {
            get
            {
                if (CoreController.Instance.useGamePropertiesServerUrl)
                {
                    // Old game just use game properties;
                    return MelviNex.DataEntities.GameProperties.Instance.server.url;
                }
                else
                {
                    // This is a new game just use the default.
                    return MelviNexDataSet.ServerDefaultUrl;
                }
            }
        }

        /// <summary>
        /// Non-empty postData makes a POST: byte arrays become binary fields and every other value
        /// becomes a string field, with null sent as an empty string. Empty or null postData gives
        /// a POST only when forcePost is set, and a GET otherwise.
        /// </summary>
        private WWW GetWWW(string url, Dictionary<string, object> postData, bool forcePost)
        {
            // unity WWW class uses a WWWForm to encapsulate post form data for the POST request
            WWWForm form = null;

            // Populate the WWW form with the post data if it exists
            if (postData != null && postData.Count > 0)
            {
                form = new WWWForm();

                foreach (var x in postData)
                {
                    if (x.Value is byte[])
                    {
                        form.AddBinaryData(x.Key, (byte[])x.Value);
                    }
                    else
                    {
                        string value = (x.Value == null) ? String.Empty : x.Value.ToString();
                        form.AddField(x.Key, value);
                    }
                }

                // The fields are logged after the form is built. Byte arrays are logged by length
                // only, and null values show as NULL.
                Env.Logger.LogInfo("POST Form Start");
                foreach (var x in postData)
                {
                    if (x.Value is byte[])
                    {
                        Env.Logger.LogInfo(x.Key + ": " + ((byte[])x.Value).Length + " bytes");
                    }
                    else
                    {
                        Env.Logger.LogInfo(x.Key + ": " + ((x.Value == null) ? "NULL" : x.Value.ToString()));
                    }
                }
                Env.Logger.LogInfo("Form End");
            }
            else if(forcePost)
            {
                form = new WWWForm();
                // The placeholder field gives the form some content, so WWW is still built with a
                // form and the request stays a POST.
                form.AddField("param", "value");
                Env.Logger.LogInfo("No form data in POST");
            }
            else
            {
                Env.Logger.LogInfo("Making GET request");
            }

            WWW www;

            if (form != null)
            {
                www = new WWW(url, form);
            }
            else
            {
                www = new WWW(url);
            }

            return www;
        }

        private IEnumerator DoBianryWebRequest(Action<WebServiceResponse, byte[]> callback, string url, Dictionary<string, object> postData, bool forcePost = false)
        {
            Env.Logger.LogInfo("Making Unity WWW Binary request to " + url);
            var www = GetWWW(url, postData, forcePost);

            // Yielding the WWW suspends the coroutine until the download finishes, so error and
            // bytes are read only after completion.
            yield return www;

            // An empty error means success. On failure the callback gets badResponse and null.
            // Each branch calls the callback exactly once.
            if (string.IsNullOrEmpty(www.error))
            {
                // success
                Env.Logger.LogInfo("Received " + ((www.bytes == null) ? "NULL" : www.bytes.Length.ToString()) + " bytes of binary data ");
                callback(WebServiceResponse.ok, www.bytes);
            }
            else
            {
                // fail
                Env.Logger.LogError("Request failed with UnityWWW binary request - " + www.error);

                callback(WebServiceResponse.badResponse, null);
            }
        }

        private IEnumerator DoTextWebRequest(Action<WebServiceResponse, string> callback, string url, Dictionary<string, object> postData, bool forcePost = false)
        {
            Env.Logger.LogInfo("Making Unity WWW text request to " + url);
            WWW www = GetWWW(url, postData, forcePost);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // success
                Env.Logger.LogInfo("Received " + ((www.text == null) ? "NULL" : www.text.Length.ToString()) + " characters of text data ");

                callback(WebServiceResponse.ok, www.text);
            }
            else
            {
                // fail
                Env.Logger.LogError("Request failed with UnityWWW text request - " + www.error);

                callback(WebServiceResponse.badResponse, null);
            }
        }

        /// <summary>
        /// Returns at once. The callback runs later, from the coroutine, after the download
        /// completes.
        /// </summary>
        protected void RequestAsyncBytes(Action<WebServiceResponse, byte[]> callback, string url, Dictionary<string, object> postData, bool forcePost)
        {
            Env.JobManager.StartWork(DoBianryWebRequest(callback, url, postData, forcePost));
        }

        protected void RequestAsync(Action<WebServiceResponse, string> callback, string url, Dictionary<string, object> postData, bool forcePost)
        {
            Env.JobManager.StartWork(DoTextWebRequest(callback, url, postData, forcePost));
        }

        /// <summary>
        /// A single instance carries the inputs into the worker and the results back out, through
        /// e.Argument and then e.Result.
        /// </summary>
        private class RequestData<T> where T : class
        {
            public Action<WebServiceResponse, T> Callback { get; set; }
            public string Url { get; set; }
            public T Content { get; set; }
            public Dictionary<string, object> PostData { get; set; }
            public WebServiceResponse Response { get; set; }
        }

        /// <summary>
        /// The callback is handed to CallbackDispatcher together with the stored response and
        /// content. When the callback is null, nothing is dispatched.
        /// </summary>
        private void requestWorker_RunWorkerCompleted<T>(object sender, RunWorkerCompletedEventArgs e) where T : class
        {
            var data = e.Result as RequestData<T>;

            if (data.Callback != null)
            {
                Env.CallbackDispatcher.Dispatch(data.Callback, data.Response, data.Content);
            }
        }

        /// <summary>
        /// Runs the synchronous Request on the worker and stores the response code and content on
        /// the same RequestData. It then sets that object as e.Result for the completion handler.
        /// </summary>
        private void requestWorker_DoWork<T>(object sender, DoWorkEventArgs e) where T : class
        {
            var data = e.Argument as RequestData<T>;
            T content;

            data.Response = Request(out content, data.Url, data.PostData);
            data.Content = content;

            e.Result = data;
        }

        /// <summary>
        /// T picks the client call: string uses GetText and byte[] uses GetBytes. Any other T
        /// throws NotSupportedException, and the catch turns it into connectionFailed. For example,
        /// Request&lt;object&gt; returns connectionFailed, because object is assignable to neither
        /// type. content stays null on every non-ok return.
        /// </summary>
        protected WebServiceResponse Request<T>(out T content, string url, Dictionary<string, object> postData) where T:class
        {
            T data;
            content = null;

            try
            {
                Env.Logger.LogInfo("Making request to " + url);

                if (typeof(string).IsAssignableFrom(typeof(T)))
                {
                    data = Env.WebClient.GetText(url, postData) as T;
                }
                else if (typeof(byte[]).IsAssignableFrom(typeof(T)))
                {
                    data = Env.WebClient.GetBytes(url, postData) as T;
                }
                else
                {
                    throw new NotSupportedException("Unsupported request type " + typeof(T).Name);
                }

                Env.Logger.LogInfo("Received content from " + url);
            }
            catch (Exception ex)
            {
                Env.Logger.LogError(ex);
                return WebServiceResponse.connectionFailed;
            }

            // Null covers both a null result from the client and a failed 'as T' conversion.
            // Either case gives badResponse.
            if (data == null)
            {
                Env.Logger.LogWarning("Received an empty response when making a request to " + url);

                return WebServiceResponse.badResponse;
            }

            content = data;
            return WebServiceResponse.ok;
        }
    }
}
