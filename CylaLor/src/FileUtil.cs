/*
 * Reads, writes, appends and deletes text files under the app's local storage folder, and stores
 * key/value pairs in the app's local settings, optionally inside a named container. Each file
 * method splits its relative path into a directory part and a file name with
 * SeperateFolderAndFile, then resolves the directory against the local folder. Write, append and
 * read find or create that directory before touching the file. The delete methods instead give up
 * quietly when something is missing. File content is UTF-8 bytes with no byte order mark written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using System.IO;

namespace CylaLor
{
    public class FileUtil
    {
        /// <summary>
        /// Captured once when the type is first used, so every file method resolves its paths
        /// against the same local folder.
        /// </summary>
        private static readonly Windows.Storage.StorageFolder _localFolder = ApplicationData.Current.LocalFolder;

        public static async Task WriteFileAsync(string filePath, string content)
        {
            // Stays null when the path has no directory part, e.g. "a.txt", so the file branch
            // below is skipped and nothing is written.
            Windows.Storage.StorageFolder targetFolder = null;
            string[] pathSep = SeperateFolderAndFile(filePath);

            // 判断是否存在folder节点
            if (!string.IsNullOrWhiteSpace(pathSep[0]))
            {
                // A missing folder surfaces as FileNotFoundException, which leaves targetFolder
                // null and leads to the create call below.
                try
                {
                    // 文件夹存在，寻找该节点
                    targetFolder = await _localFolder.GetFolderAsync(pathSep[0]);
                }
                catch (FileNotFoundException)
                { }
                // 为空表示节点不存在，创建该节点
                if (targetFolder == null)
                {
                    targetFolder = await _localFolder.CreateFolderAsync(pathSep[0]);
                }
            }

            // 找到路径，继续处理文件
            if (targetFolder != null && !string.IsNullOrWhiteSpace(pathSep[1]))
            {
                // The file is looked up first and created only when absent, so existing content is
                // reached by the truncation below.
                StorageFile file = null;
                try
                {
                    file = await targetFolder.GetFileAsync(pathSep[1]);
                }
                catch (FileNotFoundException)
                { }
                if (file == null)
                {
                    file = await targetFolder.CreateFileAsync(pathSep[1]);
                }

                // 写入内容
                using (var stream = await file.OpenStreamForWriteAsync())
                {
                    // Truncating before writing keeps old bytes from surviving past new ones: old
                    // "hello" overwritten with "hi" would otherwise read "hillo".
                    stream.SetLength(0);
                    stream.Seek(0, SeekOrigin.Begin);

                    byte[] bytes = Encoding.UTF8.GetBytes(content);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// Same folder and file resolution as WriteFileAsync, but the content is added after the
        /// existing bytes instead of replacing them.
        /// </summary>
        public static async Task AppendFileAsync(string filePath, string content)
        {
            Windows.Storage.StorageFolder targetFolder = null;
            string[] pathSep = SeperateFolderAndFile(filePath);

            // 判断是否存在folder节点
            if (!string.IsNullOrWhiteSpace(pathSep[0]))
            {
                try
                {
                    // 文件夹存在，寻找该节点
                    targetFolder = await _localFolder.GetFolderAsync(pathSep[0]);
                }
                catch (FileNotFoundException)
                { }
                // 为空表示节点不存在，创建该节点
                if (targetFolder == null)
                {
                    targetFolder = await _localFolder.CreateFolderAsync(pathSep[0]);
                }
            }

            // 找到路径，继续处理文件
            if (targetFolder != null && !string.IsNullOrWhiteSpace(pathSep[1]))
            {
                StorageFile file = null;
                try
                {
                    file = await targetFolder.GetFileAsync(pathSep[1]);
                }
                catch (FileNotFoundException)
                { }
                if (file == null)
                {
                    file = await targetFolder.CreateFileAsync(pathSep[1]);
                }

                // 以追加模式写入流
                using (var stream = await file.OpenStreamForWriteAsync())
                {
                    // Positioning at the end makes the write extend the file; a newly created
                    // empty file simply receives the content at offset 0.
                    stream.Seek(0, SeekOrigin.End);

                    byte[] bytes = Encoding.UTF8.GetBytes(content);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// Returns null when the path has no directory part or the file does not exist; an existing
        /// empty file gives "".
        /// </summary>
        public static async Task<string> ReadFileAsync(string filePath)
        {
            Windows.Storage.StorageFolder targetFolder = null;
            string[] pathSep = SeperateFolderAndFile(filePath);

            string content = null;
            // 判断是否存在folder节点
            if (!string.IsNullOrWhiteSpace(pathSep[0]))
            {
                try
                {
                    // 文件夹存在，寻找该节点
                    targetFolder = await _localFolder.GetFolderAsync(pathSep[0]);
                }
                catch (FileNotFoundException)
                { }
                // 为空表示节点不存在，创建该节点
                if (targetFolder == null)
                {
                    // Reading still creates a missing directory as a side effect, though the file
                    // lookup that follows will then find nothing.
                    targetFolder = await _localFolder.CreateFolderAsync(pathSep[0]);
                }
            }

            // 找到路径，继续处理文件
            if (targetFolder != null && !string.IsNullOrWhiteSpace(pathSep[1]))
            {
                try
                {
                    StorageFile file = await targetFolder.GetFileAsync(pathSep[1]);
                    if (file != null)
                    {
                        using (var stream = await file.OpenStreamForReadAsync())
                        {
                            // The whole file is read into one buffer sized by the stream length,
                            // so memory grows with file size.
                            byte[] buffer = new byte[stream.Length];
                            // ReadExactly throws EndOfStreamException if fewer bytes arrive than
                            // the buffer needs; only FileNotFoundException is caught below.
                            stream.ReadExactly(buffer, 0, buffer.Length);

                            content = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                        }
                    }
                }
                catch (FileNotFoundException)
                { }
            }

            return content;
        }

        /// <summary>
        /// Unlike the methods above, the search starts at the local folder itself, so a bare name
        /// such as "a.txt" is deleted from the root.
        /// </summary>
        public static async Task DeleteFileAsync(string filePath)
        {
            var targetFolder = _localFolder;
            string[] pathSep = SeperateFolderAndFile(filePath);

            // 判断是否存在folder节点
            if (!string.IsNullOrWhiteSpace(pathSep[0]))
            {
                // Any failure to find the folder ends the call silently, since there is then no
                // file to delete.
                try
                {
                    // 文件夹存在，寻找该节点
                    targetFolder = await _localFolder.GetFolderAsync(pathSep[0]);
                }
                catch (Exception)
                { return; }
            }

            // 找到路径，继续处理文件
            if (!string.IsNullOrWhiteSpace(pathSep[1]))
            {
                // All exceptions, including a missing file, are swallowed, so callers cannot tell
                // whether anything was deleted.
                try
                {
                    StorageFile file = await targetFolder.GetFileAsync(pathSep[1]);
                    // 删除文件
                    await file.DeleteAsync();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Only the directory part of the argument is used: "logs/x.txt" deletes the whole "logs"
        /// folder and its contents, while "logs" alone has an empty directory part and deletes
        /// nothing.
        /// </summary>
        public static async Task DeleteFolderAsync(string filePath)
        {
            var targetFolder = _localFolder;
            string[] pathSep = SeperateFolderAndFile(filePath);
            // 判断是否存在folder节点
            if (!string.IsNullOrWhiteSpace(pathSep[0]))
            {
                try
                {
                    // 文件夹存在，寻找该节点
                    targetFolder = await _localFolder.GetFolderAsync(pathSep[0]);
                    // 删除该文件夹及其下所有文件
                    await targetFolder.DeleteAsync();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Index 0 holds the directory part and index 1 the file name; for "data/cfg.json" they are
        /// "data" and "cfg.json", and for "cfg.json" index 0 is empty.
        /// </summary>
        private static string[] SeperateFolderAndFile(string path)
        {
            string[] pathSep = new string[2];
            pathSep[0] = Path.GetDirectoryName(path);
            pathSep[1] = Path.GetFileName(path);

            return pathSep;
        }

        /// <summary>
        /// 本地储存
        /// </summary>
        private static Windows.Storage.ApplicationDataContainer _localSettings = Windows.Storage.ApplicationData.Current.LocalSettings;

        //保存一对值的方法
        public static void SetSettingsPair(string key, object value, string containerName = null)
        {
            // A null containerName targets the root settings values; any other name targets a
            // sub-container.
            if (containerName == null)
            {
                // Updates an existing key and adds a missing one, so the call works as an upsert
                // either way.
                if (_localSettings.Values.Keys.Contains(key))
                {
                    _localSettings.Values[key] = value;
                }
                else
                {
                    _localSettings.Values.Add(key, value);
                }
            }
            else
            {
                // The Always disposition opens the container or creates it if it does not exist
                // yet.
                var container = _localSettings.CreateContainer(containerName, ApplicationDataCreateDisposition.Always);
                if (container.Values.Keys.Contains(key))
                {
                    container.Values[key] = value;
                }
                else
                {
                    container.Values.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Asking about a key in a named container creates that container if it is missing, even
        /// though only a bool comes back.
        /// </summary>
        public static bool IsPairExist(string key, string containerName = null)
        {
            if (containerName == null)
            {
                return _localSettings.Values.Keys.Contains(key);
            }
            else
            {
                var container = Windows.Storage.ApplicationData.Current.LocalSettings.CreateContainer(containerName, ApplicationDataCreateDisposition.Always);
                return container.Values.Keys.Contains(key);
            }
        }

        /// <summary>
        /// Callers should check IsPairExist first or handle the exception, because a missing key
        /// throws instead of returning null.
        /// </summary>
        public static object GetSettingsValue(string key, string containerName = null)
        {
            if (containerName == null)
            {
                if (_localSettings.Values.Keys.Contains(key))
                {
                    return _localSettings.Values[key];
                }
                else
                {
                    throw new KeyNotFoundException("键值对不存在。");
                }
            }
            else
            {
                // As in IsPairExist, looking up a value creates the named container when it is
                // absent.
                var container = _localSettings.CreateContainer(containerName, ApplicationDataCreateDisposition.Always);
                if (container.Values.Keys.Contains(key))
                {
                    return container.Values[key];
                }
                else
                {
                    throw new KeyNotFoundException("键值对不存在。");
                }
            }
        }
    }
}
