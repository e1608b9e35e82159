// Stand-in for the Unity engine (not on these machines): Resources (loading the game's content files), TextAsset,
// AudioClip and AudioSource. Resources.Load("Content/Foo") reads <root>/Content/Foo.<any extension> (or the file
// named exactly so), where root is the Resources folder beside the program. By extension: .png/.jpg/.jpeg give a
// Texture2D (decoded), .wav an AudioClip (name and length; there is no playback), anything else a TextAsset
// (bytes; text as UTF-8).
// AudioSource keeps its settings and what it was asked to play; no sound is made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal AsyncOperation()
        {
        }
    }

    public static class Resources
    {
        static readonly object sync = new object();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        /// <summary>The asset at path (no extension needed), or null when there is none.</summary>
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>The asset at path that is of systemTypeInstance (or derives from it), or null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null)
            {
                return null;
            }
            foreach (string file in FindFiles(path))
            {
                if (!systemTypeInstance.IsAssignableFrom(KindOf(file)))
                {
                    continue;
                }
                lock (sync)
                {
                    Object asset;
                    if (loaded.TryGetValue(file, out asset) && asset != null)
                    {
                        return asset;
                    }
                    asset = LoadFile(file);
                    if (asset != null)
                    {
                        loaded[file] = asset;
                        return asset;
                    }
                }
            }
            return null;
        }

        /// <summary>Forgets every loaded asset, so later loads read the files again.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            lock (sync)
            {
                loaded.Clear();
            }
            return new AsyncOperation();
        }

        /// <summary>Forgets one loaded asset; a later load reads its file again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (ReferenceEquals(assetToUnload, null))
            {
                return;
            }
            lock (sync)
            {
                string key = null;
                foreach (var kv in loaded)
                {
                    if (ReferenceEquals(kv.Value, assetToUnload))
                    {
                        key = kv.Key;
                        break;
                    }
                }
                if (key != null)
                {
                    loaded.Remove(key);
                }
            }
        }

        /// <summary>
        /// Files that answer path: the exact file if it exists, then files whose name without its last extension
        /// is the last part of path (exact case first, then ignoring case), in name order.
        /// </summary>
        static List<string> FindFiles(string path)
        {
            var result = new List<string>();
            string relative = path.Replace('\\', '/').TrimStart('/');
            if (relative.Length == 0)
            {
                return result;
            }
            string full = Path.Combine(Root, relative);
            if (File.Exists(full))
            {
                result.Add(full);
            }
            string dir = FindDirectory(Path.GetDirectoryName(full));
            if (dir == null)
            {
                return result;
            }
            string stem = Path.GetFileName(full);
            var files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (var f in files)
                {
                    if (Path.GetExtension(f).Equals(".meta", StringComparison.OrdinalIgnoreCase) || result.Contains(f))
                    {
                        continue;
                    }
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, comparison))
                    {
                        result.Add(f);
                    }
                }
            }
            return result;
        }

        /// <summary>The directory itself, or one whose parts match ignoring case; null when there is none.</summary>
        static string FindDirectory(string dir)
        {
            if (string.IsNullOrEmpty(dir) || Directory.Exists(dir))
            {
                return dir;
            }
            string parent = FindDirectory(Path.GetDirectoryName(dir));
            if (parent == null || !Directory.Exists(parent))
            {
                return null;
            }
            string leaf = Path.GetFileName(dir);
            foreach (var d in Directory.GetDirectories(parent))
            {
                if (string.Equals(Path.GetFileName(d), leaf, StringComparison.OrdinalIgnoreCase))
                {
                    return d;
                }
            }
            return null;
        }

        static Type KindOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                    return typeof(Texture2D);
                case ".wav":
                    return typeof(AudioClip);
                default:
                    return typeof(TextAsset);
            }
        }

        static Object LoadFile(string file)
        {
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(file);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            string assetName = Path.GetFileNameWithoutExtension(file);
            Type kind = KindOf(file);
            if (kind == typeof(Texture2D))
            {
                var texture = new Texture2D(2, 2);
                if (!texture.LoadImage(bytes))
                {
                    Debug.LogError("Resources.Load: " + file + " is not a PNG or JPEG image");
                    return null;
                }
                texture.name = assetName;
                return texture;
            }
            if (kind == typeof(AudioClip))
            {
                return AudioClip.StandInFromFile(assetName, bytes);
            }
            return new TextAsset(assetName, bytes);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(string assetName, byte[] bytes)
        {
            data = bytes;
            name = assetName;
        }

        /// <summary>A copy of the file's bytes.</summary>
        public byte[] bytes
        {
            get { return (byte[])data.Clone(); }
        }

        /// <summary>The bytes read as UTF-8 (a byte-order mark is skipped).</summary>
        public string text
        {
            get
            {
                int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, start, data.Length - start);
            }
        }
    }

    /// <summary>A sound's name and length, read from its file header; the samples are not decoded.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip(string clipName, int samples, int channels, int frequency)
        {
            name = clipName;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
        }

        /// <summary>Length in seconds.</summary>
        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        /// <summary>Samples per channel.</summary>
        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        internal static AudioClip StandInFromFile(string clipName, byte[] data)
        {
            int samples = 0, channels = 0, frequency = 0;
            try
            {
                ReadWav(data, out samples, out channels, out frequency);
            }
            catch (IndexOutOfRangeException)
            {
                // A truncated header: the clip is kept with what was read (length 0 when nothing was).
            }
            return new AudioClip(clipName, samples, channels, frequency);
        }

        // RIFF/WAVE: the fmt chunk gives channels, rate and bits; the data chunk's size gives the sample count.
        static void ReadWav(byte[] d, out int samples, out int channels, out int frequency)
        {
            samples = 0; channels = 0; frequency = 0;
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
            {
                return;
            }
            int blockAlign = 0;
            int pos = 12;
            while (pos + 8 <= d.Length)
            {
                string id = Encoding.ASCII.GetString(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(d, body + 2);
                    frequency = BitConverter.ToInt32(d, body + 4);
                    blockAlign = BitConverter.ToInt16(d, body + 12);
                }
                else if (id == "data")
                {
                    int dataSize = Math.Min(size, d.Length - body);
                    if (blockAlign > 0)
                    {
                        samples = dataSize / blockAlign;
                    }
                }
                if (size < 0)
                {
                    break;
                }
                pos = body + size + (size & 1);
            }
        }
    }

    /// <summary>
    /// Keeps its clip and settings; there is no sound device. After Play, isPlaying stays true until Stop, or,
    /// for a clip that does not loop, until the clip's length has passed in Time.time.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        float vol = 1f;
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }

        public float volume
        {
            get { return vol; }
            set { vol = Mathf.Clamp01(value); }
        }

        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null)
                {
                    return false;
                }
                return loop || Time.time - startTime < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
