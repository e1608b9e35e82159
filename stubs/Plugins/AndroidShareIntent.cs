// Stand-in for the Android share-intent plugin (not on these machines): no share screen opens; the
// call writes the shared file's path and the texts on standard output.
public class AndroidShareIntent
{
    public static void ShareImage(string title, string subject, string text, string filePath)
    {
        PluginLog.Write("AndroidShareIntent", "ShareImage file=" + PluginLog.Quote(filePath) + " title=" + PluginLog.Quote(title) + " subject=" + PluginLog.Quote(subject) + " text=" + PluginLog.Quote(text));
    }
}
