/*
 * Sends one GET or POST through HttpWebRequest and reports the outcome once, through a callback
 * whose args carry a display message and, on success, the decoded body. Get and Post follow the
 * same path: check connectivity, mark the request as running, build headers with AddHeader, start
 * the timeout countdown, await the response, store cookies, read the body with
 * HandleResponseStream and pass the args to OnComplete. OnComplete detaches the callback after
 * firing it, so whichever of the response path, the timeout or Abort comes first decides what the
 * caller sees, and later reports reach nobody. Cookies from the last response that carried any are
 * kept in a static field and sent again on later requests from any instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Windows.Networking.Connectivity;

namespace CylaLor
{
    public class HttpRequest
    {

        /// <summary>
        /// Set once Get or Post pass the network check and cleared by OnComplete or the timeout;
        /// the countdown reports a timeout only while this is still true.
        /// </summary>
        public bool IsExcuting { get; private set; }
        /// <summary>
        /// Seconds the countdown waits before reporting a timeout.
        /// </summary>
        private int _timeoutThreshold = 5;

        /// <summary>
        /// Message is filled for every outcome; ResponseEntity starts as an empty string only on
        /// the success path and stays null on every failure.
        /// </summary>
        public class RequestCompleteArgs : EventArgs
        {
            public string Message { get; set; }
            public string ResponseEntity { get; set; }
        }

        private string _url;
        /// <summary>
        /// Kept private so it can be fired once and then set to null; null means no further report
        /// will be delivered.
        /// </summary>
        private event EventHandler<RequestCompleteArgs> OnRequestComplete;
        private Dictionary<string, string> _customHeaders;

        private bool _keepCookie;

        private bool _compress;

        /// <summary>
        /// compress chooses the Accept-Encoding value that AddHeader sends, customHeaders may be
        /// null, and keepCookie decides whether this request both stores and sends the shared
        /// cookies.
        /// </summary>
        public HttpRequest(string url, EventHandler<RequestCompleteArgs> callback, bool compress, Dictionary<string, string> customHeaders = null, bool keepCookie = true)
        {
            _url = url;
            OnRequestComplete = callback;
            _customHeaders = customHeaders;
            _keepCookie = keepCookie;
            _compress = compress;
        }

        private Task _timerTask;
        
        /// <summary>
        /// Runs alongside the request without cancelling it; it only reports the timeout and clears
        /// the callback, so a response arriving later is not delivered.
        /// </summary>
        private async void BeginCountDownTimeOut()
        {
            await Task.Delay(TimeSpan.FromSeconds(_timeoutThreshold));
            if (IsExcuting)
            {
                this.OnComplete(new RequestCompleteArgs { Message = "请求超时，请重试" });
                Log.Output("请求超时");
                OnRequestComplete = null;
                IsExcuting = false;
            }
        }

        /// <summary>
        /// Shared by all instances; it is replaced whenever a cookie-keeping request gets a
        /// response with at least one cookie, and it is never cleared here.
        /// </summary>
        private static CookieCollection _cookies = null;

        /// <summary>
        /// Returns to the caller at the first await, so the result arrives only through the
        /// callback; if the network check fails, the callback fires without IsExcuting ever being
        /// set.
        /// </summary>
        public async void Get()
        {
            if (!IsNetworkAvailable())
            {
                this.OnComplete(new RequestCompleteArgs { Message = "网络连接不可用，请检查后重试" });
                return;
            }
            IsExcuting = true;

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(_url);
            request.Method = "GET";
            AddHeader(request);

            HttpWebResponse response = null;

            try
            {
                Log.Output("Begin Request,\r\n url: " + _url);

                // Not awaited, so the delay runs at the same time as GetResponseAsync.
                BeginCountDownTimeOut();
                response = await request.GetResponseAsync() as HttpWebResponse;

            }
            catch (Exception ex)
            {
                // HttpWebRequest throws WebException for error statuses such as 404 or 500, so
                // those end here; the status check below handles non-error codes other than 200,
                // such as 204.
                Log.Output("GetResponseAsync exception");
                Log.Output(ex.Message);
                this.OnComplete(new RequestCompleteArgs { Message = "网络异常，请稍后重试" });
                return;
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Log.Output("请求失败");
                response.Dispose();
                this.OnComplete(new RequestCompleteArgs { Message = "获取失败，请稍后重试" });
                return;
            }

            // The shared cookies are overwritten only when this response brought some, so a reply
            // without cookies keeps the earlier ones.
            if (_keepCookie && response.Cookies != null && response.Cookies.Count > 0)
            {
                _cookies = response.Cookies;
            }

            RequestCompleteArgs args = new RequestCompleteArgs() { Message = "请求成功", ResponseEntity = "" };
            try
            {
                HandleResponseStream(response, args);
            }
            catch (Exception ex)
            {
                // A connection lost or a corrupt compressed body while the body is read.
                Log.Output(ex.Message);
                args = new RequestCompleteArgs { Message = "网络异常，请稍后重试" };
            }

            this.OnComplete(args);
        }


        /// <summary>
        /// Same flow as Get, except the entity is written before the countdown starts, so upload
        /// time does not count against the timeout. There is no status check here, so any status
        /// that does not throw is treated as success.
        /// </summary>
        public async void Post(string entity)
        {
            if (!IsNetworkAvailable())
            {
                this.OnComplete(new RequestCompleteArgs { Message = "网络连接不可用，请检查后重试" });
                return;
            }
            IsExcuting = true;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_url);
            request.Method = "POST";
            AddHeader(request);

            await FillEntity(entity, request);

            HttpWebResponse response = null;

            try
            {
                Log.Output("Begin Request,\r\n url: " + _url);
                Log.Output("Entity: " + entity);
                BeginCountDownTimeOut();

                response = await request.GetResponseAsync() as HttpWebResponse;

            }
            catch (Exception ex)
            {
                Log.Output("GetResponseAsync exception");
                Log.Output(ex.Message);
                this.OnComplete(new RequestCompleteArgs { Message = "网络异常，请稍后重试" });
                return;
            }

            if (_keepCookie && response.Cookies != null && response.Cookies.Count > 0)
            {
                _cookies = response.Cookies;
            }

            RequestCompleteArgs args = new RequestCompleteArgs() { Message = "请求成功", ResponseEntity = "" };
            try
            {
                HandleResponseStream(response, args);
            }
            catch (Exception ex)
            {
                // A connection lost or a corrupt compressed body while the body is read.
                Log.Output(ex.Message);
                args = new RequestCompleteArgs { Message = "网络异常，请稍后重试" };
            }

            this.OnComplete(args);
        }

        /// <summary>
        /// Writes the entity as UTF-8 and disposes the stream before returning, which completes the
        /// body before the response is requested; a null or empty entity writes nothing.
        /// </summary>
        private async Task FillEntity(string entity, HttpWebRequest request)
        {
            if (entity != null && entity.Length > 0)
            {

                byte[] postBytes = Encoding.UTF8.GetBytes(entity);
                try
                {
                    using (Stream requestStream = await request.GetRequestStreamAsync())
                    {
                        requestStream.Write(postBytes, 0, postBytes.Length);
                    }
                }
                catch (Exception ex)
                {
                    Log.Output("GetRequestStreamAsync exception");
                    Log.Output(ex.Message);
                    this.OnComplete(new RequestCompleteArgs { Message = "网络异常，请稍后重试" });
                    return;
                }
            }
        }

        /// <summary>
        /// Custom headers are applied after Accept-Encoding, so they can override it; with
        /// keepCookie set, each request gets a fresh container seeded with the shared cookies.
        /// </summary>
        private void AddHeader(HttpWebRequest request)
        {
            if (_compress)
            {
                // This only asks for an encoding; HandleResponseStream decodes by the reply's
                // Content-Encoding header, not by this choice.
                request.Headers["Accept-Encoding"] = "gzip";
            }
            else
            {
                request.Headers["Accept-Encoding"] = "deflate";
            }

            if (_customHeaders != null && _customHeaders.Count > 0)
            {
                foreach (var key in _customHeaders.Keys)
                {
                    request.Headers[key] = _customHeaders[key];
                }
            }

            // Without a container the response's cookies are not read.
            if (_keepCookie)
            {
                request.CookieContainer = new CookieContainer();
            }

            if (_cookies != null && _keepCookie)
            {
                // The URL must be absolute, or building the Uri throws.
                request.CookieContainer.Add(new Uri(_url, UriKind.Absolute), cookies: _cookies);
            }
        }

        /// <summary>
        /// Chooses a decompressor by lowercasing Content-Encoding and matching it as a substring,
        /// so "GZIP" becomes "gzip" and takes the GZipStream branch, while a missing header copies
        /// the raw stream. The whole body is buffered before it is decoded as UTF-8, and an empty
        /// body leaves ResponseEntity as the caller set it.
        /// </summary>
        private static void HandleResponseStream(HttpWebResponse response, RequestCompleteArgs args)
        {
            using (var responseStream = response.GetResponseStream())
            {
                using (var memoryStream = new MemoryStream())
                {
                    var encoding = (response.Headers["Content-Encoding"] ?? "").ToLower();
                    if (encoding.Contains("gzip"))
                    {
                        new GZipStream(responseStream, CompressionMode.Decompress).CopyTo(memoryStream);
                    }
                    else if (encoding.Contains("deflate"))
                    {
                        new DeflateStream(responseStream, CompressionMode.Decompress).CopyTo(memoryStream);
                    }
                    else
                    {
                        responseStream.CopyTo(memoryStream);
                    }
                    if (memoryStream != null && memoryStream.Length > 0)
                    {

                        // CopyTo leaves the position at the end; without this rewind, Read would
                        // return no bytes.
                        memoryStream.Seek(0, SeekOrigin.Begin);

                        var contentByte = new byte[memoryStream.Length];

                        memoryStream.Read(contentByte, 0, contentByte.Length);

                        args.ResponseEntity = Encoding.UTF8.GetString(contentByte, 0, contentByte.Length);
                    }
                }
            }
        }
        
        /// <summary>
        /// Only detaches the callback; the request keeps running, and neither its result nor a
        /// timeout is delivered.
        /// </summary>
        public void Abort()
        {
            OnRequestComplete = null;
        }

        /// <summary>
        /// Logs and fires only while a callback is still attached, then detaches it; IsExcuting is
        /// cleared even when nothing is delivered.
        /// </summary>
        private void OnComplete(RequestCompleteArgs args)
        {
            if (OnRequestComplete != null && args != null)
            {
                Log.Output("\r\n---------------------------------");
                Log.Output("Response String: " + args.ResponseEntity);
                Log.Output("---------------------------------\r\n");

                OnRequestComplete(this, args);
                OnRequestComplete = null;
            }
            IsExcuting = false;
        }

        /// <summary>
        /// Any Internet connection profile counts as available, whatever its connectivity level.
        /// </summary>
        private bool IsNetworkAvailable()
        {
            ConnectionProfile icp = NetworkInformation.GetInternetConnectionProfile();
            if (icp == null)
            {
                return false;
            }
            return true;
        }
    }
}
