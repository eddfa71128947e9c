using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

// The app's state (settings, root frame, UI thread) is one per process, as on the phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarbeRex.Tests
{
    static class TestSetup
    {
        private static readonly StringWriter _output = new StringWriter();
        private static readonly TextWriter _synchronized = TextWriter.Synchronized(_output);

        /// <summary>
        /// The service stand-in, started on a loopback port; the app's requests reach it through the
        /// default proxy, as HTTP_PROXY sends them when the app runs.
        /// </summary>
        public static string ServiceUrl;

        [ModuleInitializer]
        internal static void Init()
        {
            var root = Path.Combine(Path.GetTempPath(), "garberex-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WINRT_APPDATA", root);
            Console.SetOut(_synchronized);
            Trace.Listeners.Add(new TextWriterTraceListener(_synchronized));
        }

        public static void StartService()
        {
            lock (_output)
            {
                if (ServiceUrl == null)
                {
                    ServiceUrl = "http://127.0.0.1:" + FreePort();
                    LiveService.Program.Create(new[] { "--urls", ServiceUrl, "--Logging:LogLevel:Default=Warning" }).StartAsync().Wait();
                }
                WebRequest.DefaultWebProxy = new WebProxy(ServiceUrl, true);
            }
        }

        public static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>
        /// What the code under test wrote to the console and the debug output.
        /// </summary>
        public static string OutputText
        {
            get
            {
                lock (_synchronized)
                {
                    return _output.ToString();
                }
            }
        }
    }
}
