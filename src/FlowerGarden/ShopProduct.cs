/*
 * Holds one shop catalog entry as plain fields, with helpers that build its store id and tell
 * whether it is a gift.
 */
namespace FlowerGarden
{
// a representation of the plist xml plist file.
public struct ShopProduct
{
	public ProductId		m_id;

	public int				m_section;

	public string			m_productName;
	public bool				m_alreadyIncluded;
	public bool				m_freeInFullVersion;

	public bool				m_consumable;
	public bool 			m_hidden;
	public bool 			m_giftable;
	public ProductId		m_giftId;

	public string			m_icon;

	public string			m_screenshotPrefix;

	public string			m_dir;

	public int 				m_seedPackIndex;
	public int 				m_fertilizerDoses;

	public int				m_credits;
	
	public bool 			m_new;
	public bool 			m_getPriceFromStore;

	/// <summary>
	/// The int argument is ignored; this constructor sets the defaults. default(ShopProduct)
	/// instead leaves every field zero, false or null, for example m_seedPackIndex 0 instead of -1
	/// and m_getPriceFromStore false.
	/// </summary>
	public ShopProduct(int parameterless)
	{
		m_id = ProductId.Invalid;
		m_section = 0;
		m_productName = null;
		m_alreadyIncluded = false;
		m_freeInFullVersion = false;
		m_consumable = false;
		m_hidden = false;
		m_giftable = false;
		m_giftId = ProductId.Invalid;
		m_icon = null;
		m_screenshotPrefix = null;
		m_dir = null;
		m_seedPackIndex = -1;				// invalid
		m_fertilizerDoses = 0;				// invalid
		m_credits = 0;
		m_new = false;
		m_getPriceFromStore = true;
	}
}

public class ShopProductUtils
{
	public ShopProductUtils()
	{
	}

	public static string CreateAppStoreId(ShopProduct prod)
	{
		string type = "lite";
		// The type part is fixed, so a product named roses gives flowergarden.lite.roses.
		return string.Format("flowergarden.{0}.{1}", type, prod.m_productName);
	}

	public static bool IsGift(ShopProduct product)
	{
		// True only for an entry that is not itself giftable but names a gift id.
		return !product.m_giftable && product.m_giftId != ProductId.Invalid;
	}
}

}
