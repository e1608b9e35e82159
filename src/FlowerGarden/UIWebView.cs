using System.Text;
using System.Text.RegularExpressions;

namespace FlowerGarden
{
	/// <summary>
	/// Told about a UIWebView's loading; the views here load at once, so there is nothing to tell.
	/// </summary>
	public interface UIWebViewDelegate
	{
	}

	/// <summary>
	/// In-game view of an HTML page: the page's text is drawn as wrapped lines with the label font.
	/// Paragraphs and line breaks start new lines; images and other markup are left out.
	/// </summary>
	public class UIWebView : UILabel
	{
		private UIWebViewDelegate m_delegate;

		public UIWebView(string name) : base(name)
		{
			drawShadow = false;
			multiLine = true;
		}

		public float textScale
		{
			get { return scale; }
			set
			{
				scale = value;
				text = text;
			}
		}

		public void SetDelegate(UIWebViewDelegate webViewDelegate)
		{
			m_delegate = webViewDelegate;
		}

		/// <summary>
		/// Relative links of the page would resolve against baseUrl; the text drawn has none.
		/// </summary>
		public void LoadHTMLString(string html, string baseUrl)
		{
			text = HtmlToText(html);
		}

		/// <summary>
		/// Loading is done when LoadHTMLString returns, so there is never a load to stop.
		/// </summary>
		public void StopLoading()
		{
		}

		/// <summary>
		/// Makes the frame as high as the text, keeping its bottom edge.
		/// </summary>
		public void FitToContent()
		{
			if ( string.IsNullOrEmpty(text) ) {
				frame.Height = 0;
				return;
			}
			frame.Height = TextHeight();
		}

		private static string HtmlToText(string html)
		{
			if ( string.IsNullOrEmpty(html) ) {
				return string.Empty;
			}
			string s = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1\s*>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"\s+", " ");
			s = Regex.Replace(s, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<\s*/?\s*(p|div|h[1-6]|li|ul|ol|tr|table|center)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<[^>]*>", string.Empty);
			s = s.Replace("&nbsp;", " ").Replace("&lt;", "<").Replace("&gt;", ">")
				.Replace("&quot;", "\"").Replace("&#39;", "'").Replace("&apos;", "'").Replace("&amp;", "&");

			// One line per text line, trimmed, with no more than one empty line in a row.
			StringBuilder sb = new StringBuilder(s.Length);
			bool lastEmpty = true;
			foreach ( string rawLine in s.Split('\n') ) {
				string line = rawLine.Trim();
				if ( line.Length == 0 ) {
					if ( !lastEmpty ) {
						sb.Append('\n');
						lastEmpty = true;
					}
					continue;
				}
				sb.Append(line);
				sb.Append('\n');
				lastEmpty = false;
			}
			return sb.ToString().TrimEnd('\n');
		}
	}
}
