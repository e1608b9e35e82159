/*
 * Detail screen for one shop product, with purchase handling. The constructor builds the view tree
 * once. SetProduct fills in the icon, localized name and description, and UpdatePriceButton picks
 * the buy button's label and whether a tap pays with credits or goes to the store. Purchases run
 * through the app's transaction handler. Its callbacks update the progress view and the button.
 * DoFrame draws the whole tree, and the Touch methods split input between the buy button and the
 * scroll view.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;


namespace FlowerGarden
{
using LanvaNor;
//	A view that shows a single product. Update new products by calling SetProduct().
public class ShopProductViewController : UIViewController, IControlTarget, IPaymentTransactionDelegate, UIAlertViewDelegate
{
	private AppData m_appData;
	private Resources m_resources;
	private ShopViewController m_parent;

	private UIView m_rootView;
	private UIScrollView m_scrollView;

	private UIImageView m_mainView;
	private UILabel m_name;
	private UIImageView m_icon;
	private UIButton m_buyButton;
	private UIButton m_giftButton;
	private UIWebView m_description;

	private UIActivityIndicatorView m_loadingIndicator;
	private UIImageView m_purchasedCheckmark;

	private ProgressViewController m_progressViewController;

	private ShopProduct m_product;
	private string m_price;
	private string m_promoCode;

	private GraphicsDevice m_graphicsDevice;
	private SpriteFont buttonFont;
	int navBarHeight;
	/// <summary>
	/// Records which action UpdatePriceButton gave the buy button, so TouchEnded follows the same
	/// purchase path.
	/// </summary>
	private bool m_canUseCredit;

	public ShopProductViewController(ShopViewController parent, UIView root, AppData appData, Resources resources, GraphicsDevice graphicsDevice)
	{
		m_parent = parent;
		m_rootView = root;
		m_appData = appData;
		m_resources = resources;
		m_graphicsDevice = graphicsDevice;
		
		this.buttonFont = Renderer.Instance.LoadFont("droid20bold");
		this.ViewDidLoad();
	}
	
	private void ViewDidLoad()
	{
		int screenWidth = DeviceParams.ScreenWidth;
		int screenHeight = DeviceParams.ScreenHeight;
		
		// The nav bar takes 5% of the screen height, which is also the scroll view's top offset.
		this.navBarHeight = (int) (screenHeight * 0.05);
		float gray = (200.0f / 255.0f);

		this.m_mainView = new UIImageView(new Rect(screenHeight, 0, 0, screenWidth), "mainView");
		this.m_mainView.background = UIImageUtils.CreateUIImageFromFile("white");
		this.m_mainView.backgroundColor = new Color(gray,gray,gray,1);
		
		m_scrollView = new UIScrollView("scrollView");
		// The scroll view runs from the nav bar down to the tab bar's height above the bottom of
		// the screen.
		m_scrollView.frame = new Rect(screenHeight - DeviceParams.UITabHeight, navBarHeight, 0, screenWidth);
		
		this.m_name = new UILabel("name");
		this.m_icon = new UIImageView(Rect.Zero, "icon");
		this.m_buyButton = new UIButton(Rect.Zero, "buyButton");
		this.m_giftButton = new UIButton(Rect.Zero, "giftButton");
		this.m_description = new UIWebView("description");
		
		this.m_loadingIndicator = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.UIActivityIndicatorViewStyleWhite);
		this.m_purchasedCheckmark = new UIImageView( Rect.Zero, "purchasedCheckmark");
		
		this.m_progressViewController = new ProgressViewController();
		
		this.view.AddSubview(this.m_mainView);
		
		this.m_mainView.AddSubview(this.m_scrollView);
		
		this.m_scrollView.AddSubview(this.m_icon);
		this.m_scrollView.AddSubview(this.m_name);
		this.m_scrollView.AddSubview(this.m_buyButton);
		this.m_scrollView.AddSubview(this.m_description);
		this.m_scrollView.AddSubview(this.m_purchasedCheckmark);
		
		this.m_buyButton.image = UIImageUtils.CreateUIImageFromFile("Button");
		this.m_giftButton.image = UIImageUtils.CreateUIImageFromFile("Button");
		
		this.m_purchasedCheckmark.image = UIImageUtils.CreateUIImageFromFile("CheckmarkGreen");
		
		// UI
		this.view.backgroundColor = new Color(gray,gray,gray);
		// Scale is clamped to 1..2 and then reduced by a quarter, so it runs from 0.75 to 1.5. A
		// ScreenScaleMin of 1.5 gives 0.75 and a 90-pixel icon.
		float scale = Clamp.Do(1, 2, DeviceParams.ScreenScaleMin / 1.5f);
		scale = scale * 0.75f;
		float size = 120 * scale;
		this.m_icon.frame = Rect.CGRectMake(20, 0f, size, size);
		// UpdatePriceButton later resizes and moves both buttons from their measured titles;
		// textScale is what carries over.
		this.m_buyButton.frame = Rect.CGRectMake(350 , 70, size, 30 * scale);
		this.m_buyButton.textScale = scale * 1f;
		this.m_giftButton.frame = Rect.CGRectMake(150 , 70, size, 30 * scale);
		this.m_giftButton.textScale = scale * 1f;
		this.m_giftButton.title = Loc.NSLocalizedString("Gift This", null);
		
		// The name label is as tall as the icon. It runs from 40 pixels past the icon's size,
		// which leaves a 20-pixel gap after the icon, to 20 pixels short of the screen's right
		// edge.
		this.m_name.frame = new Rect( size, 0f, 40+size, screenWidth - 20);
		this.m_name.scale = scale;
		
		// The description starts below the header at 150 × scale. Its text scale divides out the
		// 0.75 factor, giving 1 to 2.
		this.m_description.frame = new Rect( screenHeight, 150 * scale, 30, screenWidth - 30);
		this.m_description.textScale = (scale / 0.75f);
	}
	
	private void ViewDidUnload()
	{
		this.m_scrollView = null;
		this.m_mainView = null;
		this.m_name = null;
		this.m_icon = null;
		this.m_buyButton = null;
		this.m_giftButton = null;
		this.m_description = null;
		this.m_loadingIndicator = null;
		this.m_purchasedCheckmark = null;
		this.m_progressViewController = null;
	}
	
	public override void Dealloc()
	{
		ViewDidUnload();
		
		base.Dealloc();
	}

	/// <summary>
	/// Sets the product.
	/// </summary>
	/// <param name='product'>
	/// The product.
	/// </param>
	/// <param name='price'>
	/// Price.
	/// </param>
	/// <param name='purchased'>
	/// If set to <c>true</c> then the corresponding purchase button appears grayed out and "Purchased".
	/// </param>
	public void SetProduct(ShopProduct product, string price, bool purchased)
	{
		m_product = product;
		m_price = price;
		m_icon.image = UIImageUtils.CreateUIImageFromFile("FlowerShop/" + m_product.m_icon);
		
		// The name comes from the FlowerShop string table, under the key "<productName>_name".
		string name = string.Format("{0}_name", m_product.m_productName);
		string localized_name = Loc.NSLocalizedStringFromTable(name, "FlowerShop", null);
		this.m_name.text = localized_name;
		
		Vector2 size = this.m_name.font.MeasureString(this.m_name.text);
		
		// Shrinks a name that is too long: a measured width of 500 at scale 0.75 is 375, wider
		// than a 300-pixel label, so the scale becomes 0.6.
		if (size.X * this.m_name.scale > this.m_name.width)
		{
			this.m_name.scale = this.m_name.width / size.X;
		}
		
		// Credits are read from the game state now, so the label shows the balance at the moment
		// the product is shown.
		UpdatePriceButton(purchased, m_appData.m_gameState.m_credits);
		this.m_giftButton.hidden = true;
		
		// Load description.
		string gendesc_path = "FlowerShop/GenericDesc.html";
		string description = GetDescriptionBody(gendesc_path, m_product);
		this.m_description.LoadHTMLString(description, gendesc_path);
		this.m_description.FitToContent();
		
		// Resets scrolling so each product opens at the top; this comes after FitToContent, so the
		// virtual size includes the description.
		m_scrollView.contentOffset = Vec2.CGPointMake(0,0);
		m_scrollView.CalculateVirtualSize();
		m_scrollView.scrollPosition = Vec2.Zero;
		
		// hide progress display.
		this.m_progressViewController.view.RemoveFromSuperview();
	}
	
	private void UpdatePriceButton(bool purchased, int availableCredits)
	{
		// Removing the old target first keeps handlers from piling up, since this runs on every
		// SetProduct and after every completed transaction.
		this.m_buyButton.RemoveTarget(this, null, UIControlEvents.UIControlEventTouchUpInside);
		this.m_buyButton.imageColor = UIButton.releasedColor;
		
		bool canUseCredit = false;
		
		string buttonString;
		
		// Labels are chosen in priority order. Included items show FREE or INCLUDED and are
		// disabled once purchased. Other purchased items show PURCHASED and are disabled. Anything
		// else offers a purchase.
		if (m_product.m_alreadyIncluded)
		{
			string buttonStringFree = Loc.NSLocalizedString("FREE", "FREE");
			string buttonStringIncluded = Loc.NSLocalizedString("INCLUDED", "INCLUDED");
			buttonString = this.m_product.m_freeInFullVersion ? buttonStringFree : buttonStringIncluded;
			this.m_buyButton.enabled = !purchased;
			this.m_buyButton.imageColor = (purchased ? UIButton.pressedColor : UIButton.releasedColor);
		}
		else if (purchased)
		{
			buttonString = Loc.NSLocalizedString("PURCHASED", "PURCHASED");
			this.m_buyButton.enabled = false;
			this.m_buyButton.imageColor = UIButton.pressedColor;
		}
		else
		{
			string buyString = Loc.NSLocalizedString("Buy", "Buy");
			
			// With 3 credits and a 2-credit product the label is "Buy: 2 credits" and a tap spends
			// credits. With 1 credit the button shows the store price instead.
			if (availableCredits < m_product.m_credits)
			{
				buttonString = string.Format("{0}: {1}", buyString, m_price);
			}
			else
			{
				if (m_product.m_credits != 1)
				{
					string creditsString = Loc.NSLocalizedString("credits", "credits");
					buttonString = string.Format("{0}: {1} {2}", buyString, m_product.m_credits, creditsString);
				}
				else
				{
					string creditString = Loc.NSLocalizedString("credit", "credit");
					buttonString = String.Format("{0}: 1 {1}", buyString, creditString);
				}
				
				canUseCredit = true;
			}
			
			this.m_buyButton.enabled = true;
		}

		// Sizes the button to its title plus 20 pixels of width and 14 of height. It is
		// right-aligned 20 pixels inside the main view, with its bottom level with the icon's
		// bottom.
		Vector2 size = this.buttonFont.MeasureString(buttonString) * this.m_buyButton.textScale;
		
		int padding = 20;
		
		float width = size.X + padding;
		float height = size.Y + padding * 0.7f;
		
		Rect buttonFrame = m_buyButton.frame;
		Vec2 o = buttonFrame.origin;
		o.x = m_mainView.width - 20 - width;
		o.y = m_icon.frame.Height - height;
		buttonFrame.origin = o;
		Size sz = buttonFrame.size;
		sz.width = (int) width;
		sz.height = (int) height;
		buttonFrame.size = sz;
		this.m_buyButton.frame = buttonFrame;
		
		// The gift button reuses the buy button's y and height at x 150, with its width fitted to
		// its own title.
		Rect giftButtonFrame = buttonFrame;
		o.x = 150;
		giftButtonFrame.origin = o;
		
		size = this.buttonFont.MeasureString(m_giftButton.title) * this.m_giftButton.textScale;
		
		sz.width = (int)(size.X + padding);
		giftButtonFrame.size = sz;
		this.m_giftButton.frame = giftButtonFrame;
		if (purchased)
		{
			// A checkmark three quarters of the button's height is centered just left of the
			// button, in the button's parent view.
			float psize = buttonFrame.Height * 0.75f;
			
			this.m_purchasedCheckmark.frame = new Rect(psize, 0, 0, psize);
			this.m_purchasedCheckmark.center = Vec2.CGPointMake(buttonFrame.origin.x - psize*0.75f, buttonFrame.origin.y + buttonFrame.size.height / 2);
			
			this.m_buyButton.superview.AddSubview(m_purchasedCheckmark);
		}
		else
		{
			this.m_purchasedCheckmark.RemoveFromSuperview();
		}
		
		this.m_buyButton.SetTitle(buttonString, UIControlState.UIControlStateNormal);

		if (canUseCredit)
		{
			this.m_buyButton.AddTarget(this, new UIControl.TargetAction(this.PurchaseWithCredit), UIControlEvents.UIControlEventTouchUpInside);
		}
		else
		{
			this.m_buyButton.AddTarget(this, new UIControl.TargetAction(this.Purchase), UIControlEvents.UIControlEventTouchUpInside);
		}
		
		m_canUseCredit = canUseCredit;
	}
	
	/// Gets html formatted text details about the currently selected product.
	private string GetDescriptionBody(string path, ShopProduct product)
	{
		string str = "__body_content__";
		StringBuilder bodyInsert = new StringBuilder(512);
		string descriptionId = string.Format("{0}_desc", product.m_productName);
		string localizedDescription = Loc.NSLocalizedStringFromTable(descriptionId, "FlowerShop", null);
		bodyInsert.Append(localizedDescription);
		
		{
			// The first screenshot has no number and the second has "2"; each is left out when no
			// file exists.
			string imgpath = CreateScreenshotFilename(product.m_screenshotPrefix, string.Empty);
			if (imgpath != null)
			{
				bodyInsert.AppendFormat("<p><center><img src=\"{0}\"/></center></p>", imgpath);
			}
			string img2path = CreateScreenshotFilename(product.m_screenshotPrefix, "2");
			if (img2path != null)
			{
				bodyInsert.AppendFormat("<p><center><img src=\"{0}\"/></center></p>", img2path);
			}
		}
		
		// The template is only the placeholder, so the result is the localized
		// "<productName>_desc" text followed by one centered image paragraph per screenshot found.
		return str.Replace(@"__body_content__", bodyInsert.ToString());
	}
	
	private string CreateScreenshotFilename(string screenshotPrefix, string number)
	{
		// A jpg is preferred; png is tried only when no jpg exists.
		string filename = CreateScreenshotFilename(screenshotPrefix, number, "jpg");
		if (filename != null)
			return filename;
		
		return CreateScreenshotFilename(screenshotPrefix, number, "png");
	}
	
	private string CreateScreenshotFilename(string screenshotPrefix, string number, string extension)
	{
		// A prefix of rose, number 2 and extension jpg give
		// Content/FlowerShop/roseScreenshot2.jpg.
		string filename = string.Format("Content/FlowerShop/{0}Screenshot{1}.{2}", screenshotPrefix, number, extension);
		
		try {
			// Checks that the file exists by opening the stream and closing it at once. Any
			// exception counts as missing and returns null.
			using (TitleContainer.OpenStream(filename))
			{
			}
			return filename;
		} catch {}
		
		return null;
	}
	
	// STOREKIT CALLBACKS.
	
	private void Purchase(UIControl sender)
	{
		this.InitiatePurchase();
	}

	private void PurchaseWithCredit(UIControl sender)
	{
		// Credits are checked again because the balance may have dropped since the label was set.
		// Without enough, the tap becomes a store purchase.
		if (m_appData.m_gameState.m_credits < m_product.m_credits)
		{
			Purchase(null);
			return;
		}
		string messageStringFormat = Loc.NSLocalizedString("Would you like to use {0} credits to get this item for free?", "String asking the user if they would like to use N credits to get an item for free.");
		// The singular wording is used for 1 credit and also for 0 or fewer.
		if (m_product.m_credits <= 1)
		{
			messageStringFormat = Loc.NSLocalizedString("Would you like to use {0} credit to get this item for free?", "String asking the user if they would like to use 1 credit to get an item for free.");
		}
		
		string messageString = string.Format(messageStringFormat, m_product.m_credits);
		string yesString = Loc.NSLocalizedString("Yes", "Yes");
		string noString = Loc.NSLocalizedString("No", "No");
		
		UIAlertView alert = new UIAlertView(messageString, null, this, noString, yesString);
		// Tag 4 sends the answer to case 4 in DidDismissWithButtonIndex.
		alert.tag = 4;
		alert.Show();
	}
	
	private void InitiatePurchase()
	{
		string acccessStoreString = Loc.NSLocalizedString("Accessing store", "String to tell the user the app is accessing the store.");
		this.m_progressViewController.SetText(acccessStoreString, false);
		
		if (m_product.m_freeInFullVersion)
		{
			// Items free in the full version go through DownloadFreeItem with false, the same call
			// that InitiatePurchaseWithCredit makes with true. All others go through PurchaseItem.
			this.m_appData.m_transactionHandler.DownloadFreeItem(m_product.m_id, false);
		}
		else
		{
			this.m_appData.m_transactionHandler.PurchaseItem(m_product.m_id);
		}
	}
	
	private void InitiatePurchaseWithCredit()
	{
		string acccessStoreString = Loc.NSLocalizedString("Accessing store", "String to tell the user the app is accessing the store.");
		this.m_progressViewController.SetText(acccessStoreString, false);
		
		m_appData.m_transactionHandler.DownloadFreeItem(m_product.m_id, true);
	}
	
	private void SendGiftCertificate()
	{
	}
	
	//	VIEW CONTROLLER CALLBACKS
	
	public void DoFrame(float dt)
	{		
		// Each frame clears to the view's background color and redraws the whole view tree from
		// the origin.
		m_graphicsDevice.Clear(this.view.backgroundColor.ToXnaColor());
		Renderer.Instance.Wrap(false);
		this.view.Draw(m_graphicsDevice, Vec2.Zero);
	}
	
	public void ProductWillDisappear()
	{
	}
	
	public void ProductDidDisappear()
	{
		// Loading empty HTML clears the description when the product view goes away.
		this.m_description.LoadHTMLString(string.Empty, null);
	}
	
	public void TouchBegan(SingleTouchEvent touchEvent)
	{
		// The buy button sees every touch. The scroll view takes the shared touchTarget only when
		// nothing else holds it and the touch lands on it; it releases the target in TouchEnded.
		this.m_buyButton.TouchTargetBegan(touchEvent.m_pos);
		if (UIView.touchTarget == null && this.m_scrollView.HitTest(touchEvent.m_pos) != null)
		{
			UIView.touchTarget = m_scrollView;
			this.m_scrollView.TouchBegan(touchEvent);
		}
	}
	
	public void TouchMoved(SingleTouchEvent touchEvent)
	{
		this.m_buyButton.TouchTargetMoved(touchEvent.m_pos);
		if (UIView.touchTarget == this.m_scrollView)
		{
			this.m_scrollView.TouchMoved(touchEvent);
		}
	}
	
	public void TouchEnded(SingleTouchEvent touchEvent)
	{
		// A completed tap on the buy button takes the same path as the target set in
		// UpdatePriceButton, chosen by m_canUseCredit.
		if (this.m_buyButton.TouchTargetEnded(touchEvent.m_pos))
		{
			if (m_canUseCredit)
			{
				this.PurchaseWithCredit(m_buyButton);
			}
			else
			{
				this.Purchase(m_buyButton);
			}
		}
		if (UIView.touchTarget == this.m_scrollView)
		{
			this.m_scrollView.TouchEnded(touchEvent);
			UIView.touchTarget = null;
		}
	}

	public void  DidDismissWithButtonIndex( UIAlertView alertView, int buttonIndex)
 	{
		switch (alertView.tag)
		{
		case 1:
		{
			break;
		}
		case 2:
		{
			break;
		}
		case 3:
		{
			break;
		}
		case 4:
		{
			// The alert was built with No as the cancel button and Yes as the other, so index 1 is
			// Yes. Declining credits goes on to a regular store purchase.
			if (buttonIndex == 1)
			{
				this.InitiatePurchaseWithCredit();
			}
			else
			{
				this.InitiatePurchase();
			}
			break;
		}
		case 5:
		{
			break;
		}
		}
 	}

	
	private void FadeOutProgressView(object context)
	{
		// The fade runs only if the progress view is on screen, and only after a further
		// 0.1-second delay.
		if (m_progressViewController.view.superview != null)
		{
			UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(FadeOutProgressViewMainThread), 0.1f);
		}
	}
	
	private void FadeOutProgressViewMainThread(object context)
	{
		m_progressViewController.Display(false, true, m_rootView);
	}
	
	/// <summary>
	/// Transaction completed delegate by the StoreKit callback.
	/// </summary>
	/// <param name='productId'>
	/// ProductId for the item that was purchased.
	/// </param>
	/// <param name='count'>
	/// Count.
	/// </param>
	public void TransactionCompleted(ProductId productId, int count)
	{
		this.m_progressViewController.SetText(Loc.NSLocalizedString("Success", null), true);
		// The success message stays up for 2 seconds, then FadeOutProgressView hides it.
		this.m_progressViewController.Display(true, false, m_rootView);		// done, hide after delay
		UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(FadeOutProgressView), 2.0f);
		
		// The catalog is indexed by the numeric product id.
		ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
		
		if (!ShopProductUtils.IsGift(product))
		{
			// Non-consumables are marked purchased. Consumables pass false, so the button stays
			// available for buying again.
			this.UpdatePriceButton(!product.m_consumable, m_appData.m_gameState.m_credits);
		}
		else
		{
			// A gift purchase only sets this stats flag and calls SendGiftCertificate.
			m_appData.m_gameState.m_stats.m_giftedOneItem = true;
			
			SendGiftCertificate();
		}
	}

	public void TransactionAdded ()
	{
	}

	public void TransactionStarted (ProductId productId)
	{
	}

	/// <summary>
	/// Transaction cancelled is called when an error has occured or the user cancelled the purchase
	/// </summary>
	public void TransactionCancelled ()
	{
		// A cancelled or failed transaction only hides the progress view.
		FadeOutProgressView(null);
	}

	public void DownloadStarted ()
	{
		// Replaces the "Accessing store" text that was set when the purchase began.
		this.m_progressViewController.SetText(Loc.NSLocalizedString("Downloading", null), false);
	}

	public void RestoreFinished ()
	{
	}

}
}
