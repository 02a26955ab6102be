// Stand-in for MonkeyCache.FileStore (package not served here): a file cache with expiry. Each key is one
// JSON file (expiry + data) in <data folder>/<ApplicationId>/MonkeyCacheFS, where the data folder is
// $SALESANYWHERE_DATA when set, else the local application data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace MonkeyCache
{
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn);
        T Get<T>(string key);
        void EmptyExpired();
    }
}

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        /// <summary>Names the cache folder; set before Current is first used.</summary>
        public static string ApplicationId { get; set; }

        static Barrel current;
        public static IBarrel Current => current ?? (current = new Barrel());

        class Entry
        {
            public DateTime ExpiresUtc;
            public string Data;
        }

        readonly string folder;

        Barrel()
        {
            string root = Environment.GetEnvironmentVariable("SALESANYWHERE_DATA");
            if (string.IsNullOrEmpty(root))
                root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folder = Path.Combine(root, ApplicationId, "MonkeyCacheFS");
            Directory.CreateDirectory(folder);
        }

        string PathOf(string key)
        {
            using (var sha = SHA1.Create())
                return Path.Combine(folder, BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", ""));
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new Entry { ExpiresUtc = DateTime.UtcNow.Add(expireIn), Data = JsonConvert.SerializeObject(data) };
            File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(entry));
        }

        public T Get<T>(string key)
        {
            string path = PathOf(key);
            if (!File.Exists(path))
                return default(T);
            return JsonConvert.DeserializeObject<T>(JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path)).Data);
        }

        public void EmptyExpired()
        {
            foreach (string path in Directory.GetFiles(folder))
                if (JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path)).ExpiresUtc < DateTime.UtcNow)
                    File.Delete(path);
        }
    }
}
