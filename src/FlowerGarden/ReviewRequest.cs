/*
 * Decides whether to prompt for an app review, based on version strings stored in the settings.
 * The constructor hooks WillOpenMarket to the Android plugin's event, so opening the market
 * records the current version as reviewed and saves the settings. After that, ShouldAskForReview
 * returns false until the version changes. The first check under a new version resets the plugin's
 * own ask state and records that version as the one to be reviewed.
 */
using System;
using UnityEngine;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace FlowerGarden
{
	public class ReviewRequest
	{
		private const string KeyReviewed    = "ReviewRequestReviewedForVersion";
    	private const string KeyDontAsk     = "ReviewRequestDontAsk";

    	private const string KeyNextTimeToAsk            = "ReviewRequestNextTimeToAsk";
    	private const string KeySessionCountSinceLastAsked = "ReviewRequestSessionCountSinceLastAsked";
		
		private AppData m_appData;

		public ReviewRequest(AppData appData)
		{
			m_appData = appData;
			EtceteraAndroidManager.askForReviewWillOpenMarketEvent += WillOpenMarket;
		}

		private void WillOpenMarket()
		{
			// Don't ask again for this version!
			string currentVersion = VersionUtils.Get();
			m_appData.m_settings.m_versionReviewed = currentVersion;
			SettingsUtils.Save(m_appData.m_settings);
		}
		
	    /// <summary>
	    /// Returns true for any version not yet reviewed. The reset and save run only once per new
	    /// version, because versionToBeReviewed is updated by the first call.
	    /// </summary>
	    public bool ShouldAskForReview() 
		{
	        string currentVersion = VersionUtils.Get();
	        string versionReviewed = m_appData.m_settings.m_versionReviewed;
	        string versionToBeReviewed = m_appData.m_settings.m_versionToBeReviewed;

	        if (versionReviewed == currentVersion) 
	            return false;
	
	        if (versionToBeReviewed != currentVersion) 
			{
				EtceteraAndroid.resetAskForReview();
	            m_appData.m_settings.m_versionToBeReviewed = currentVersion;
				SettingsUtils.Save(m_appData.m_settings);
			}
			
	        return true;
	    }
		
	    public bool ShouldAskForReviewAtLaunch() 
		{	
	        if (!ShouldAskForReview())
	            return false;
	
	        return true;
	    }
	
	    public void AskForReview() 
		{
	        string title = Loc.NSLocalizedString("Enjoying Flower Garden?", "String for title of an alert window asking the user to rate Flower Garden.");
	        string message = Loc.NSLocalizedString("If so, please rate this version with 5 stars so we can keep the free updates coming.", "String asking the user to rate Flower Garden.");
			
			EtceteraAndroid.askForReview(12, 46, 23, title, message, false);
		}
	}
}
