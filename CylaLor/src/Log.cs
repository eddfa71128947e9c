/*
 * Writes timestamped messages to the debug output. Exception text goes to FileUtil.SetSettingsPair
 * under a fresh GUID key with the container name UnhandleException, the same container that
 * ReadExceptionLog reads and CleanExceptionLog deletes as a whole.
 */
using System;
using System.Diagnostics;
using System.Text;
using Windows.Storage;

namespace CylaLor
{
    public class Log
    {
        public static void Output(string msg)
        {
            var date = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "] ";
            Debug.WriteLine(date + msg);
        }

        public static void LogExceptionInFile(string msg)
        {
            var date = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "] ";
            var log = date + msg;
            FileUtil.SetSettingsPair(Guid.NewGuid().ToString("N"), log, "UnhandleException");
        }

        /// <summary>
        /// Joins every stored entry, each followed by CRLF; the container is created if it is
        /// missing, so an empty log returns an empty string.
        /// </summary>
        public static string ReadExceptionLog()
        {
            var content = new StringBuilder();
            ApplicationDataContainer exDataSettings = ApplicationData.Current.LocalSettings.CreateContainer("UnhandleException", ApplicationDataCreateDisposition.Always);
            foreach (var key in exDataSettings.Values.Keys)
            {
                var line = exDataSettings.Values[key] + "\r\n";
                content.Append(line);
            }
            return content.ToString();
        }

        public static void CleanExceptionLog()
        {
            ApplicationData.Current.LocalSettings.DeleteContainer("UnhandleException");
        }
    }
}
