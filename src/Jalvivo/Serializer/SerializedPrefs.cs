/*
 * Stores one value of type T as JSON under a string key and caches it in memory after the first
 * Load. Serializer converts the value to and from JSON text. By default the text goes to
 * PlayerPrefs, but the load, save and clear callbacks can send it elsewhere. An integer version is
 * always kept in PlayerPrefs under key plus "_v". Load either deserializes the stored text,
 * running it through the update function when the stored version differs, or builds default data
 * and writes it at once. Save writes the cached value, so Load should run first.
 */
namespace Jalvivo.Serializer
{
    using System;
    using UnityEngine;

    public class SerializedPrefs<T>
    {
        public delegate void ClearCallback(string key);

        public delegate string LoadCallback(string key);

        public delegate void SaveCallback(string key, string serializedData);

        /// <summary>
        /// When set, these replace the PlayerPrefs read, write and delete of the data string; the
        /// version key is still handled through PlayerPrefs either way.
        /// </summary>
        public SerializedPrefs<T>.LoadCallback onLoad;
        public SerializedPrefs<T>.SaveCallback onSave;
        public SerializedPrefs<T>.ClearCallback onClear;
        /// <summary>
        /// Passed to Serializer on every load and save to choose how strictly results are checked;
        /// jsonFormat only affects saving.
        /// </summary>
        public SerializedErrors errors;
        public SerializedJsonFormat jsonFormat;
        private string key;
        private int version;
        private string versionKey;
        private T data;
        /// <summary>
        /// Set by a finished Load and reset by Clear; Load still reads storage again while the
        /// cached value is null.
        /// </summary>
        private bool isLoaded;
        private Func<T> onDefaultData;
        private Func<T, T> onUpdateData;
        public bool logWarnings = true;

        /// <summary>
        /// Default data comes from T's parameterless constructor, and the default update function
        /// returns old data unchanged.
        /// </summary>
        public SerializedPrefs(string key, int version)
            : this(key, version, new Func<T>(SerializedPrefs<T>.CreateDefaultData)) { }

        public SerializedPrefs(string key, int version, Func<T> onDefaultData)
            : this(key, version, onDefaultData, new Func<T, T>(SerializedPrefs<T>.UpdateDefaultData),
                   (SerializedPrefs<T>.LoadCallback) null, (SerializedPrefs<T>.SaveCallback) null,
                   (SerializedPrefs<T>.ClearCallback) null) { }

        public SerializedPrefs(string key, int version, Func<T> onDefaultData, Func<T, T> onUpdateData)
            : this(key, version, onDefaultData, onUpdateData, (SerializedPrefs<T>.LoadCallback) null,
                   (SerializedPrefs<T>.SaveCallback) null, (SerializedPrefs<T>.ClearCallback) null) { }

        public SerializedPrefs(string key, int version, Func<T> onDefaultData, Func<T, T> onUpdateData,
            SerializedPrefs<T>.LoadCallback onLoad, SerializedPrefs<T>.SaveCallback onSave,
            SerializedPrefs<T>.ClearCallback onClear)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("SerializedPrefs key is empty");
            }

            if (onDefaultData == null)
            {
                throw new ArgumentNullException("SerializedPrefs onDefaultData is undefined");
            }

            this.key = key;
            this.version = version;
            // For key "scores" the version is stored under "scores_v".
            this.versionKey = key + "_v";
            this.onDefaultData = onDefaultData;
            this.onUpdateData = onUpdateData;
            this.onLoad = onLoad;
            this.onSave = onSave;
            this.onClear = onClear;
        }

        public void Clear()
        {
            // The version key is always removed from PlayerPrefs, even when onClear handles the
            // data itself.
            PlayerPrefs.DeleteKey(this.versionKey);

            if (onClear != null)
            {
                onClear(key);
            }
            else
            {
                PlayerPrefs.DeleteKey(this.key);
            }

            // Resetting the cache makes the next Load read storage again.
            this.data = default(T);
            this.isLoaded = false;
            PlayerPrefs.Save();
        }

        public T Load()
        {
            if (this.isLoaded && this.data != null)
                return this.data;

            var savedData = LoadData();

            if (!String.IsNullOrEmpty(savedData))
            {
                // A missing version entry counts as the current version. Example: stored 1 and
                // current 2 takes the update branch, and SaveData then writes 2, so the next load
                // skips updating.
                var savedVersion = PlayerPrefs.GetInt(versionKey, version);
                FullSerializer.fsResult result;

                if (savedVersion != version)
                {
                    Debug.Log("Saved Data Version is old, Creating new");
                    this.data = onUpdateData(Serializer.Deserialize<T>(savedData, errors, out result));
                    SaveData(this.data);
                }
                else
                {
                    this.data = Serializer.Deserialize<T>(savedData, errors, out result);
                }

                if (logWarnings && result.HasWarnings)
                {
                    Debug.LogWarning("SerializedPrefs Load\n" + result.FormattedMessages);
                }
            }
            else
            {
                // Absent or empty text yields fresh default data, which is saved right away so the
                // version key exists afterwards.
                this.data = onDefaultData();
                SaveData(this.data);
            }

            this.isLoaded = true;
            return this.data;
        }

        public void Save()
        {
            // Before any Load the cache holds default(T); for a reference type that makes SaveData
            // throw.
            SaveData(this.data);
        }

        private void SaveData(T data)
        {
            if (data == null)
            {
                throw new InvalidOperationException("SerializedPrefs cannot save null data");
            }

            // The version is written before serializing, and PlayerPrefs.Save is only called here
            // on the non-callback path.
            PlayerPrefs.SetInt(versionKey, version);
            FullSerializer.fsResult result;
            var serializedData = Serializer.Serialize<T>(data, jsonFormat, errors, out result);

            if (logWarnings && result.HasWarnings)
            {
                Debug.LogWarning("SerializedPrefs Save\n" + result.FormattedMessages);
            }

            if (onSave != null)
            {
                onSave(key, serializedData);
            }
            else
            {
                PlayerPrefs.SetString(key, serializedData);
                PlayerPrefs.Save();
            }
        }

        private string LoadData()
        {
            if (onLoad != null)
            {
                return onLoad(key);
            }
            // Returns an empty string when the key is absent, which Load treats as no saved data.
            return PlayerPrefs.GetString(key, string.Empty);
        }

        private static T CreateDefaultData()
        {
            return Activator.CreateInstance<T>();
        }

        private static T UpdateDefaultData(T data)
        {
            return data;
        }
    }
}
