// Stand-in for the Windows Runtime: its asynchronous action and operation types, over Task.
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    /// <summary>
    /// An asynchronous action; here the task that it stands for.
    /// </summary>
    public interface IAsyncAction
    {
        Task Task { get; }
    }

    /// <summary>
    /// An asynchronous operation with a result; here the task that it stands for.
    /// </summary>
    public interface IAsyncOperation<TResult>
    {
        Task<TResult> Task { get; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public double X;
        public double Y;
        public double Width;
        public double Height;
    }

    internal class TaskAsyncAction : IAsyncAction
    {
        public TaskAsyncAction(Task task)
        {
            this.Task = task;
        }

        public Task Task { get; private set; }
    }

    internal class TaskAsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        public TaskAsyncOperation(Task<TResult> task)
        {
            this.Task = task;
        }

        public Task<TResult> Task { get; private set; }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class AsyncInfo
    {
        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider)
        {
            return new TaskAsyncOperation<TResult>(taskProvider(CancellationToken.None));
        }

        /// <summary>
        /// Runs the work on the thread pool, as the platform's storage calls do.
        /// </summary>
        internal static IAsyncOperation<TResult> RunWork<TResult>(Func<TResult> work)
        {
            return new TaskAsyncOperation<TResult>(System.Threading.Tasks.Task.Run(work));
        }

        internal static IAsyncAction RunWork(Action work)
        {
            return new TaskAsyncAction(System.Threading.Tasks.Task.Run(work));
        }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source)
        {
            return source.Task;
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.Task;
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            return source.Task.GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.Task.GetAwaiter();
        }
    }
}
