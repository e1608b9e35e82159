/*
 * Gathers the game's shared state objects in one instance and builds them in a fixed order. The
 * shop catalog is initialized before the payment transaction handler is created. Both that handler
 * and the review request are given this instance.
 */
namespace FlowerGarden
{

using XnaAudio = Microsoft.Xna.Framework.Audio;

public class AppData : NonCopyable
{
    public Random m_random = new Random();

    public Seeds m_seeds;
    public ShopCatalog m_shopCatalog = new ShopCatalog(0);
    public FlowerGarden m_garden = new FlowerGarden(0);
    public Bouquet m_bouquet;
    public GameState m_gameState;
    public BouquetRequest m_bouquetRequest;
    public Settings m_settings;
    public FacebookSession m_facebookSession;
    public AchievementProcessor m_achievementProcessor = new AchievementProcessor();
    public PaymentTransactionHandler m_transactionHandler;
    public GameCenter m_gameCenter;
    public double m_gameTime;
    public ReviewRequest m_reviewRequest;

    public AudioSystem m_audioSystem = new AudioSystem();

    public AppData()
    {
        m_gameTime = 0.0;
        ShopCatalogUtils.Initialize(ref m_shopCatalog);
        m_transactionHandler = new PaymentTransactionHandler(this);
        m_seeds = new Seeds(0);
        // Seeds are loaded during construction, so creating AppData runs Seeds.Load.
        m_seeds.Load();
        m_gameState = new GameState(0);
        m_settings = new Settings(0);
        m_bouquet = new Bouquet();
        m_bouquetRequest = new BouquetRequest(0);
        m_reviewRequest = new ReviewRequest(this);
    }

    /// <summary>
    /// The finalizer only drops the reference to the transaction handler.
    /// </summary>
    ~AppData()
    {
        m_transactionHandler = null;
    }
}

} // end namespace FlowerGarden
