// Stand-in for Android.Content.ISharedPreferences: string values kept in memory and in a file under the data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Android.Content
{
    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }

    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string file;
        private readonly Dictionary<string, string> values;

        public SharedPreferences(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public string GetString(string key, string defValue)
        {
            lock (values) return values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences owner;
            private readonly Dictionary<string, string> changes = new Dictionary<string, string>();
            public Editor(SharedPreferences owner) { this.owner = owner; }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }

            public void Apply()
            {
                lock (owner.values)
                {
                    foreach (var change in changes) owner.values[change.Key] = change.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(owner.file));
                    // Written to disk at once, inside the lock; Android's Apply writes to disk in
                    // the background.
                    File.WriteAllText(owner.file, JsonSerializer.Serialize(owner.values));
                }
            }
        }
    }
}
