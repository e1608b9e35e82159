// Stand-in for the Amazon in-app purchasing plugin (not on these machines): a store item as the game
// names it (sku, price); the Amazon store is never called, so nothing makes one.
public class AmazonItem
{
    public string sku { get; private set; }
    public string price { get; private set; }
}
