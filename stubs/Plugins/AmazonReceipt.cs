// Stand-in for the Amazon in-app purchasing plugin (not on these machines): a purchase receipt as the
// game names it (sku); the Amazon store is never called, so nothing makes one.
public class AmazonReceipt
{
    public string sku { get; private set; }
}
