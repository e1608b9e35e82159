/*
 * Opens a URL through Unity and sends any exception to the analytics error log instead of letting
 * it propagate to the caller.
 */
using UnityEngine;
using FlowerGarden;


namespace LanvaNor {
	public static class BrowserHelpers {
		public static void OpenBrowser(string url) {
			try {
				Application.OpenURL(url);
			} catch (System.Exception ex) {
				AnalyticsUtils.Error("exception in BrowserHelpers.OpenBrowser: " + ex.Message, ex.StackTrace, ex.StackTrace);
			}
		}
	}
}
