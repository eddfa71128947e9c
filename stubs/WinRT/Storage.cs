// Stand-in for the Windows Runtime: the app's local storage (Windows.Storage) over a real folder,
// and its local settings kept in a file in that folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private static readonly object _lock = new object();
        private static ApplicationData _current;

        /// <summary>
        /// The root is the folder in WINRT_APPDATA, else a folder under the user's home named after
        /// the entry assembly.
        /// </summary>
        public static ApplicationData Current
        {
            get
            {
                lock (_lock)
                {
                    if (_current == null)
                    {
                        var root = Environment.GetEnvironmentVariable("WINRT_APPDATA");
                        if (string.IsNullOrEmpty(root))
                        {
                            var name = (Assembly.GetEntryAssembly() ?? typeof(ApplicationData).Assembly).GetName().Name;
                            root = global::System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "." + name);
                        }
                        global::System.IO.Directory.CreateDirectory(root);
                        _current = new ApplicationData(root);
                    }
                    return _current;
                }
            }
        }

        private ApplicationData(string root)
        {
            this.LocalFolder = new StorageFolder(root);
            this.LocalSettings = ApplicationDataContainer.Load(global::System.IO.Path.Combine(root, "settings.json"));
        }

        public StorageFolder LocalFolder { get; private set; }

        public ApplicationDataContainer LocalSettings { get; private set; }
    }

    public enum ApplicationDataCreateDisposition
    {
        Always = 0,
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        public IAsyncOperation<StorageFolder> GetFolderAsync(string name)
        {
            var path = global::System.IO.Path.Combine(this.Path, name);
            return AsyncInfo.RunWork(() =>
            {
                if (!global::System.IO.Directory.Exists(path))
                {
                    throw new global::System.IO.FileNotFoundException("The folder does not exist.", path);
                }
                return new StorageFolder(path);
            });
        }

        /// <summary>
        /// If the folder already exists, it is returned here as it is. The one-argument
        /// CreateFolderAsync in the Windows Runtime fails when a folder with that name exists.
        /// </summary>
        public IAsyncOperation<StorageFolder> CreateFolderAsync(string name)
        {
            var path = global::System.IO.Path.Combine(this.Path, name);
            return AsyncInfo.RunWork(() =>
            {
                global::System.IO.Directory.CreateDirectory(path);
                return new StorageFolder(path);
            });
        }

        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            var path = global::System.IO.Path.Combine(this.Path, name);
            return AsyncInfo.RunWork(() =>
            {
                if (!global::System.IO.File.Exists(path))
                {
                    throw new global::System.IO.FileNotFoundException("The file does not exist.", path);
                }
                return new StorageFile(path);
            });
        }

        /// <summary>
        /// If a file with that name exists, it is cut to zero bytes here and returned. The
        /// one-argument CreateFileAsync in the Windows Runtime fails in that case instead.
        /// </summary>
        public IAsyncOperation<StorageFile> CreateFileAsync(string name)
        {
            var path = global::System.IO.Path.Combine(this.Path, name);
            return AsyncInfo.RunWork(() =>
            {
                global::System.IO.File.WriteAllBytes(path, new byte[0]);
                return new StorageFile(path);
            });
        }

        /// <summary>
        /// Deletes the folder with all it holds.
        /// </summary>
        public IAsyncAction DeleteAsync()
        {
            var path = this.Path;
            return AsyncInfo.RunWork(() => global::System.IO.Directory.Delete(path, true));
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        public IAsyncAction DeleteAsync()
        {
            var path = this.Path;
            return AsyncInfo.RunWork(() => global::System.IO.File.Delete(path));
        }
    }

    /// <summary>
    /// A settings container: its values and its named child containers. The whole tree is written
    /// to the root's file at each change and read back at first use, each value with its type.
    /// </summary>
    public sealed class ApplicationDataContainer
    {
        private readonly string _file;
        private readonly ApplicationDataContainer _root;
        private readonly Dictionary<string, ApplicationDataContainer> _containers = new Dictionary<string, ApplicationDataContainer>();

        private ApplicationDataContainer(ApplicationDataContainer root, string file)
        {
            _root = root ?? this;
            _file = file;
            this.Values = new ApplicationDataContainerSettings(_root);
        }

        public ApplicationDataContainerSettings Values { get; private set; }

        public ApplicationDataContainer CreateContainer(string name, ApplicationDataCreateDisposition disposition)
        {
            lock (_root)
            {
                ApplicationDataContainer container;
                if (!_containers.TryGetValue(name, out container))
                {
                    container = new ApplicationDataContainer(_root, null);
                    _containers.Add(name, container);
                    _root.Save();
                }
                return container;
            }
        }

        public void DeleteContainer(string name)
        {
            lock (_root)
            {
                if (_containers.Remove(name))
                {
                    _root.Save();
                }
            }
        }

        internal static ApplicationDataContainer Load(string file)
        {
            var root = new ApplicationDataContainer(null, file);
            if (global::System.IO.File.Exists(file))
            {
                root.Read(JsonNode.Parse(global::System.IO.File.ReadAllText(file)).AsObject());
            }
            return root;
        }

        internal void Save()
        {
            var tmp = _file + ".tmp";
            global::System.IO.File.WriteAllText(tmp, this.Write().ToJsonString());
            global::System.IO.File.Move(tmp, _file, true);
        }

        private JsonObject Write()
        {
            var values = new JsonObject();
            foreach (var pair in this.Values.Items)
            {
                var type = pair.Value == null ? "" : pair.Value.GetType().FullName;
                values[pair.Key] = new JsonArray(JsonValue.Create(type), JsonValue.Create(Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            }
            var containers = new JsonObject();
            foreach (var pair in _containers)
            {
                containers[pair.Key] = pair.Value.Write();
            }
            return new JsonObject { ["values"] = values, ["containers"] = containers };
        }

        private void Read(JsonObject node)
        {
            foreach (var pair in node["values"].AsObject())
            {
                var type = (string)pair.Value[0];
                var text = (string)pair.Value[1];
                this.Values.Items[pair.Key] = type == "" ? null : Convert.ChangeType(text, Type.GetType(type), CultureInfo.InvariantCulture);
            }
            foreach (var pair in node["containers"].AsObject())
            {
                var container = new ApplicationDataContainer(_root, null);
                container.Read(pair.Value.AsObject());
                _containers.Add(pair.Key, container);
            }
        }
    }

    /// <summary>
    /// The values of a settings container; each change is saved.
    /// </summary>
    public sealed class ApplicationDataContainerSettings
    {
        private readonly ApplicationDataContainer _root;
        internal readonly Dictionary<string, object> Items = new Dictionary<string, object>();

        internal ApplicationDataContainerSettings(ApplicationDataContainer root)
        {
            _root = root;
        }

        public ICollection<string> Keys
        {
            get
            {
                lock (_root)
                {
                    return new List<string>(this.Items.Keys);
                }
            }
        }

        public object this[string key]
        {
            // Reading a key that was never set throws KeyNotFoundException here; in the Windows
            // Runtime the settings indexer gives null for a missing key.
            get
            {
                lock (_root)
                {
                    return this.Items[key];
                }
            }
            set
            {
                lock (_root)
                {
                    this.Items[key] = value;
                    _root.Save();
                }
            }
        }

        public void Add(string key, object value)
        {
            lock (_root)
            {
                this.Items.Add(key, value);
                _root.Save();
            }
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this StorageFile file)
        {
            return Task.Run(() => (Stream)new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        /// <summary>
        /// The stream starts at position 0 of the file as it is.
        /// </summary>
        public static Task<Stream> OpenStreamForWriteAsync(this StorageFile file)
        {
            return Task.Run(() => (Stream)new FileStream(file.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite));
        }
    }
}
