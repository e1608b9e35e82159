/*
 * Wraps the AndroidFlurryAnalytics calls for session tracking, event logging and error reporting
 * in static helpers. Start and Resume both open a session with the same key, and Stop ends it.
 * Events are sent either with a ready dictionary or with a flat list of alternating names and
 * values. Before an error is logged, its message text is treated as a stack trace and squeezed
 * into one short line by PackStackInMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlowerGarden
{
public class AnalyticsUtils
{
    public AnalyticsUtils() {}

    private const string apiKey = "YOUR_FLURRY_API_KEY";
    /// <summary>
    /// These characters end a method name in a stack frame line; the search for them starts at the
    /// line's first dot.
    /// </summary>
    private static char[] spaceOrParenthesis = new char[]{' ', '('};

    public static void Start()
    {
        UnityEngine.Debug.Log("start analytics");
        AndroidFlurryAnalytics.StartSession(apiKey);
    }

    public static void Resume()
    {
        UnityEngine.Debug.Log("resume analytics");
        AndroidFlurryAnalytics.StartSession(apiKey);
    }

    public static void Stop()
    {
        UnityEngine.Debug.Log("stop analytics");
        AndroidFlurryAnalytics.EndSession();
    }

    /// <summary>
    /// Only the message is compacted; errorId and errorClass are passed through unchanged.
    /// </summary>
    public static void Error(String errorId, String message, String errorClass)
    {
        String stackAsMessage = PackStackInMessage(message);
        AndroidFlurryAnalytics.LogError(errorId, stackAsMessage, errorClass);
    }

    public static void RecordEvent(String eventName, Dictionary<string, string> parameters)
    {	
        AndroidFlurryAnalytics.LogEvent(eventName, parameters);
    }
	
    /// <summary>
    /// The flat list is read as name, value, name, value; an empty list sends the event with no
    /// parameters.
    /// </summary>
    public static void RecordEvent(String eventName, params String[] parameters)
    {	
        try
        {
            if (parameters.Length == 0)
            {
                AndroidFlurryAnalytics.LogEvent(eventName);
            }
            else
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // Pairs are taken as (0,1), (2,3) and so on. With an odd count the last name has
                // no value and is dropped, so five entries give two pairs.
                for (int i = 0; (i + 1) < parameters.Length; i += 2)
                {
                    // A repeated name makes Dictionary.Add throw, so the catch below reports that
                    // error instead of the event.
                    dict.Add(parameters[i], parameters[i + 1]);
                }
                AndroidFlurryAnalytics.LogEvent(eventName, dict);
            }
        }
        catch (Exception exc)
        {
            // The exception's stack trace is passed as the message, so PackStackInMessage compacts
            // it.
            Error("exception in RecordEvent: " + exc.Message, exc.StackTrace, exc.StackTrace);
        }
    }
	
    /// <summary>
    /// For each line, keeps the text between the first dot and the next space or '(', then the text
    /// after ".cs:" up to the next space, and adds a space. For example, "at A.Run (x) in B.cs:12
    /// z" gives "Run12 ".
    /// </summary>
    private static String PackStackInMessage(String stackTrace)
    {
        StringBuilder message = new StringBuilder(1024);
        try
        {
            String[] lines = stackTrace.Split('\n');
            foreach (var line in lines)
            {
                int e = line.IndexOf('.');
                // A line with no dot adds nothing, not even the separating space.
                if (e < 0) continue;
                int i = line.IndexOfAny(spaceOrParenthesis, e);
                if (i < 0)
                {
                    // If no space or '(' follows the dot, the whole rest of the line is kept.
                    message.Append(line.Substring(e + 1));
                }
                else
                {
                    message.Append(line.Substring(e + 1, i - e - 1));
                    int cs = line.IndexOf(".cs:", i);
                    if (cs >= 0)
                    {
                        i = line.IndexOf(' ', cs);
                        if (i < 0)
                        {
                            message.Append(line.Substring(cs + 4));
                        }
                        else
                        {
                            message.Append(line.Substring(cs + 4, i - cs - 4));
                        }
                    }
                }
                message.Append(" ");
            }
        }
        catch
        {
            // just suppress exceptions here
        }

        // Any exception, such as from null input, is swallowed, and whatever was built up to that
        // point is returned.
        return message.ToString();
    }
}
} // end namespace FlowerGarden
