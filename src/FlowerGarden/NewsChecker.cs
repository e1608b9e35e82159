/*
 * Polls a news server for the latest news index and the news count, at most once every four hours,
 * and reports them to a delegate. Activate checks the saved next-check time and, if it is due,
 * waits one second before sending an empty asynchronous POST. The request and response callbacks
 * run on network threads, and the reply is handed back to the main thread through
 * Main.ExecuteOnMainThread. Once a reply is processed, the next check time is moved four hours
 * ahead and saved in Settings. Failed requests are only logged, so the check stays due.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;
using LanvaNor;

namespace FlowerGarden {
public class NewsChecker
{
    const string KeyNextTimeToCheckForNews = "NextTimeToCheckForNews";
    
    private NewsCheckerDelegate m_delegate;
    
    /// <summary>
    /// Hold the last values parsed. A reply that lacks a key leaves its old value in place.
    /// </summary>
    private int m_latest = 0;
    private int m_newsCount = 0;
    
    private Settings m_settings;

    public NewsChecker(Settings settings)
    {
        m_settings = settings;
    }
    
    public int latest
    {
        get { return m_latest; }
    }

    public void SetDelegate(NewsCheckerDelegate callback)
    {
        m_delegate = callback;
    }
    
    public void Activate()
    {
        if (ShouldCheckForNews())
        {
            UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(CheckForNews), 1.0f);
        }
    }

    /// <summary>
    /// Due once the current absolute time has reached the stored next-check time.
    /// </summary>
    private bool ShouldCheckForNews()
    {
        double now = TimeUtils.GetAbsoluteTime();
        double nextUpdate = m_settings.m_nextTimeToCheckForNews;
        if (now < nextUpdate)
        {
            return false;
        }
        
        return true;
    }

    private void SetNextCheckForNewsTime(System.Object context)
    {
        // check news every 4h
        double next = TimeUtils.GetAbsoluteTime() + 4 * 60 * 60;
        m_settings.m_nextTimeToCheckForNews = next;
        SettingsUtils.Save(m_settings);
    }

    private void CheckForNews(System.Object context)
    {
        string cacheBuster = ServerUtils.GetCacheBuster();
        // The cache-buster query value keeps caches from serving a stale count.
        string url = string.Format("{0}/news/count.plist?t={1}", ServerUtils.ServerUrl("http://news.example"), cacheBuster);
        try
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            // POST with an empty body. The request stream is opened only to be closed in the
            // callback.
            request.Method = "POST";
            request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), request);
        }
        catch (System.Exception e)
        {
            AnalyticsUtils.Error("exception in NewsChecker.CheckForNews: " + e.Message, e.StackTrace, e.StackTrace);
        }
    }

    /// <summary>
    /// Runs on a network thread; network exceptions from EndGetRequestStream are caught here.
    /// </summary>
    private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
            
            // End the operation, and close the stream
            Stream postStream = request.EndGetRequestStream(asynchronousResult);
            postStream.Close();

            // Start the asynchronous operation to get the response
            request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
        }
        catch (System.Net.WebException e)
        {
            ConnectionDidFailWithError(e);
        }
    }

    private void GetResponseCallback(IAsyncResult asynchronousResult)
    {
        string response = string.Empty;
        try
        {
            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
            HttpWebResponse httpResponse = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
            Stream streamResponse = httpResponse.GetResponseStream();
            StreamReader streamRead = new StreamReader(streamResponse);
            response = streamRead.ReadToEnd();
            streamResponse.Close();
            streamRead.Close();
            httpResponse.Close();
        }
        catch (System.Net.WebException e)
        {
            ConnectionDidFailWithError(e);
            return;
        }
        
        // Parsing and the delegate call are queued to the main thread, and the lambda captures the
        // response string.
        Main.ExecuteOnMainThread.Enqueue(() => ConnectionDidFinishLoading(response));
    }

    private void ConnectionDidFinishLoading(string response)
    {
        try
        {
            // Expects plist pairs: a <key> line followed by an <integer> line. For example,
            // <key>NewsCount</key> then <integer>5</integer> sets m_newsCount to 5. Each tag must
            // be on its own line, because a line containing <key> is consumed before <integer> is
            // checked.
            string[] lines = response.Split(new char[]{'\n'}, StringSplitOptions.RemoveEmptyEntries);
            string key = null;
            foreach (string line in lines)
            {
                int startIndex;
                
                startIndex = line.IndexOf("<key>");
                if (startIndex >= 0)
                {
                    startIndex += "<key>".Length;
                    int endIndex = line.IndexOf("</key>");
                    key = line.Substring(startIndex, endIndex - startIndex);
                    continue;
                }
                
                startIndex = line.IndexOf("<integer>");
                if (startIndex >= 0)
                {
                    startIndex += "<integer>".Length;
                    int endIndex = line.IndexOf("</integer>");
                    int value = int.Parse(line.Substring(startIndex, endIndex - startIndex));
                    if (key == "LatestNewsIndex")
                    {
                        m_latest = value;
                    }
                    else if (key == "NewsCount")
                    {
                        m_newsCount = value;
                    }
                    // Clearing the key stops one key from applying to a later integer.
                    key = null;
                    continue;
                }
            }
        
            if (m_delegate != null)
            {
                m_delegate.LatestNewsReceived(m_latest, m_newsCount);
            }
        }
        catch (System.Exception e)
        {
            // A malformed integer or a missing closing tag lands here and skips the delegate call.
            Debug.Log(e.Message);       
        }
        
        // Runs after both a successful parse and a parse error, so the four-hour wait is set in
        // either case.
        UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(SetNextCheckForNewsTime), 0.1f);
    }

    private void ConnectionDidFailWithError(Exception e)
    {
        Debug.Log(e.Message);       
    }
    
}

}
