// Stand-in for the Google Play billing plugin (not on these machines): the store's description of a
// product, only the product id and the formatted price the game reads.
public class GoogleSkuInfo
{
    public GoogleSkuInfo(string productId, string price)
    {
        this.productId = productId;
        this.price = price;
    }

    public string productId { get; private set; }
    public string price { get; private set; }
}
