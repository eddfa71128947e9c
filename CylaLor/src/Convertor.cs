using System;
using System.Text;

namespace CylaLor
{
    public class Convertor
    {
        /// <summary>
        /// The UTF-8 text that the Base64 string encodes.
        /// </summary>
        public static string Base64Decode(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
