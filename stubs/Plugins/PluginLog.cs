// Stand-in for the Android plugins (not on these machines): the one place the stand-ins write what they
// were asked, one line each on standard output, so a run can be read.
using System;

internal static class PluginLog
{
    internal static void Write(string plugin, string line)
    {
        Console.Out.WriteLine("[" + plugin + "] " + line);
        Console.Out.Flush();
    }

    internal static string Quote(string text)
    {
        return text == null ? "null" : "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
    }
}
