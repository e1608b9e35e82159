// Stand-in for the Android storage plugin (not on these machines): the device's internal and external
// storage are folders under UnityEngine.Application.persistentDataPath, made when asked for.
using System.IO;

public class AndroidStorage
{
    public static string GetInternalStoragePath()
    {
        return Folder("internal");
    }

    public static string GetExternalStoragePath()
    {
        return Folder("external");
    }

    static string Folder(string name)
    {
        string path = Path.Combine(UnityEngine.Application.persistentDataPath, name);
        Directory.CreateDirectory(path);
        return path;
    }
}
