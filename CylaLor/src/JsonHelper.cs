/*
 * Wraps Json.NET so that failures are logged instead of thrown: Serialize then returns an empty
 * string and Deserialize returns default(T), which is null for reference types.
 */
using Newtonsoft.Json;
using System;

namespace CylaLor
{
    public class JsonHelper
    {
        public static string Serialize<T>(T obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch (Exception ex)
            {
                Log.Output("json serialize failed:" + ex.Message);
                return string.Empty;
            }
        }

        public static T Deserialize<T>(string jsonStr)
        {
            T result = default(T);
            try
            {
                result = JsonConvert.DeserializeObject<T>(jsonStr);
            }
            catch (Exception ex)
            {
                Log.Output("json deserialize failed:" + ex.Message);
            }
            return result;
        }
    }
}
