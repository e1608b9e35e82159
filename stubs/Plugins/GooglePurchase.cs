// Stand-in for the Google Play billing plugin (not on these machines): a purchase the store reports,
// only the product id the game reads.
public class GooglePurchase
{
    public GooglePurchase(string productId)
    {
        this.productId = productId;
    }

    public string productId { get; private set; }
}
