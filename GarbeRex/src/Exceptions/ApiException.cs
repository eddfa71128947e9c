using System;

namespace GarbeRex.Exceptions
{
    /// <summary>
    /// A service call that failed; the message is the one to show.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }
}
