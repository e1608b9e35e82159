namespace FlowerGarden
{
    /// <summary>
    /// Saving and restoring of the persistent per device settings.
    /// </summary>
    public class SettingsUtils
    {
        /// <summary>
        /// Write the contents of our settings object to file.
        /// </summary>
        public static void Save( Settings settings )
        {
            SerializationUtils.SaveSettings(settings);
        }

        /// <summary>
        /// Read the settings file to update our local object with new information.
        /// </summary>
        public static void Restore( ref Settings settings )
        {
            // A failed load may still have changed some fields before the exception, so the
            // defaults below are applied over them.
            bool ok = SerializationUtils.LoadSettings( ref settings );
            if ( !ok )
            {
                // default settings
                settings.m_activeTab = -1;
                settings.m_currentPot = 0;
                settings.m_currentGarden = GardenId.Initial;
                settings.m_userName = string.Empty;
                settings.m_email = string.Empty;
                // Volume, notifications, camera and seen products are left as they are, not reset
                // here.
                settings.m_backgroundMusicMode = BackgroundMusicMode.Ambient;
                settings.m_vacationMode = false;
                settings.m_autoLoginGameCenter = false;
                settings.m_bcc = false;
                settings.m_lastReadNews= 0;
                settings.m_versionReviewed = string.Empty;
                settings.m_versionToBeReviewed = string.Empty;
                settings.m_nextTimeToCheckForNews = 0f;
            }
        }
    }
}
