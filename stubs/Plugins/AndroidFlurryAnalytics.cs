// Stand-in for the Flurry analytics Android plugin (not on these machines): nothing is sent, each call
// writes itself and its parameters on standard output.
using System.Collections.Generic;
using System.Text;

public class AndroidFlurryAnalytics
{
    /// <summary>
    /// The key is only written out here; the real plugin starts a Flurry analytics session with it.
    /// </summary>
    public static void StartSession(string apiKey)
    {
        PluginLog.Write("Flurry", "StartSession apiKey=" + PluginLog.Quote(apiKey));
    }

    public static void EndSession()
    {
        PluginLog.Write("Flurry", "EndSession");
    }

    public static void LogError(string errorId, string message, string errorClass)
    {
        PluginLog.Write("Flurry", "LogError errorId=" + PluginLog.Quote(errorId) + " message=" + PluginLog.Quote(message) + " errorClass=" + PluginLog.Quote(errorClass));
    }

    public static void LogEvent(string eventName)
    {
        PluginLog.Write("Flurry", "LogEvent " + PluginLog.Quote(eventName));
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        StringBuilder line = new StringBuilder("LogEvent " + PluginLog.Quote(eventName));
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> parameter in parameters)
                line.Append(" " + PluginLog.Quote(parameter.Key) + "=" + PluginLog.Quote(parameter.Value));
        }
        PluginLog.Write("Flurry", line.ToString());
    }
}
