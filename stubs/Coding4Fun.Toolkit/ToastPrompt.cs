// Stand-in for the Coding4Fun toolkit's toast prompt: Show writes the toast to the console.
using System;

namespace Coding4Fun.Toolkit.Controls
{
    public class ToastPrompt
    {
        public string Message { get; set; }

        public void Show()
        {
            Console.WriteLine("Toast: " + this.Message);
        }
    }
}
