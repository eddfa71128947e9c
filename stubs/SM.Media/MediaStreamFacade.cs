// Stand-in for the HLS media-stream library of the player control: the facade downloads the HLS
// playlist at the address it is given and hands the media element a stream source holding the
// playlist's media segments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.Core;

namespace SM.Media
{
    public class TsMediaManager
    {
        public enum MediaState
        {
            Idle,
            Opening,
            OpenMedia,
            Playing,
            Closed,
            Error,
        }
    }

    public class TsMediaManagerStateEventArgs : EventArgs
    {
        public TsMediaManagerStateEventArgs(TsMediaManager.MediaState state, string message)
        {
            this.State = state;
            this.Message = message;
        }

        public TsMediaManager.MediaState State { get; private set; }
        public string Message { get; private set; }
    }

    public interface IMediaStreamFacade : IDisposable
    {
        TsMediaManager.MediaState State { get; }

        event EventHandler<TsMediaManagerStateEventArgs> StateChange;

        Task<MediaStreamSource> CreateMediaStreamSourceAsync(Uri source, CancellationToken cancellationToken);

        Task CloseAsync();
    }

    public class MediaStreamFacadeParameters
    {
        public bool UseHttpConnection { get; set; }
    }

    public static class MediaStreamFacadeSettings
    {
        public static MediaStreamFacadeParameters Parameters { get; } = new MediaStreamFacadeParameters();
    }

    public static class DefaultMediaStreamFacadeParameters
    {
        public static IMediaStreamFacade Create(MediaStreamFacadeParameters parameters)
        {
            return new MediaStreamFacade();
        }
    }

    internal sealed class MediaStreamFacade : IMediaStreamFacade
    {
        private readonly HttpClient _client = new HttpClient(new HttpClientHandler { Proxy = WebRequest.DefaultWebProxy });

        public TsMediaManager.MediaState State { get; private set; }

        public event EventHandler<TsMediaManagerStateEventArgs> StateChange;

        /// <summary>
        /// Downloads the playlist; throws when the download fails or the text is no HLS playlist.
        /// </summary>
        public async Task<MediaStreamSource> CreateMediaStreamSourceAsync(Uri source, CancellationToken cancellationToken)
        {
            this.SetState(TsMediaManager.MediaState.Opening, "Opening " + source);
            var text = await _client.GetStringAsync(source, cancellationToken);
            if (!text.StartsWith("#EXTM3U"))
            {
                this.SetState(TsMediaManager.MediaState.Error, "No HLS playlist at " + source);
                throw new InvalidDataException("No HLS playlist at " + source);
            }
            // Every non-blank line that is not a tag is taken as a segment and resolved against
            // the playlist's address, so a master playlist's variant playlists become segments
            // here; the library instead opens one of the variants.
            var segments = text.Split('\n').Select(line => line.Trim())
                .Where(line => line.Length > 0 && !line.StartsWith("#"))
                .Select(line => new Uri(source, line)).ToList();
            this.SetState(TsMediaManager.MediaState.OpenMedia, segments.Count + " segments");
            return new MediaStreamSource(segments);
        }

        public Task CloseAsync()
        {
            // Only the state changes here; the library also stops and releases the stream it
            // opened.
            this.SetState(TsMediaManager.MediaState.Closed, "Closed");
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private void SetState(TsMediaManager.MediaState state, string message)
        {
            this.State = state;
            if (this.StateChange != null)
            {
                this.StateChange(this, new TsMediaManagerStateEventArgs(state, message));
            }
        }
    }
}

namespace SM.Media.Utility
{
    /// <summary>
    /// Keeps the tasks that nobody awaits until they end, and logs their faults.
    /// </summary>
    public sealed class TaskCollector
    {
        private readonly HashSet<Task> _tasks = new HashSet<Task>();

        public static TaskCollector Default { get; } = new TaskCollector();

        public void Add(Task task, string description)
        {
            lock (_tasks)
            {
                _tasks.Add(task);
            }
            task.ContinueWith(t =>
            {
                lock (_tasks)
                {
                    _tasks.Remove(t);
                }
                if (t.IsFaulted)
                {
                    System.Diagnostics.Debug.WriteLine(description + " failed: " + t.Exception.InnerException.Message);
                }
            });
        }
    }

    public static class DisposeExtensions
    {
        public static void DisposeSafe(this IDisposable disposable)
        {
            try
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Dispose failed: " + ex.Message);
            }
        }
    }
}
