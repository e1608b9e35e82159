/*
 * Pairs each sound effect's file name with its playback volume in one static table.
 */
namespace FlowerGarden
{
    public struct SoundInfo
    {
        public string filename;
        /// <summary>
        /// Playback volume for the file, ranging from 0.2 to 1.0 across the table below.
        /// </summary>
        public float volume;

        public SoundInfo(string f, float v) { filename = f; volume = v; }
        
        /// <summary>
        /// Indexed by a SoundId cast to int, as the shop does for its receipt sound, so entries
        /// must stay in SoundId order. ShopViewController passes the entry's volume to
        /// AudioSystemUtils.Play.
        /// </summary>
        public static SoundInfo[] SoundInfos = new SoundInfo[] {
            new SoundInfo("", 1.0f),
            new SoundInfo("IconClick", 0.5f),
            new SoundInfo("TabClick", 0.3f),
            new SoundInfo("WaterStart", 0.6f),
            new SoundInfo("WaterLoop", 0.6f),
            new SoundInfo("WaterEnd", 0.6f),
            new SoundInfo("ScissorsCut", 1.0f),
            new SoundInfo("BouquetShuffle", 1.0f),
            new SoundInfo("BackgroundChange", 0.8f),
            new SoundInfo("Trash", 0.5f),
            new SoundInfo("MailSentSuccess", 0.6f),
            new SoundInfo("SeedsUnlocked", 0.7f),
            new SoundInfo("PotRotateStart", 1.0f),
            new SoundInfo("PotRotateLoop", 1.0f),
            new SoundInfo("PotRotateEnd", 1.0f),
            new SoundInfo("CeramicDragHard0", 0.3f),
            new SoundInfo("CeramicDragHard1", 0.3f),
            new SoundInfo("CeramicDragHard2", 0.3f),
            new SoundInfo("PageTurning", 0.7f),
            new SoundInfo("Overwatered", 0.3f),
            new SoundInfo("WateringSuccess", 0.3f),
            new SoundInfo("PacketZoomIn", 0.3f),
            new SoundInfo("PacketZoomOut", 0.4f),
            new SoundInfo("TagScraping0", 0.7f),
            new SoundInfo("TagScraping1", 0.6f),
            new SoundInfo("Fertilizer", 1.0f),
            new SoundInfo("Achievement", 1.0f),
            new SoundInfo("AlertNotification", 0.7f),
            new SoundInfo("ColorDust", 0.2f),
        };
    }
}
