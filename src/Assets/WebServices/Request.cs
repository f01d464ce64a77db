using System;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.WebServices
{
    /// <summary>
    /// Base class used for sending web requests. Methods related to sending request are in the <see cref="MobileServices"/> class.
    /// </summary>
    class Request : IDisposable
    {
        public UnityWebRequest request;

        /// <summary>
        /// Represents constructor for objects of <see cref="Request"/> class.
        /// </summary>
        /// <param name="url">URL to which request will be sent</param>
        /// <param name="method">HttpMethod, GET/POST/PATCH/...</param>
        public Request(string url, Method method)
        {
            // The HTTP verb is taken from the enum name, so Method members must spell valid verbs
            // such as GET, POST or PATCH.
            request = new UnityWebRequest(url, method.ToString());
            // A buffer download handler is required so downloadHandler.text is available to
            // GetResult and ParseResult.
            request.downloadHandler = new DownloadHandlerBuffer();
            // Requests made before login carry no Authorization header; a whitespace-only token
            // counts as absent.
            if (!String.IsNullOrWhiteSpace(GameController.storage.student.api_token))
            {
                request.SetRequestHeader("Accept", "application/json");
                request.SetRequestHeader("Authorization", "Bearer " + GameController.storage.student.api_token);
            }
        }

        /// <summary>
        /// Adds additional headers to request
        /// </summary>
        /// <param name="key">Header name</param>
        /// <param name="value">Header value</param>
        public void AddHeader(string key, string value)
        {
            request.SetRequestHeader(key, value);
        }

        /// <summary>
        /// Adds body to request in a form of UnityWebRequest.uploadHandler parameter
        /// </summary>
        /// <param name="bodyJsonString">JsonUtility.ToJson(someObject)</param>
        public void AddBody(string bodyJsonString)
        {
            // UnityWebRequest keeps a single upload handler, so a second body is refused with a
            // warning and the first body is kept.
            if (request.uploadHandler != null)
            {
                Debug.LogWarning("Request body can only be set once");
                return;
            }
            // The body is always sent as UTF-8 bytes.
            var bodyRaw = new System.Text.UTF8Encoding().GetBytes(bodyJsonString);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        }

        /// <summary>
        /// Parse result from <see cref="request"/> member and pass it to the callback. In the case of an error status or empty body an error response is passed.
        /// </summary>
        public void ParseResult(Action<Response> callback = null)
        {
            // With no callback the response is not inspected at all; the request is only disposed.
            if (callback == null)
            {
                Dispose();
                return;
            }

            var result = GetResult();
            if (result.IsError == true)
            {
                // The query string is cut off before logging so ids, tokens and emails passed as
                // parameters stay out of the log.
                var logUrl = request.url == null ? null : request.url.Split('?')[0];
                Debug.LogWarning("Response error status:" + result.StatusCode + " code:" + request.responseCode + " error:" + result.ErrorMessage + " request url:" + logUrl);
                // The error response still carries the raw body so callers can read a server error
                // message.
                callback(new Response(result.ErrorMessage, result.StatusCode, request.url, request.downloadHandler.text));
            }
            else
            {
                callback(new Response(result.StatusCode, request.url, request.downloadHandler.text));
            }

            // The request is disposed after the callback returns, so callbacks must copy anything
            // they need from the Response and not from the UnityWebRequest.
            Dispose();
        }

        /// <summary>
        /// Check if response we received from web server contains any error ( status code is not 2xx, empty body)
        /// </summary>
        /// <returns>Response object with IsError set to true and ErrorMessage filled in case of error, otherwise returns not error object</returns>
        private Response GetResult()
        {
            // A network failure leaves responseCode at 0, which parses to the numeric value 0 and
            // then counts as an error because it is below 200.
            var status = (System.Net.HttpStatusCode)Enum.Parse(typeof(System.Net.HttpStatusCode), request.responseCode.ToString());
            Response returnResponse = new Response(status);
            if (returnResponse.IsError)
            {
                returnResponse.ErrorMessage = "Response failed with status: " + status.ToString();
                return returnResponse;
            }
            // A 2xx reply with an empty body is treated as an error, so endpoints that answer 204
            // No Content always reach callers as failures.
            if (String.IsNullOrEmpty(request.downloadHandler.text))
            {
                returnResponse.IsError = true;
                returnResponse.ErrorMessage = "Response has empty body";
                return returnResponse;
            }

            return returnResponse;
        }

        public void Dispose()
        {
            request.Dispose();
        }
    }

    /// <summary>
    /// Represents result of sending requests to web server (weather it is successful of failed)
    /// </summary>
    public class Response
    {
        public bool IsError;
        public string ErrorMessage;
        public string Url;
        public HttpStatusCode StatusCode;
        public string Content;
        /// <summary>
        /// Constructor that is used by <see cref="Request"/> class to determine the error state from the status code
        /// </summary>
        /// <param name="statusCode">HTTP status code from response message</param>
        public Response(HttpStatusCode statusCode)
        {
            this.StatusCode = statusCode;
            // Only 200 to 299 counts as success; redirects and informational codes are errors.
            this.IsError = (int)statusCode < 200 || (int)statusCode >= 300;
        }

        /// <summary>
        /// Constructor that is used by <see cref="Request"/> class when parsing result in case no error happened
        /// </summary>
        /// <param name="statusCode">HTTP status code from response message</param>
        /// <param name="url">URL related to request that previously lead to current response</param>
        /// <param name="text">Response body, usually a json string</param>
        public Response(HttpStatusCode statusCode, string url, string text)
        {
            this.IsError = false;
            this.Url = url;
            this.ErrorMessage = null;
            this.StatusCode = statusCode;
            this.Content = text;
        }

        /// <summary>
        /// Constructor that is used by <see cref="Request"/> class when parsing result in case error happened
        /// </summary>
        /// <param name="statusCode">HTTP status code from response message</param>
        /// <param name="url">URL related to request that previously lead to current response</param>
        /// <param name="error">String containing more details of happened error, if there is any</param>
        /// <param name="text">Response body, usually a json string</param>
        public Response(string error, HttpStatusCode statusCode, string url, string text)
        {
            this.IsError = true;
            this.Url = url;
            this.ErrorMessage = error;
            this.StatusCode = statusCode;
            this.Content = text;
        }

        /// <summary>
        /// Attempt to parse body content of the response to expected type once we know it is not eror response (<see cref="Response.IsError"/>)
        /// </summary>
        /// <typeparam name="T">Expected type to which content of the response is to be parsed</typeparam>
        /// <returns>Intance of the expected type filled with json content of the response. If parsing fails the default value is returned and the error is set</returns>
        public T TryParseJson<T>()
        {
            // If parsing throws, default(T) is returned, null for classes, and IsError is set so
            // callers must check it again after parsing.
            T o = default(T);
            try
            {
                // JsonUtility cannot fill nullable ints or dictionaries, so such fields keep their
                // defaults after parsing.
                o = JsonUtility.FromJson<T>(Content);
                return o;
            }
            catch (Exception e)
            {
                IsError = true;
                ErrorMessage = "Failed to parse object of type: " + typeof(T) + " Exception message: " + e.Message;
                return o;
            }
        }
    }
}
