/*
 * Drives the shop tab: it lists purchasable products from the downloaded catalog prices in a
 * sectioned table, slides a product-detail or settings pane over the table, and routes touches to
 * whichever pane is showing. The constructor registers for purchase-transaction callbacks and
 * calls ViewDidLoad, which registers for price-download callbacks and builds the controls. When
 * the tab appears, TabViewControllerWillAppear either fills the table at once or starts the price
 * download, whose success callback fills it. Each transition runs a slide animation and a shorter
 * title fade, and the fade's halfway callback swaps the navigation title. Purchase callbacks
 * refresh the rows and the new-products badge.
 */
using System;
using LanvaNor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    /// <summary>
    /// Acts as its own table data source and delegate, as the touch handler installed on the OpenGL
    /// view, and as the delegate for both purchase transactions and price downloads.
    /// </summary>
    public class ShopViewController : UIViewController, 
                                      ITouchHandler, 
                                      IPaymentTransactionDelegate, 
                                      ShopCatalogPriceDownloaderDelegate, 
                                      UITableViewDelegate
    {
        //
        //      Private data
        //
        private const int MaxSectionCount = 3;
        /// <summary>
        /// Together with MaxSectionCount this sizes m_productRows as 3 by 16, so
        /// RefreshProductDescriptions relies on no section receiving more than 16 visible products
        /// from ProductOrder.
        /// </summary>
        private const int MaxProductPerSectionCount = 16;
        /// <summary>
        /// Seconds for a full slide. Title fades use half of it, so with 0.4 the title is swapped
        /// at 0.2 s.
        /// </summary>
        private const float TransitionDuration = 0.4f;
        /// <summary>
        /// Vertical offset for the loading, product and settings views, which places them below the
        /// navigation bar.
        /// </summary>
        private const int NavBarHeight = 27;

        private AppData m_appData;
        private GraphicsDevice m_graphicsDevice;
        private Resources m_resources;
        private RootViewController m_rootController;
        /// <summary>
        /// Reports download results through PricesDownloadSucceeded and PricesDownloadFailed once
        /// ViewDidLoad sets this controller as its delegate.
        /// </summary>
        private ShopCatalogPriceDownloader m_priceDownloader;
        /// <summary>
        /// Its touch handler is pointed at this controller in TabViewControllerDidAppear.
        /// </summary>
        private OpenGLView m_openGLView;

        private UITableView m_tableView;
        private UIImageView m_headerView;
        private UIView m_loadingView;
        private UILabel m_error;
        private UILabel m_loadingLabel;

        private UIImageView m_navigationBar;
        private UILabel m_navigationLabel;
        private UIImageView m_navigationIcon;
        private UIButton m_backButton;
        private UIButton m_settingsButton;

        /// <summary>
        /// Created once in ViewDidLoad and reused for every product. Its view is in the hierarchy
        /// only while a product is shown, which IsProductVisible and the transaction callbacks test
        /// through its superview.
        /// </summary>
        private ShopProductViewController m_productViewController;
        /// <summary>
        /// Non-null only while settings are shown. It is created in DisplaySettings and cleared by
        /// FinishedDisplayingProducts or DisplayProductWithId.
        /// </summary>
        private ShopSettingsViewController m_settingsViewController;

        private string m_promoCode;
        /// <summary>
        /// Product requested through SetCurrentProduct before the table is filled.
        /// DisplayDesiredProduct shows it once and then resets it to Invalid.
        /// </summary>
        private ProductId m_desiredProductToDisplay;

        /// <summary>
        /// Alternating row colours, with the dark one also used as the table background.
        /// </summary>
        private static Color DARK_BACKGROUND = new Color(0.6705882f, 0.6745098f, 0.6862745f, 1.0f);
        private static Color LIGHT_BACKGROUND = new Color(0.7529412f, 0.7568628f, 0.7647059f, 1.0f);

        /// <summary>
        /// Display order of products. RefreshProductDescriptions walks this list and appends each
        /// visible product to its own section, so every section keeps this relative order.
        /// </summary>
        private static ProductId[] ProductOrder = new ProductId[] {
            ProductId.ColorDust1,
            ProductId.ColorDust2,
            ProductId.ColorDust3,
            ProductId.ColorDust4,
            ProductId.Fertilizer,
            ProductId.Fertilizer2,
            ProductId.Fertilizer3,
            ProductId.Fertilizer4,
            ProductId.SeedsJoy,
            ProductId.SeedsGratitude,
            ProductId.SeedsLove,
            ProductId.SeedsWinter,
            ProductId.GardenSecret,
            ProductId.Greenhouse,
            ProductId.GardenOutdoor,
            ProductId.SeedsBonus,
            ProductId.SeedsCommon,
            ProductId.ExtraPots,
        };

        /// <summary>
        /// Indexed [section, row]. Only the first m_productCountInSection[section] entries of each
        /// section count, and older entries beyond that count are left in place.
        /// </summary>
        private ProductId[,] m_productRows;
        private int[] m_productCountInSection;

        //
        //      Constructor
        //
        public ShopViewController(AppData appData, GraphicsDevice graphicsDevice, Resources resources, RootViewController rootController, ShopCatalogPriceDownloader priceDownloader, OpenGLView openGLView)
        {
            m_appData = appData;
            m_graphicsDevice = graphicsDevice;
            m_resources = resources;
            m_rootController = rootController;
            m_priceDownloader = priceDownloader;
            m_openGLView = openGLView;

            // Registers for purchase callbacks before the view exists. Dealloc unregisters.
            m_appData.m_transactionHandler.SetDelegate(this);

            title = Loc.NSLocalizedString("Flower Shop", "Name of the tab with the shop");
            tabBarItem.image = UIImageUtils.CreateUIImageFromFile("TabBarShop");
            tabBarItem.text = title;

            // Invalid means no product is waiting to be shown.
            m_desiredProductToDisplay = ProductId.Invalid;
            m_productCountInSection = new int[MaxSectionCount];
            m_productRows = new ProductId[MaxSectionCount, MaxProductPerSectionCount];

            // The view and all its controls are built here, so every field is ready once the
            // constructor returns.
            ViewDidLoad();
        }

        //
        //      Implementation of UIViewController
        //

        private void ViewDidUnload()
        {
            // Detaches the downloader delegate first, so later download results are no longer
            // delivered to this controller while its controls are released.
            m_priceDownloader.SetDelegate(null);

            m_productViewController = null;
            m_settingsViewController = null;

            m_tableView = null;
            m_navigationLabel = null;
            m_navigationIcon = null;
            m_backButton = null;
            m_settingsButton = null;
            m_loadingView = null;
            m_error = null;
            m_loadingLabel = null;
            m_headerView = null;
            m_navigationBar = null;
            m_productRows = null;
            m_productCountInSection = null;
        }

        public override void Dealloc()
        {
            // Unregisters from transactions, which ViewDidUnload leaves registered, before
            // releasing the controls.
            m_appData.m_transactionHandler.SetDelegate(null);
            ViewDidUnload();
            base.Dealloc();
        }

        private void ViewDidLoad()
        {
            m_priceDownloader.SetDelegate(this);

            // The view fills the screen above the tab bar.
            view.frame = Rect.CGRectMake(0, 0, DeviceParams.ScreenWidth, DeviceParams.ScreenHeight - GuiElementsSrc.TabBarHeight);
            // Must run before the table and loading view are configured below, because it creates
            // them.
            CreateUIKitControls();

            m_tableView.rowHeight = 73;
            m_tableView.backgroundColor = DARK_BACKGROUND;
            m_tableView.separatorStyle = UITableViewCellSeparatorStyle.UITableViewCellSeparatorStyleNone;

            m_loadingView.frame = view.frame;
            m_loadingView.y = NavBarHeight;
            // Index 1 puts the loading view just above the first subview. DisplayProductWithId and
            // DisplaySettings later insert their panes at the same index.
            view.InsertSubview(m_loadingView, 1);
            m_loadingView.hidden = true;

            // Built once here. Its view is not added to the hierarchy until DisplayProductWithId.
            m_productViewController = new ShopProductViewController(this, m_rootController.view, m_appData, m_resources, m_graphicsDevice);
            // On iPad the product pane sits to the right of the table with a 1-pixel gap, for
            // example 1024 - 320 - 1 = 703 wide next to a 320-wide table. On other devices it
            // takes the full width and slides over the table.
            int productWidth = DeviceParams.IsiPad ? DeviceParams.ScreenWidth - (int)m_tableView.width - 1 : DeviceParams.ScreenWidth;
            m_productViewController.view.frame = Rect.CGRectMake(0, 0, productWidth, DeviceParams.ScreenHeight - GuiElementsSrc.TabBarHeight);

            // The table is the first screen, so the back button starts hidden and disabled while
            // settings is available.
            m_backButton.alpha = 0.0f;
            m_backButton.enabled = false;

            m_settingsButton.alpha = 1.0f;
            m_settingsButton.enabled = true;

            m_loadingLabel.text = Loc.NSLocalizedString("Loading...", "String to indicate the app is loading something.");
        }

        /// <summary>
        /// Creates and sizes every control. Sizes derive from y, which is five percent of the
        /// screen height.
        /// </summary>
        private void CreateUIKitControls()
        {
            int w = DeviceParams.ScreenWidth;
            int h = DeviceParams.ScreenHeight;
            // For example, a 480-high screen gives y = 24, so the header is 12 high and the
            // buttons are 24 wide.
            int y = (int)(h * 0.05);

            // The controller is passed to the table as its data source and delegate.
            m_tableView = new UITableView("tableView", this);
            view.AddSubview(m_tableView);
            m_tableView.frame = new Rect(h - DeviceParams.UITabHeight, y, 0, w);

            m_headerView = new UIImageView(Rect.Zero, "headerView");
            m_headerView.frame = Rect.CGRectMake(0, 0, w, y / 2);
            m_headerView.backgroundColor = Color.Grey;
            m_headerView.background = UIImageUtils.CreateUIImageFromFile("white");
            // Set as the table's header view, above the first section.
            m_tableView.tableHeaderView = m_headerView;

            Rect navigationBarFrame = new Rect(y * 7 / 4, 0, 0, w);
            m_navigationBar = new UIImageView(navigationBarFrame, "navigationBar");
            // The navigation bar is never added to view. DoFrame draws it separately after view,
            // which keeps it on top of the sliding panes.
            m_navigationBar.image = UIImageUtils.CreateUIImageFromFile("SeedsTitleBar");

            m_navigationLabel = new UILabel("navigationLabel");
            m_navigationLabel.scale = 0.75f;
            m_navigationLabel.text = title;
            // The label's text and scale must be set first, because the frame comes from the
            // measured text.
            CenterNavigationLabel();
            m_navigationBar.AddSubview(m_navigationLabel);

            Rect labelFrame = m_navigationLabel.frame;
            // Places the icon half a label height to the right of the label, as a square whose
            // side is the label height. For example, a label ending at 150 with height 20 gives an
            // icon from 160 to 180.
            labelFrame.left = labelFrame.right + labelFrame.Height * 0.5f;
            labelFrame.right = labelFrame.left + labelFrame.Height;

            m_navigationIcon = new UIImageView(labelFrame, "navigationIcon");
            m_navigationIcon.image = UIImageUtils.CreateUIImageFromFile("FlowerGardenSeed");
            m_navigationBar.AddSubview(m_navigationIcon);

            float buttonWidth = y;
            float buttonHeight = y * 1.25f;
            // With y = 24 the button is 24 wide, and the hit target is 30 high and 60 wide,
            // centred on the button's centre at 20 + 12 = 32, so it starts at x = 2.
            float hitWidth = buttonWidth * 2.5f;

            Rect buttonFrame = new Rect(buttonWidth, 0, 20, 20 + buttonWidth);
            Rect buttonHitTarget = Rect.CGRectMake(20 + buttonWidth / 2 - hitWidth / 2, 0, hitWidth, buttonHeight);

            m_backButton = new UIButton(buttonFrame, "backButton");
            m_backButton.image = UIImageUtils.CreateUIImageFromFile("ArrowLeft");
            m_backButton.hitTarget = buttonHitTarget;
            m_backButton.glowTexture = m_resources.m_guiElements.texture;
            m_navigationBar.AddSubview(m_backButton);

            // Settings and back share the same frame and hit target. Their alpha and enabled state
            // decide which one shows and responds.
            m_settingsButton = new UIButton(buttonFrame, "settingsButton");
            m_settingsButton.image = UIImageUtils.CreateUIImageFromFile("SettingsButton");
            m_settingsButton.hitTarget = buttonHitTarget;
            m_settingsButton.glowTexture = m_resources.m_guiElements.texture;
            m_navigationBar.AddSubview(m_settingsButton);

            float errorScale = Clamp.Do(1.0f, 2.0f, DeviceParams.ScreenScaleMin / 1.5f);
            m_error = new UILabel("error");
            m_error.frame = Rect.CGRectMake(w / 10, 0, w * 8 / 10, h);
            m_error.font = Renderer.Instance.LoadFont("droid14");
            // The 12/14 factor draws the 14-size font at size 12, and errorScale then enlarges it
            // on bigger screens.
            m_error.scale = (12.0f / 14.0f) * errorScale;
            m_error.multiLine = true;
            m_error.alignCenter = true;
            m_error.centerVertical = true;
            m_error.drawShadow = false;
            view.AddSubview(m_error);

            // Loading text
            m_loadingView = new UIView("loadingView");
            m_loadingLabel = new UILabel("loadingLabel");
        }

        /// <summary>
        /// Centres the navigation label horizontally on screen and vertically within the y-high
        /// band. It must be called again whenever the label text changes, as
        /// HalfwayDisplayingProducts and HalfwayDisplayingInfo do.
        /// </summary>
        private void CenterNavigationLabel()
        {
            int w = DeviceParams.ScreenWidth;
            int h = DeviceParams.ScreenHeight;
            int y = (int)(h * 0.05);

            Vector2 size = m_navigationLabel.font.MeasureString(m_navigationLabel.text) * m_navigationLabel.scale;
            // For example, w = 320 and a 100-wide label give labelStart = 110, so the label spans
            // 110 to 210.
            float labelStart = (w - size.X) * 0.5f;
            // Text shorter than y is pushed down by half the leftover space. Taller text starts at
            // the top.
            float labelDiff = size.Y < y ? (y - size.Y) * 0.5f : 0;
            m_navigationLabel.frame = new Rect(labelDiff + size.Y, labelDiff, labelStart, labelStart + size.X);
        }

        /// <summary>
        /// Invalid returns to the table without animation. Any other product is only remembered,
        /// and it is shown at the next RefreshProductDescriptions.
        /// </summary>
        public void SetCurrentProduct(ProductId prod)
        {
            if (prod == ProductId.Invalid)
                DisplayStoreTable(false);
            else
                m_desiredProductToDisplay = prod;
        }

        /// <summary>
        /// Returns from a product or settings pane to the table. The table slides back to x = 0
        /// while the pane slides off to the right. In parallel, the title and back button fade out
        /// over half the duration, after which HalfwayDisplayingProducts fades the new title in.
        /// </summary>
        private void DisplayStoreTable(bool animated)
        {
            m_productViewController.ProductWillDisappear();
            // Index 1 holds whichever pane DisplayProductWithId or DisplaySettings inserted most
            // recently, so this slides out either the product view or the settings view.
            UIView prodView = view.subviews[1];

            // Input is re-enabled in FinishedDisplayingProducts when the slide ends.
            m_rootController.view.userInteractionEnabled = false; // disable clicks during animation

            // When animated is false, a zero duration is still passed through both animations, so
            // the same completion and halfway callbacks are registered.
            float duration = animated ? TransitionDuration : 0;
            
            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(duration);
            animation.SetAnimationDidStopSelector(FinishedDisplayingProducts);
            animation.AddParameter(m_tableView, AnimatedParam.X, 0);
            animation.AddParameter(prodView, AnimatedParam.X, DeviceParams.ScreenWidth);
            animation.CommitAnimations();
           
            animation = new UIAnimation();
            animation.SetAnimationDuration(duration / 2);
            animation.SetAnimationDidStopSelector(HalfwayDisplayingProducts);
            animation.AddParameter(m_navigationLabel, AnimatedParam.Alpha, 0);
            animation.AddParameter(m_backButton, AnimatedParam.Alpha, 0);
            animation.AddParameter(m_backButton, AnimatedParam.Enabled, false);
            animation.CommitAnimations();

            // Reloads the rows and badge so that purchases or new-flag changes made while the pane
            // was open show up.
            ReloadTableData();
            UpdateNewProductsBadge();
        }

        /// <summary>
        /// Second half of the title fade. It swaps the title back to the shop name, re-centres it,
        /// and fades the title, icon and settings button in. It always uses half of
        /// TransitionDuration, even after a non-animated return.
        /// </summary>
        private void HalfwayDisplayingProducts(object context)
        {
            string title = Loc.NSLocalizedString("Flower Shop", "Name of the tab with the shop");
            m_navigationLabel.text = title;
            CenterNavigationLabel();

            float duration = TransitionDuration;
            
            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(duration / 2);
            animation.AddParameter(m_navigationLabel, AnimatedParam.Alpha, 1.0f);
            animation.AddParameter(m_navigationIcon, AnimatedParam.Alpha, 1.0f);
            animation.AddParameter(m_settingsButton, AnimatedParam.Alpha, 1.0f);
            animation.AddParameter(m_settingsButton, AnimatedParam.Enabled, true);
            animation.CommitAnimations();
        }

        /// <summary>
        /// Completion of the return slide. It detaches the product view, which makes
        /// IsProductVisible false, restores input, and tears down any settings pane.
        /// </summary>
        private void FinishedDisplayingProducts(object context)
        {
            m_productViewController.ProductDidDisappear();
            m_productViewController.view.RemoveFromSuperview();
            
            m_rootController.view.userInteractionEnabled = true;

            if (m_settingsViewController != null)
            {
                m_settingsViewController.view.RemoveFromSuperview();
                m_settingsViewController.ScreenWillDisappear();
                m_settingsViewController = null;
            }
        }

        /// <summary>
        /// Renders one frame: first the whole view tree, then the navigation bar last so it covers
        /// panes sliding underneath.
        /// </summary>
        public void DoFrame(float dt)
        {
            m_graphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
            Renderer.Instance.Wrap(false);
            view.Draw(m_graphicsDevice, Vec2.Zero);
            m_navigationBar.Draw(m_graphicsDevice, Vec2.Zero);
        }

        //
        //      Implementation of UITableViewDataSource
        //

        public int NumberOfSectionsInTableView(UITableView tableView)
        {
            // All three sections are always reported, including empty ones, which then have zero
            // rows.
            return MaxSectionCount;
        }

        /// <summary>
        /// Section indices follow the ShopSection values. Any other index gets an empty title.
        /// </summary>
        public string TitleForHeaderInSection(UITableView tableView, int section)
        {
            switch (section)
            {
                case (int)ShopSection.Consumables:
                    return Loc.NSLocalizedString("Plant Care", "Plant Care in shop category");

                case (int)ShopSection.Seeds:
                    return Loc.NSLocalizedString("Seeds", "Name of the tab with the seeds");

                case (int)ShopSection.GardenOutside:
                    return Loc.NSLocalizedString("Gardens", "Gardens in shop category");

                default:
                    return string.Empty;
            }
        }

        public int NumberOfRowsInSection(UITableView tableView, int section)
        {
            // Counts come from the last RefreshProductDescriptions. Before that call, every
            // section has zero rows.
            return m_productCountInSection[section];
        }

        //
        //      Implementation of UITableViewDelegate
        //

        public void WillDisplayCell(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
        {
            // Even rows within each section are dark, so every section starts with a dark row.
            cell.backgroundColor = indexPath.row % 2 == 0 ? DARK_BACKGROUND : LIGHT_BACKGROUND;
        }

        public void DidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
        {
            // On iPad the row stays selected while the product shows beside the table.
            // DisplaySettings clears that selection.
            if (!DeviceParams.IsiPad)
                tableView.DeselectRowAtIndexPath(indexPath, true);

            // Maps the tapped row back to its product through the grid filled in
            // RefreshProductDescriptions.
            ProductId productId = m_productRows[indexPath.section, indexPath.row];
            DisplayProductWithId(productId, true);
        }

        public UITableViewCell CellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
        {
            string identifier = "ShopCell";
            // Reuses a queued ShopCell when the table has one, and otherwise creates one. Each
            // product field is set below, so a reused cell shows the current product.
            ShopCell cell = (ShopCell)tableView.DequeueReusableCellWithIdentifier(identifier);
            if (cell == null)
                cell = new ShopCell(UITableViewCellStyle.UITableViewCellStyleDefault, identifier);

            int section = indexPath.section;
            int row = indexPath.row;
            ProductId productId = m_productRows[section, row];
            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];

            cell.SetIcon(product.m_icon);

            // Looks up the display name under the key "<productName>_name" in the FlowerShop
            // string table.
            string locName = string.Format("{0}_name", product.m_productName);
			string localizedName = Loc.NSLocalizedStringFromTable(locName, "FlowerShop", null);
            cell.name = localizedName;

            // Products that are already included show FREE instead of a downloaded price.
            if (product.m_alreadyIncluded)
            {
                string free = Loc.NSLocalizedString("FREE", "FREE");
                cell.price = free;
            }
            else
                cell.price = m_appData.m_shopCatalog.m_prices[(int)product.m_id];

            // Consumables never show as purchased, even after a purchase.
            cell.purchased = PurchaseUtils.WasPurchased(product.m_id, m_appData.m_gameState) && !product.m_consumable;
            cell.newProduct = product.m_new;

            if (!DeviceParams.IsiPad)
                cell.accessoryType = UITableViewCellAccessoryType.UITableViewCellAccessoryDisclosureIndicator;

            return cell;
        }

        /// <summary>
        /// Before the tab shows, this fills the table if prices are already known. Otherwise it
        /// hides the table and error, shows the loading view, blocks input on this view and starts
        /// the download, whose callbacks lift the block.
        /// </summary>
        public override void TabViewControllerWillAppear()
        {
            if (m_appData.m_shopCatalog.m_pricesLoaded)
            {
                RefreshProductDescriptions();
            }
            else
            {
                view.userInteractionEnabled = false;
                m_loadingView.hidden = false;
                m_error.hidden = true;
                m_tableView.hidden = true;
                m_priceDownloader.Start();
            }
        }

        /// <summary>
        /// Rebuilds the section and row grid from the catalog, then reloads the table and shows any
        /// pending product.
        /// </summary>
        private void RefreshProductDescriptions()
        {
            // Runs both when the tab appears and after a successful download, so it always
            // switches from the loading or error view to the table.
            m_loadingView.hidden = true;
            m_error.hidden = true;
            m_tableView.hidden = false;

            ShopCatalog catalog = m_appData.m_shopCatalog;

            // Clear
            for (int i = 0; i < MaxSectionCount; ++i)
                m_productCountInSection[i] = 0;
            
            // Recount
            int numProducts = ProductOrder.Length;
            for (int i = 0; i < numProducts; ++i)
            {
                ProductId prod = ProductOrder[i];
                ShopProduct product = catalog.m_products[(int)prod];
                // A product is listed if it has a downloaded price, or if it is already included
                // and not hidden. For example, if the first two passing products in ProductOrder
                // share a section, they fill rows 0 and 1 of that section in that order.
                if (catalog.m_prices[(int)prod] != null || (product.m_alreadyIncluded && !product.m_hidden))
                {
                    int pos = m_productCountInSection[product.m_section]; // row in that section
                    m_productRows[product.m_section, pos] = product.m_id;
                    m_productCountInSection[product.m_section]++;
                }                
            }
            ReloadTableData();
            // Runs after the reload, so a product requested through SetCurrentProduct opens over a
            // filled table.
            DisplayDesiredProduct();
        }

        private void DisplayDesiredProduct()
        {
            if (m_desiredProductToDisplay != ProductId.Invalid)
            {
                DisplayProductWithId(m_desiredProductToDisplay, false);
                m_desiredProductToDisplay = ProductId.Invalid;
            }
        }

        private void ReloadTableData()
        {
            m_tableView.ReloadData();
        }

        /// <summary>
        /// Linear search of the visible rows. It returns the section and writes the row through
        /// rowInSection, or returns -1 and leaves rowInSection unchanged when the product is not
        /// listed.
        /// </summary>
        private int GetProductSection(ProductId productId, ref int rowInSection)
        {
            for (int s = 0; s < MaxSectionCount; ++s)
            {
                for (int i = m_productCountInSection[s], r = 0; r < i; ++r)
                {
                    if (productId == m_productRows[s, r])
                    {
                        rowInSection = r;
                        return s;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the lowest section with at least one row, or -1 when all sections are empty.
        /// </summary>
        private int GetFirstSectionWithElement()
        {
            for (int s = 0; s < MaxSectionCount; ++s)
            {
                if (m_productCountInSection[s] > 0)
                    return s;
            }
            return -1;
        }
        
        /// <summary>
        /// Shows a product's details after first dismissing any settings pane. On iPad the pane is
        /// placed beside the table. On other devices the table slides out to the left while the
        /// pane slides in from the right and the title fades to Info.
        /// </summary>
        private void DisplayProductWithId(ProductId productId, bool animated)
        {
            if (m_settingsViewController != null)
            {
                m_settingsViewController.view.RemoveFromSuperview();
                m_settingsViewController.ScreenWillDisappear();
                m_settingsViewController = null;
            }

            // Detaching first lets the view be re-inserted at index 1 whether or not it was
            // already shown.
            m_productViewController.view.RemoveFromSuperview();
            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
            bool purchased = PurchaseUtils.WasPurchased(product.m_id, m_appData.m_gameState) && !product.m_consumable;
            // Passes the downloaded price, which may be null for an already included product that
            // has no price.
            m_productViewController.SetProduct(product, m_appData.m_shopCatalog.m_prices[(int)product.m_id], purchased);
            view.InsertSubview(m_productViewController.view, 1);
            m_productViewController.view.y = NavBarHeight;

            if (DeviceParams.IsiPad)
            {
                // Placed one pixel right of the table, matching the width computed in ViewDidLoad.
                // On iPad no animation runs and input is not blocked.
                m_productViewController.view.x = m_tableView.width + 1;
            }
            else
            {
                m_rootController.view.userInteractionEnabled = false; // prevent interaction until we finish scrolling.
                
                float duration = animated ? TransitionDuration : 0;

                // Starts off-screen to the right before sliding to x = 0.
                m_productViewController.view.x = DeviceParams.ScreenWidth;
                
                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(duration);
                animation.SetAnimationDidStopSelector(DisplayProductAnimationEnded);
                animation.AddParameter(m_tableView, AnimatedParam.X, -DeviceParams.ScreenWidth);
                animation.AddParameter(m_productViewController.view, AnimatedParam.X, 0);
                animation.CommitAnimations();
                
                animation = new UIAnimation();
                animation.SetAnimationDuration(duration / 2);
                animation.SetAnimationDidStopSelector(HalfwayDisplayingInfo);
                animation.AddParameter(m_navigationLabel, AnimatedParam.Alpha, 0);
                animation.AddParameter(m_navigationIcon, AnimatedParam.Alpha, 0);
                animation.AddParameter(m_settingsButton, AnimatedParam.Alpha, 0);
                animation.AddParameter(m_settingsButton, AnimatedParam.Enabled, false);
                animation.CommitAnimations();
            }
            // Opening a new product clears its new flag and stores the product back into the
            // catalog array, then refreshes the badge and the row.
            if (product.m_new)
            {
                product.m_new = false; // mark product as not new anymore
                m_appData.m_shopCatalog.m_products[(int)productId] = product;
                UpdateNewProductsBadge();
                ReloadTableData();
            }
        }

        /// <summary>
        /// Halfway point of the product slide. It titles the bar Info and fades the title and back
        /// button in over 0.2 s.
        /// </summary>
        private void HalfwayDisplayingInfo(object context)
        {
            string info = Loc.NSLocalizedString("Info", "Info");
            m_navigationLabel.text = info;
            CenterNavigationLabel();
            
            float duration = 0.2f;
            
            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(duration);
            animation.AddParameter(m_navigationLabel, AnimatedParam.Alpha, 1.0f);
            animation.AddParameter(m_backButton, AnimatedParam.Alpha, 1.0f);
            animation.AddParameter(m_backButton, AnimatedParam.Enabled, true);
            animation.CommitAnimations();
        }

        /// <summary>
        /// Restores the input that was blocked when the product slide began.
        /// </summary>
        private void DisplayProductAnimationEnded(object context)
        {
            m_rootController.view.userInteractionEnabled = true;
        }

        /// <summary>
        /// Shows the count of new products on the tab badge. A null value clears the badge when the
        /// count is zero.
        /// </summary>
        private void UpdateNewProductsBadge()
        {
            int count = ShopCatalogUtils.GetNewProductCount(m_appData.m_shopCatalog);
            tabBarItem.badgeValue = (count > 0) ? count.ToString() : null;
        }

        /// <summary>
        /// Touches from the OpenGL view reach this controller only after the tab has appeared.
        /// </summary>
        public override void TabViewControllerDidAppear()
        {
            m_openGLView.m_touchHandler = this;
        }

        private void GoBack()
        {
            DisplayStoreTable(true);
        }

        /// <summary>
        /// Opens the settings pane unless the error message is showing or settings are already
        /// open. On iPad it replaces the product pane beside the table. Otherwise it slides in like
        /// a product, but without blocking input or a completion callback.
        /// </summary>
        private void DisplaySettings()
        {
            if (!m_error.hidden) return;
            if (m_settingsViewController != null) return; // Already displaying settings
            if (DeviceParams.IsiPad && m_tableView.indexPathForSelectedRow.HasValue)
                m_tableView.DeselectRowAtIndexPath(m_tableView.indexPathForSelectedRow.Value, false);
            
            m_settingsViewController = new ShopSettingsViewController(m_appData, this, m_rootController, m_resources);
            m_settingsViewController.ScreenWillAppear();

            view.InsertSubview(m_settingsViewController.view, 1);
            if (DeviceParams.IsiPad)
            {
                m_productViewController.view.RemoveFromSuperview();
                // Sized to the space right of the table, which is the same area the product pane
                // uses.
                m_settingsViewController.view.frame = Rect.CGRectMake(m_tableView.width + 1, NavBarHeight, DeviceParams.ScreenWidth - m_tableView.width - 1, m_tableView.height);
            }
            else
            {
                m_settingsViewController.view.x = DeviceParams.ScreenWidth;
                m_settingsViewController.view.y = NavBarHeight;
                
                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(ShopViewController.TransitionDuration);
                animation.AddParameter(m_tableView, AnimatedParam.X, -DeviceParams.ScreenWidth);
                animation.AddParameter(m_settingsViewController.view, AnimatedParam.X, 0.0f);
                animation.CommitAnimations();
                
                animation = new UIAnimation();
                animation.SetAnimationDuration(0.2f);
                animation.SetAnimationDidStopSelector(HalfwayDisplayingSettings);
                animation.AddParameter(m_navigationLabel, AnimatedParam.Alpha, 0);
                animation.AddParameter(m_navigationIcon, AnimatedParam.Alpha, 0);
                animation.AddParameter(m_settingsButton, AnimatedParam.Alpha, 0);
                animation.AddParameter(m_settingsButton, AnimatedParam.Enabled, false);
                animation.CommitAnimations();
            }
        }

        /// <summary>
        /// Halfway point of the settings slide. It titles the bar Settings and fades the title and
        /// back button in.
        /// </summary>
        private void HalfwayDisplayingSettings(object context)
        {
            string title = Loc.NSLocalizedString("Settings", "Settings");
            m_navigationLabel.text = title;
            
            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(0.2f);
            animation.AddParameter(m_navigationLabel, AnimatedParam.Alpha, 1.0f);
            animation.AddParameter(m_backButton, AnimatedParam.Alpha, 1.0f);
            animation.AddParameter(m_backButton, AnimatedParam.Enabled, true);
            animation.CommitAnimations();
        }

        //
        //      Implementation of ITouchHandler
        //

        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            // While any animation plays, IsProductVisible is false, so touches during a product
            // transition take this branch.
            if (!IsProductVisible())
            {
                // The buttons get first claim, and a touch they take goes nowhere else.
                if (m_settingsButton.TouchTargetBegan(touchEvent.m_pos)) return;
                if (m_backButton.TouchTargetBegan(touchEvent.m_pos)) return;
                
                // The settings pane and the table can both receive the same touch. The table takes
                // it only when the point lies inside it.
                if (IsSettingsViewVisible())
                {
                    m_settingsViewController.TouchBegan(touchEvent);
                }
                if (m_tableView.HitTest(touchEvent.m_pos) != null)
                {
                    // Recording the table as touch target routes later moves and the end of this
                    // touch to the table.
                    UIView.touchTarget = m_tableView;
                    m_tableView.TouchBegan(touchEvent);
                }
            }
            else
            {
                if (m_backButton.TouchTargetBegan(touchEvent.m_pos)) return; // if some buttons hit then don't send it to the infoscreen himself
                m_productViewController.TouchBegan(touchEvent);
            }
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            // Both buttons are updated on every move, whichever pane is visible.
            m_settingsButton.TouchTargetMoved(touchEvent.m_pos);
            m_backButton.TouchTargetMoved(touchEvent.m_pos);
            if (!IsProductVisible())
            {
                if (IsSettingsViewVisible())
                {
                    m_settingsViewController.TouchMoved(touchEvent);
                }
                if (UIView.touchTarget == m_tableView)
                {
                    m_tableView.TouchMoved(touchEvent);
                }
            }
            else
            {
                m_productViewController.TouchMoved(touchEvent);
            }
        }

        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            if (!IsProductVisible())
            {
                // A touch that began on the table ends there and clears the target, so the buttons
                // are not checked for it.
                if (UIView.touchTarget == m_tableView)
                {
                    m_tableView.TouchEnded(touchEvent);
                    UIView.touchTarget = null;
                }
                else
                {
                    // Settings is checked before back.
                    if (m_settingsButton.TouchTargetEnded(touchEvent.m_pos))
                    {
                        DisplaySettings();
                        return;
                    }
                    if (m_backButton.TouchTargetEnded(touchEvent.m_pos))
                    {
                        GoBack();
                        return;
                    }
                    if (IsSettingsViewVisible())
                    {
                        m_settingsViewController.TouchEnded(touchEvent);
                    }
                }
            }
            else
            {
                if (m_backButton.TouchTargetEnded(touchEvent.m_pos))
                {
                    GoBack();
                    return;
                }
                m_productViewController.TouchEnded(touchEvent);
            }
        }

        /// <summary>
        /// Cancelled touches, two-touch gestures and shakes are ignored in the shop.
        /// </summary>
        public void TouchCancelled(SingleTouchEvent touchEvent) { }
        public void TwoTouchBegan(TwoTouchEvent touchEvent) { }
        public void TwoTouchMoved(TwoTouchEvent touchEvent) { }
        public void TwoTouchEnded(TwoTouchEvent touchEvent) { }
        public void Shake(float timestamp) { }
        /// <summary>
        /// Handles the device back button. It closes a visible product or settings pane, and
        /// otherwise asks whether to exit.
        /// </summary>
        public void BackButton()
        {
            if (IsProductVisible())
            {
                GoBack();
                return;
            }
            if (IsSettingsViewVisible())
            {
                GoBack();
                return;
            }
            ExitConfirmation confirm = new ExitConfirmation();
            confirm.Show();
        }

        //
        //      Callbacks
        //
        
        private bool IsProductVisible()
        {
            // Visible means the product view is attached and no animation is playing, so during a
            // transition this is false even while the pane is on screen.
            return m_productViewController != null && !(m_productViewController.view.superview == null) && !UIAnimationPlayer.Instance.HasAnimations();
        }
        
        private bool IsSettingsViewVisible()
        {
            // Applies the same rule as IsProductVisible, for the settings pane.
            return m_settingsViewController != null && !(m_settingsViewController.view.superview == null) && !UIAnimationPlayer.Instance.HasAnimations();
        }

        /// <summary>
        /// After a purchase, this plays the receipt sound, forwards the result to an open product
        /// pane, switches to the product's tab after 3 s unless the tutorial is running, and
        /// refreshes the rows and badge.
        /// </summary>
        public void TransactionCompleted(ProductId productId, int count)
        {
            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Receipt], SoundInfo.SoundInfos[(int)SoundId.Receipt].volume, Vec2.Zero, m_appData.m_audioSystem);

            if (!(m_productViewController.view.superview == null))
                m_productViewController.TransactionCompleted(productId, count);

            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
            if (!m_rootController.IsInTutorial())
                ChangeToProductTab(product, product.m_fertilizerDoses, 3.0f);

            ProductStatusChanged();
        }

        public void TransactionAdded()
        {
            // Do nothing
        }

        public void TransactionStarted(ProductId productId)
        {
            // Do nothing
        }

        /// <summary>
        /// Only an open product pane is told about a cancelled purchase.
        /// </summary>
        public void TransactionCancelled()
        {
            if (!(m_productViewController.view.superview == null))
                m_productViewController.TransactionCancelled();
        }

        public void DownloadStarted()
        {
            if (!(m_productViewController.view.superview == null))
                m_productViewController.DownloadStarted();
        }

        public void RestoreFinished()
        {
            // Do nothing
        }

        /// <summary>
        /// Switches the root controller to the product's tab after delay seconds, and half a second
        /// after that resets the shop to its table.
        /// </summary>
        public void ChangeToProductTab(ShopProduct product, int amount, float delay)
        {
            m_rootController.ChangeToProductTab(product, amount, delay);
            UIAnimation.PerformSelector(this.SetNoCurrentProduct, delay + 0.5f);
        }

        public void ProductStatusChanged()
        {
            ReloadTableData();
            UpdateNewProductsBadge();
        }

        /// <summary>
        /// Scheduled by ChangeToProductTab. It returns to the table without animation and drops any
        /// pending product.
        /// </summary>
        private void SetNoCurrentProduct(object context)
        {
            DisplayStoreTable(false);
            m_desiredProductToDisplay = ProductId.Invalid;
        }

        /// <summary>
        /// Lifts the input block set in TabViewControllerWillAppear, then fills the table.
        /// </summary>
        public void PricesDownloadSucceeded()
        {
            view.userInteractionEnabled = true;
            RefreshProductDescriptions();
        }

        public void PricesDownloadFailed()
        {
            view.userInteractionEnabled = true;
            
            // The error replaces the table only when no prices were loaded before. Otherwise the
            // current table stays.
            if (!m_appData.m_shopCatalog.m_pricesLoaded)
            {
                m_loadingView.hidden = true;
                m_error.hidden = false;
                m_tableView.hidden = true;

                string message = Loc.NSLocalizedString(
                    "Could not access the online store. Please verify you're connected to the internet and try back later.",
                    "String telling the user that the app could not access the online store, and that they should verify their internet connection, and try again later.");
                m_error.text = message;
            }
        }

        /// <summary>
        /// When leaving the tab, this records which products have been seen as flags in the
        /// settings and saves them, so the new markers persist.
        /// </summary>
        public override void TabViewControllerDidDisappear()
        {
            // The seen flags are cast to uint for storage.
            m_appData.m_settings.m_seenShopProducts = (uint)ShopCatalogUtils.GetSeenProductFlags(m_appData.m_shopCatalog);
            SettingsUtils.Save(m_appData.m_settings);
        }
    }
}
