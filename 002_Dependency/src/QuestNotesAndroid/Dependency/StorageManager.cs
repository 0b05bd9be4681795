/*
 * Stores and reads string data as files in the application's isolated user store, using the key as
 * the file name. Every public method takes the same instance lock and opens and disposes its own
 * store handle. Load and Delete call Contains while already holding the lock, which works because
 * Monitor locks are reentrant on one thread. A missing key makes Load return null and Delete do
 * nothing.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using QuestNotesCommon.Manager;

namespace QuestNotesAndroid.Dependency
{
    public class StorageManager : IStorageManager
    {
        /// <summary>
        /// Serializes all store access made through this instance.
        /// </summary>
        private object _storageLocker = new object();

        public string Load(string key)
        {
            lock (_storageLocker)
            {
                if (Contains(key))
                {
                    using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    using (var reader = new StreamReader(isolatedStorage.OpenFile(key, FileMode.Open)))
                        return reader.ReadToEnd();
                }
            }

            // Also reached when the key is absent.
            return null;
        }

        public void Save(string key, string data)
        {
            lock (_storageLocker)
            {
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                using (var writer = new StreamWriter(isolatedStorage.OpenFile(key, FileMode.Create, FileAccess.Write)))
                    writer.Write(data);
            }
        }

        public void Delete(string key)
        {
            lock (_storageLocker)
            {
                if (Contains(key))
                {
                    using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                        isolatedStorage.DeleteFile(key);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_storageLocker)
            {
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    return isolatedStorage.GetFileNames().Contains(key);
            }
        }
    }
}
