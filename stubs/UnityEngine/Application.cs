// Stand-in for the Unity engine (not on these machines): Application (save folder, language, URLs,
// quitting), SystemLanguage and SystemInfo. The app runs as on an Android phone set to English.
//
// Stand-in extras (not Unity API, for the host program and tests):
//   Application.StandInQuitRequested     set once Application.Quit() has been called.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }

    public static class Application
    {
        /// <summary>Stand-in extra: true once Quit() was called; the host reads it to stop its loop.</summary>
        public static bool StandInQuitRequested;

        /// <summary>
        /// The folder for saved data: the UNITY_PERSISTENT_DATA_PATH environment variable if set, else
        /// run/persistent under the current directory. The folder is created when missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "run", "persistent");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        /// <summary>No browser here: the request is written to standard output.</summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("Application.OpenURL: " + url);
        }

        /// <summary>Asks the app to quit: sets StandInQuitRequested and writes a line; the host stops its loop.</summary>
        public static void Quit()
        {
            StandInQuitRequested = true;
            Console.Out.WriteLine("Application.Quit");
        }
    }

    public static class SystemInfo
    {
        static string uniqueIdentifier;

        /// <summary>A fixed id for this machine: the SHA-1 of the machine name, as 40 lower-case hex digits.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uniqueIdentifier == null)
                {
                    using (var sha1 = SHA1.Create())
                    {
                        byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                        var sb = new StringBuilder(hash.Length * 2);
                        foreach (byte b in hash)
                        {
                            sb.Append(b.ToString("x2"));
                        }
                        uniqueIdentifier = sb.ToString();
                    }
                }
                return uniqueIdentifier;
            }
        }
    }
}
