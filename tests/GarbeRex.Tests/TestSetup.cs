using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

// The app's state (settings, root frame, UI thread) is one per process, as on the phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarbeRex.Tests
{
    static class TestSetup
    {
        /// <summary>
        /// Debug output of the code under test, as the console would show it.
        /// </summary>
        public static readonly StringBuilder Output = new StringBuilder();

        [ModuleInitializer]
        internal static void Init()
        {
            var root = Path.Combine(Path.GetTempPath(), "garberex-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WINRT_APPDATA", root);
            Trace.Listeners.Add(new TextWriterTraceListener(new StringWriter(Output)));
        }

        public static string OutputText
        {
            get
            {
                lock (Output)
                {
                    return Output.ToString();
                }
            }
        }
    }
}
