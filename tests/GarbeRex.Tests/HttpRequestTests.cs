/*
 * Runs HttpRequest against an HttpListener on a free loopback port, whose accept loop hands every
 * incoming request to whatever handler the current test has stored in _handler. Send turns the
 * callback-based request into an awaitable list of callbacks: the first callback completes a
 * TaskCompletionSource, and an optional extra wait then catches any later callback. Answer writes
 * a UTF-8 body, optionally gzip- or deflate-compressed with a matching Content-Encoding header.
 * The tests check the message and entity that the callback reports for plain and compressed
 * bodies, POST bodies, status codes, refused connections, timeouts and cookies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using CylaLor;
using Xunit;

namespace GarbeRex.Tests
{
    /// <summary>
    /// HttpRequest against a loopback server that answers each request with the given handler.
    /// </summary>
    public class HttpRequestTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _url;
        /// <summary>
        /// Read at each request rather than captured when the loop starts, so a handler a test
        /// assigns applies to every request it sends afterwards.
        /// </summary>
        private Func<HttpListenerContext, Task> _handler;

        public HttpRequestTests()
        {
            // HttpListener prefixes must end in a slash, and the same string is the base that
            // tests append paths to.
            _url = "http://127.0.0.1:" + TestSetup.FreePort() + "/";
            _listener.Prefixes.Add(_url);
            _listener.Start();
            // Runs in the background until Dispose closes the listener and IsListening turns
            // false.
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    // Each handler runs on its own task, so a slow handler such as the timeout
                    // test's 6.5 s delay does not hold up accepting the next request.
                    _ = Task.Run(() => _handler(context));
                }
            });
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private static async Task Answer(HttpListenerContext context, string text, string encoding = null)
        {
            var body = Encoding.UTF8.GetBytes(text);
            if (encoding != null)
            {
                var packed = new MemoryStream();
                // The compression stream must be disposed before ToArray so its final block is
                // flushed into packed; MemoryStream.ToArray still works after the stream is
                // closed.
                using (var zip = encoding == "gzip" ? (Stream)new GZipStream(packed, CompressionMode.Compress) : new DeflateStream(packed, CompressionMode.Compress))
                {
                    zip.Write(body, 0, body.Length);
                }
                body = packed.ToArray();
                context.Response.AddHeader("Content-Encoding", encoding);
            }
            await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
            // Closing the response ends the body, so the client sees a complete answer.
            context.Response.Close();
        }

        /// <summary>
        /// Sends the request and collects every callback it fires within the wait.
        /// </summary>
        private static async Task<List<HttpRequest.RequestCompleteArgs>> Send(string url, string post = null, bool keepCookie = true, int waitMs = 0)
        {
            var calls = new List<HttpRequest.RequestCompleteArgs>();
            var first = new TaskCompletionSource<bool>();
            // The callback may run on another thread, hence the lock; TrySetResult lets a second
            // callback arrive without throwing.
            var request = new HttpRequest(url, (s, e) => { lock (calls) calls.Add(e); first.TrySetResult(true); }, false, null, keepCookie);
            if (post == null)
                request.Get();
            else
                request.Post(post);
            // Fails with a TimeoutException after 15 s with no callback instead of hanging the
            // test run.
            await first.Task.WaitAsync(TimeSpan.FromSeconds(15));
            // With the default of 0 the list returns right after the first callback; a longer wait
            // gives duplicate callbacks time to show up.
            await Task.Delay(waitMs);
            return calls;
        }

        [Fact]
        public async Task Get_PlainGzipAndDeflateBodies_CorruptBodyIsANetworkError()
        {
            _handler = c =>
            {
                // The path picks the encoding, so "/gzip" gives Substring(1) = "gzip", "/deflate"
                // gives "deflate" and "/plain" gives none.
                if (c.Request.Url.AbsolutePath != "/corrupt")
                    return Answer(c, "body of " + c.Request.Url.AbsolutePath, c.Request.Url.AbsolutePath == "/plain" ? null : c.Request.Url.AbsolutePath.Substring(1));
                // The header claims gzip while Answer sends the text uncompressed, so decoding the
                // body has to fail.
                c.Response.AddHeader("Content-Encoding", "gzip");
                return Answer(c, "not gzip at all");
            };

            var plain = await Send(_url + "plain");
            var gzip = await Send(_url + "gzip");
            var deflate = await Send(_url + "deflate");
            var corrupt = await Send(_url + "corrupt");

            Assert.Equal("请求成功", plain[0].Message);
            Assert.Equal("body of /plain", plain[0].ResponseEntity);
            Assert.Equal("body of /gzip", gzip[0].ResponseEntity);
            Assert.Equal("body of /deflate", deflate[0].ResponseEntity);
            Assert.Equal("网络异常，请稍后重试", corrupt[0].Message);
            Assert.Null(corrupt[0].ResponseEntity);
        }

        [Fact]
        public async Task Post_BodyReachesTheServer()
        {
            // Echoing the method and the raw body lets one assertion show both that POST was used
            // and that the UTF-8 form data arrived intact.
            _handler = c => Answer(c, c.Request.HttpMethod + " " + new StreamReader(c.Request.InputStream).ReadToEnd());

            var calls = await Send(_url, "a=1&b=中");

            Assert.Equal("POST a=1&b=中", calls[0].ResponseEntity);
        }

        [Fact]
        public async Task NotFoundAndRefusedAreNetworkErrors_OtherNon200IsAFailure()
        {
            _handler = c => { c.Response.StatusCode = c.Request.Url.AbsolutePath == "/accepted" ? 202 : 404; c.Response.Close(); return Task.CompletedTask; };

            var notFound = await Send(_url + "missing");
            // A fresh free port that nothing listens on makes the connection be refused.
            var refused = await Send("http://127.0.0.1:" + TestSetup.FreePort() + "/");
            var accepted = await Send(_url + "accepted");

            // A 404 and a refused connection share the network-error message, while 202, another
            // non-200 status, gets the separate failure message.
            Assert.Equal("网络异常，请稍后重试", notFound[0].Message);
            Assert.Equal("网络异常，请稍后重试", refused[0].Message);
            Assert.Equal("获取失败，请稍后重试", accepted[0].Message);
        }

        [Fact]
        public async Task NoAnswerWithinFiveSeconds_TimesOutAndCallsBackOnce()
        {
            // The answer comes 6.5 s after the request, past the five-second limit.
            _handler = async c => { await Task.Delay(6500); await Answer(c, "late"); };

            // The timeout callback comes at about 5 s and the extra 3 s wait runs past the late
            // answer at 6.5 s, so Assert.Single shows that the late answer is not reported a
            // second time.
            var calls = await Send(_url, waitMs: 3000);

            Assert.Single(calls);
            Assert.Equal("请求超时，请重试", calls[0].Message);
        }

        [Fact]
        public async Task CookiesOfAResponse_SentLaterWhileKeepCookie()
        {
            _handler = c =>
            {
                if (c.Request.Url.AbsolutePath == "/login")
                    c.Response.AppendHeader("Set-Cookie", "sid=abc; Path=/");
                return Answer(c, "cookie:" + c.Request.Headers["Cookie"]);
            };

            // Only "/login" sets the cookie, so the later requests show whether the stored cookie
            // is sent back.
            await Send(_url + "login");
            var kept = await Send(_url + "next");
            var notKept = await Send(_url + "next", keepCookie: false);

            Assert.Equal("cookie:sid=abc", kept[0].ResponseEntity);
            // Without keepCookie no Cookie header is sent, the header lookup yields null, and the
            // concatenation leaves just "cookie:".
            Assert.Equal("cookie:", notKept[0].ResponseEntity);
        }
    }
}
