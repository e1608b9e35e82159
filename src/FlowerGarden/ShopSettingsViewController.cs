/*
 * Drives a shop settings screen with two actions: restoring earlier purchases and redeeming a
 * promo code. The constructor builds every view at once through ViewDidLoad. The owning screen
 * then forwards touches and calls ScreenWillAppear and ScreenWillDisappear. Redeeming passes the
 * typed code to a PromoCodeRedeemer, which reports back through PromoCodeError,
 * PromoCodeStartedDownload and PromoCodeSuccessful. Restoring makes this object the transaction
 * handler's delegate and counts transactions reported through TransactionAdded; RestoreFinished
 * falls back to keychain values when none arrived. One progress view shows each step and is faded
 * out on success, error or cancellation.
 */
using System;
using System.Xml.Serialization;
using LanvaNor;

namespace FlowerGarden
{
    /// <summary>
    /// Serves as delegate for both payment transactions and promo code redemption, and both report
    /// into the same progress view.
    /// </summary>
    public class ShopSettingsViewController : UIViewController, IPaymentTransactionDelegate, PromoCodeRedeemerDelegate
    {
        /// <summary>
        /// Stores the shared app data and the controllers it calls back into, then builds the UI.
        /// Once construction returns, every view field, the redeemer and the progress controller
        /// are set.
        /// </summary>
        public ShopSettingsViewController(AppData appData, ShopViewController shopController,
                                            RootViewController rootController, Resources resources)
        {
            m_appData = appData;
            m_shopController = shopController;
            m_rootController = rootController;
            m_resources = resources;
            ViewDidLoad();
        }

        //----------------------------------------------

        private void ViewDidLoad()
        {
            // InitUIKit must run first, because the lines below set titles and text on the buttons
            // and label it creates.
            InitUIKit();

            m_redeemer = new PromoCodeRedeemer(m_appData);

            // Registering as delegate routes redemption results to PromoCodeError,
            // PromoCodeStartedDownload and PromoCodeSuccessful.
            m_redeemer.SetDelegate(this);

            m_progressViewController = new ProgressViewController();

            string restorePurchases = Loc.NSLocalizedString("Restore Purchases",
                "String for a button in the Shop Settings View that the user can press to restore all their prior purchases.");

            // Replaces the title assigned during layout with the localized one.
            m_restorePurchasesButton.SetTitle(restorePurchases, UIControlState.UIControlStateNormal);

            //------------------------------

            string redeemPromoCode = Loc.NSLocalizedString("Redeem Promo Code",
                "String for a button in the Shop Settings View that the user can press to redeem a promotional code.");

            m_redeemPromoCodeButton.SetTitle(redeemPromoCode, UIControlState.UIControlStateNormal);

            // The localized string replaces the label text assigned during layout.
            m_redownloadPurchasesLabel.text = Loc.NSLocalizedString("Re-download all purchases made from this account. " +
                "Fertilizer and Color Dust are consumables and can not be restored.",
                        "Label string in the Shop Settings View containing important information about re-downloading prior purchases.");
        }

        /// <summary>
        /// Lays out the screen in proportions of the device size. Content spans the middle 80% of
        /// the width, the restore button starts at 10% of the height and the promo field at 40%.
        /// Button heights come from the height of an "M" in the button font, so they follow the
        /// font rather than the screen.
        /// </summary>
        private void InitUIKit()
        {
            int width = DeviceParams.ScreenWidth;
            int height = DeviceParams.ScreenHeight;

            int margin = (int)(height * 0.05);
            // Example: on a 720-pixel-wide screen, horzMargin is 72 and contentWidth is 576.
            int horzMargin = width / 10;

            int contentWidth = width - horzMargin * 2;

            // ScreenScaleMin divided by 1.5 is passed through Clamp.Do with bounds 1 and 2. The
            // result only scales the explanation label.
            float ratio = Clamp.Do(1f, 2f, DeviceParams.ScreenScaleMin / 1.5f);

            // Full-screen background; every other control is added as its subview.
            m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
            m_backgroundView.frame = Rect.CGRectMake(0, 0, width, height);
            m_backgroundView.background = UIImageUtils.CreateUIImageFromFile("white");
            m_backgroundView.backgroundColor = new Color(192f / 255, 193f / 255, 195f / 255, 1);

            view.AddSubview(m_backgroundView);

            //--------------------------------------------------------

            m_restorePurchasesButton = new UIButton(Rect.Zero, "restoreButton");

            // One line of button text is the font's "M" height times the button's text scale, and
            // the button is made two lines tall.
            float restoreHeight = m_restorePurchasesButton.font.MeasureString("M").Y * m_restorePurchasesButton.textScale;

            m_restorePurchasesButton.frame = Rect.CGRectMake(horzMargin, height * 0.1f, contentWidth, restoreHeight * 2);
            m_restorePurchasesButton.image = UIImageUtils.CreateUIImageFromFile("Button");
            m_restorePurchasesButton.title = "Restore Purchases";

            m_backgroundView.AddSubview(m_restorePurchasesButton);

            //--------------------------------------------------------

            m_redownloadPurchasesLabel = new UILabel(null);

            m_redownloadPurchasesLabel.drawShadow = false;
            m_redownloadPurchasesLabel.textColor = Color.DarkGrey;
            m_redownloadPurchasesLabel.font = Renderer.Instance.LoadFont("droid14");
            m_redownloadPurchasesLabel.scale = 5f / 7 * ratio;
            m_redownloadPurchasesLabel.multiLine = true;

            // The label starts one line below the restore button's bottom edge: the button starts
            // at 0.1 × height and is 2 lines tall, plus a 1-line gap, giving 3 lines. It is given
            // the full screen height as room for wrapped lines.
            m_redownloadPurchasesLabel.frame = Rect.CGRectMake(horzMargin, height * 0.1f + restoreHeight * 3, contentWidth, height);
            m_redownloadPurchasesLabel.text = "Re-download all purchases made from this account. " +
                "Fertilizer and Color Dust are consumables so only the last amount available in this device will be restored.";

            m_backgroundView.AddSubview(m_redownloadPurchasesLabel);

            //--------------------------------------------------

            m_promoCodeField = new UITextField("promoCode");

            m_promoCodeField.font = Renderer.Instance.LoadFont("droid20");
            m_promoCodeField.scale = 0.9f;
            m_promoCodeField.drawShadow = false;
            m_promoCodeField.background = UIImageUtils.CreateUIImageFromFile("SliderStrip");
            m_promoCodeField.placeholder = Loc.NSLocalizedString("Promo Code", null);

            // The field is 1.5 text heights tall, and promoCodeY is its bottom edge, used to place
            // the redeem button.
            float textHeight = m_promoCodeField.TextHeight();

            m_promoCodeField.frame = Rect.CGRectMake(horzMargin, height * 0.4f, contentWidth, textHeight * 1.5f);

            float promoCodeY = height * 0.4f + textHeight * 1.5f;

            m_backgroundView.AddSubview(m_promoCodeField);

            //--------------------------------------------------------

            m_redeemPromoCodeButton = new UIButton(Rect.Zero, "promoButton");

            // restoreHeight is reused for the redeem button's own line height. The button sits one
            // line below the field and is two lines tall.
            restoreHeight = m_redeemPromoCodeButton.font.MeasureString("M").Y * m_redeemPromoCodeButton.textScale;

            m_redeemPromoCodeButton.frame = Rect.CGRectMake(horzMargin, promoCodeY + restoreHeight,
                                                            contentWidth, restoreHeight * 2);

            m_redeemPromoCodeButton.image = UIImageUtils.CreateUIImageFromFile("Button");
            m_redeemPromoCodeButton.title = "Redeem Promo Code";

            m_backgroundView.AddSubview(m_redeemPromoCodeButton);
        }

        /// <summary>
        /// Drops the references to views and helpers; Dealloc calls this before the base teardown.
        /// </summary>
        private void ViewDidUnload()
        {
            m_backgroundView = null;

            m_restorePurchasesButton = null;
            m_redownloadPurchasesLabel = null;

            m_promoCodeField = null;
            m_redeemPromoCodeButton = null;
            m_redeemer = null;

            m_progressViewController = null;
        }

        public override void Dealloc()
        {
            ViewDidUnload();
            base.Dealloc();
        }

        public void ScreenWillAppear()
        {
            // Clears any code left from an earlier visit and detaches a progress view that may
            // still be shown from an unfinished operation.
            m_promoCodeField.text = string.Empty;

            m_progressViewController.view.RemoveFromSuperview();
        }

        public void ScreenWillDisappear()
        {
            // Hides the keyboard and hands transaction callbacks back to the shop controller,
            // since RestorePurchases makes this object the delegate.
            m_promoCodeField.ResignFirstResponder();

            m_appData.m_transactionHandler.SetDelegate(m_shopController);
        }

        //-----------------------------------

        private void FadeOutProgressView(object context)
        {
            // The fade is scheduled only while the progress view is attached to a superview.
            // UIAnimation.PerformSelector runs it after 0.1 s.
            if (m_progressViewController.view.superview != null)
            {
                UIAnimation.PerformSelector(FadeOutProgressViewMainThread, 0.1f);
            }
        }

        private void FadeOutProgressViewMainThread(object context)
        {
            // Calls Display with false as its first argument, where RedeemCode and
            // RestorePurchases pass true to show the view.
            m_progressViewController.Display(false, true, m_rootController.view);
        }

        private void OnEnteredPromoCode(IAsyncResult result)
        {
            string userString = InputHelpers.HideKeyboard(result);

            // A null result from the keyboard puts back the text saved in TouchEnded when the
            // keyboard opened.
            if (userString != null)
            {
                m_promoCodeField.text = userString;
            }
            else
            {
                m_promoCodeField.text = m_savedPromoCode;
            }
        }

        /// <summary>
        /// Live-update callback from the keyboard; a null value is ignored, so the field keeps its
        /// last text.
        /// </summary>
        private void OnChangedPromoCode(string userString)
        {
            if (userString != null)
            {
                m_promoCodeField.text = userString;
            }
        }

        private void RedeemCode()
        {
            // Dismisses the keyboard, shows "Verifying code" and starts redemption. The result
            // arrives later through the delegate callbacks below.
            m_promoCodeField.ResignFirstResponder();

            m_progressViewController.SetText(Loc.NSLocalizedString("Verifying code", null), false);
            m_progressViewController.Display(true, true, m_rootController.view);

            m_redeemer.Redeem(m_promoCodeField.text);

            // The entered code is sent as the "code" parameter of the analytics event.
            AnalyticsUtils.RecordEvent("use promo code",
                                        new string[]{"code", m_promoCodeField.text});
        }

        //-----------------------------------

        public void PromoCodeError(string title, string message)
        {
            // Fades the progress view out before showing an alert with the redeemer's title and
            // message.
            FadeOutProgressView(null);

            string okString = Loc.NSLocalizedString("OK", "OK");

            UIAlertView alertView = new UIAlertView(title, message,
                                                    null, okString, null);
            alertView.Show();
        }

        public void PromoCodeStartedDownload()
        {
            string startDownload = Loc.NSLocalizedString("Downloading",
                                "String indicating the application is downloading something.");

            // Replaces the "Verifying code" text shown by RedeemCode while the progress view stays
            // up.
            m_progressViewController.SetText(startDownload, false);
        }

        /// <summary>
        /// Called by the redeemer on success. It confirms with text and sound, fades the progress
        /// view out, clears the product's new flag and switches the shop to that product.
        /// </summary>
        public void PromoCodeSuccessful(int productId, int amount)
        {
            string success = Loc.NSLocalizedString("Success", "Success");

            m_progressViewController.SetText(success, true);

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.UIConfirm],
                                  SoundInfo.SoundInfos[(int)SoundId.UIConfirm].volume,
                                  Vec2.Zero, m_appData.m_audioSystem);

            FadeOutProgressView(null);

            // productId is used directly as an index into the catalog. The product is read,
            // changed and written back to its slot; if ShopProduct is a value type, the write-back
            // is what keeps the change.
            ShopProduct product = m_appData.m_shopCatalog.m_products[productId];

            product.m_new = false;

            m_appData.m_shopCatalog.m_products[productId] = product;

            m_shopController.ProductStatusChanged();

            // Switches the shop to the redeemed product's tab, passing the amount and 3f.
            m_shopController.ChangeToProductTab(product, amount, 3f);
        }

        //---------------------------------

        private void RestorePurchases()
        {
            AnalyticsUtils.RecordEvent("restore purchases", new string[0]);

            // Reset before each restore. TransactionAdded increments it, and RestoreFinished
            // treats zero as "no transactions came back".
            m_transactionsToRestoreCount = 0;

            // Without billing support, no store request is made and an alert points the user to
            // Google Play instead.
            if (ShopCatalogPriceDownloader.IsBillingSupported)
            {
                m_progressViewController.SetText(Loc.NSLocalizedString("Restoring purchases", null), false);
                m_progressViewController.Display(true, true, m_rootController.view);

                // Transaction callbacks must reach this object during the restore;
                // ScreenWillDisappear gives them back to the shop controller.
                m_appData.m_transactionHandler.SetDelegate(this);
                m_appData.m_transactionHandler.RestoreCompletedTransactions();
            }
            else
            {
                string okString = Loc.NSLocalizedString("OK", "OK");

                string title = Loc.NSLocalizedString("Purchases Not Enabled",
                                    "String telling the user that purchases are not enabled on their device.");

                string message = Loc.NSLocalizedString("To be able to make any in-app purchases, make sure you have the latest version of Google Play.",
                                    "String asking the user to check the version of Google Play.");

                UIAlertView alertView = new UIAlertView(title, message, null, okString, null);
                alertView.Show();
            }
        }

        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            // Both buttons receive every touch and each tracks whether the touch is inside itself.
            m_redeemPromoCodeButton.TouchTargetBegan(touchEvent.m_pos);

            m_restorePurchasesButton.TouchTargetBegan(touchEvent.m_pos);
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            m_redeemPromoCodeButton.TouchTargetMoved(touchEvent.m_pos);

            m_restorePurchasesButton.TouchTargetMoved(touchEvent.m_pos);
        }

        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            // At most one action per touch end, checked in this order: the promo field opens the
            // keyboard, else the redeem button, else the restore button.
            if (m_promoCodeField.HitTest(touchEvent.m_pos) != null)
            {
                // Saved so OnEnteredPromoCode can put it back if the keyboard returns null.
                m_savedPromoCode = m_promoCodeField.text;

                InputHelpers.ShowKeyboard(InputHelpers.KeyboardType.Default, "Promo Code",
                                          "Enter promo code", m_promoCodeField.text,
                                          OnEnteredPromoCode, null, OnChangedPromoCode);
            }
            else if (m_redeemPromoCodeButton.TouchTargetEnded(touchEvent.m_pos))
            {
                RedeemCode();
            }
            else if (m_restorePurchasesButton.TouchTargetEnded(touchEvent.m_pos))
            {
                RestorePurchases();
            }
        }

        /// <summary>
        /// Reads a bitmask from the keychain in which bit i marks product index i. It grants each
        /// non-consumable product whose bit is set but which the game state does not yet record,
        /// and returns how many it granted. Example: mask 0b101, with products 0 and 2
        /// non-consumable and unrecorded, grants both and returns 2.
        /// </summary>
        private int RestorePurchasesFromKeychain()
        {
            int restored = 0;

            uint purchasedItems = PurchaseUtils.GetPurchasedItemsFromKeychain();

            for (int i = 0; i < (int)ProductId.MaxProducts; ++i)
            {
                ShopProduct product = m_appData.m_shopCatalog.m_products[i];

                // Consumables are skipped here; RestoreFinished restores their counters
                // separately.
                if (product.m_consumable)
                {
                    continue;
                }

                if (((purchasedItems >> i) & 1) != 0)
                {
                    if (!PurchaseUtils.WasPurchased((ProductId)i, m_appData.m_gameState))
                    {
                        PurchaseUtils.SetPurchase(ref m_appData.m_gameState, ref m_appData.m_seeds, m_appData.m_garden,
                                                  product.m_id, product.m_fertilizerDoses);
                        product.m_new = false;
                        ++restored;
                    }
                }
            }

            // The keychain is rewritten from the game state's purchases only when something was
            // granted.
            if (restored > 0)
            {
                PurchaseUtils.UpdateKeychain(m_appData.m_gameState.m_purchases);
            }

            return restored;
        }

        /// <summary>
        /// Ends a successful restore. It plays the confirm sound, shows and fades out "Success" and
        /// refreshes the shop's product states. It then re-checks achievements against the updated
        /// game state and shows an alert.
        /// </summary>
        private void DisplayRestoreSuccess()
        {
            string success = Loc.NSLocalizedString("Success", "Success");

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.UIConfirm],
                                  SoundInfo.SoundInfos[(int)SoundId.UIConfirm].volume,
                                  Vec2.Zero, m_appData.m_audioSystem);

            m_progressViewController.SetText(success, true);

            FadeOutProgressView(null);

            m_shopController.ProductStatusChanged();

            AchievementInfoUtils.CheckForNewCompletedAchievementsGeneric(m_appData.m_achievementProcessor,
                                                                        m_appData.m_gameState.m_stats,
                                                                        m_appData.m_gameState,
                                                                        m_appData.m_garden,
                                                                        m_appData.m_seeds,
                                                                        m_appData.m_gameTime);

            string okString = Loc.NSLocalizedString("OK", "OK");

            string message = Loc.NSLocalizedString("Purchases restored.",
                                                    "String telling the user purchases were restored.");
            UIAlertView alertView = new UIAlertView(success, message,
                                                    null, okString, null);
            alertView.Show();
        }

        public void TransactionCompleted(ProductId productId, int count)
        {
            // A transaction reported with a count of zero triggers a keychain restore; other
            // counts are not handled here.
            if (count == 0)
            {
                RestorePurchasesFromKeychain();
            }
        }

        public void TransactionAdded()
        {
            // Counts transactions the store returns during a restore, which RestoreFinished reads.
            m_transactionsToRestoreCount++;
        }

        public void TransactionStarted(ProductId productId)
        {
            // productId indexes the catalog directly, so it must be within the catalog's range.
            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];

            string restore = Loc.NSLocalizedString("Restoring {0}",
                            "String indicating the application is restoring a particular product.");

            // The {0} in the localized string is replaced by the product's name.
            string startRestore = string.Format(restore, product.m_productName);

            m_progressViewController.SetText(startRestore, false);
        }

        public void TransactionCancelled()
        {
            FadeOutProgressView(null);
        }

        public void DownloadStarted()
        {
        }

        /// <summary>
        /// Called when the store finishes restoring. If transactions were reported, success is
        /// shown directly. Otherwise non-consumables come from the keychain, then credits,
        /// fertilizer, color dust and green thumb points are each raised to their saved value when
        /// it is larger. A saved value never lowers the current one, and each raise counts as one
        /// restored item.
        /// </summary>
        public void RestoreFinished()
        {
            if (m_transactionsToRestoreCount == 0)
            {
                // no on-device purchases, but need to make sure we restore from keychain

                int restored = RestorePurchasesFromKeychain();

                // restore in app purchased credits
                int savedCredits = GameStateUtils.GetCreditsFromKeychain();
                // Example: 50 saved credits with 30 in the game state sets credits to 50; with 60
                // in the game state, nothing changes.
                if (savedCredits > m_appData.m_gameState.m_credits)
                {
                    m_appData.m_gameState.m_credits = savedCredits;
                    ++restored;
                }

                // restore in app purchased fert
                int savedFert = GameStateUtils.GetFertilizerFromKeychain();
                if (savedFert > m_appData.m_gameState.m_fertilizerCount)
                {
                    m_appData.m_gameState.m_fertilizerCount = savedFert;
                    ++restored;
                }

                // restore in app purchased cd
                int savedCd = GameStateUtils.GetColorDustFromKeychain();
                if (savedCd > m_appData.m_gameState.m_colorDustCount)
                {
                    m_appData.m_gameState.m_colorDustCount = savedCd;
                    ++restored;
                }

                // restore in app purchased GT
                int savedGT = GameStateUtils.GetGreenThumbPointsFromKeychain();
                if (savedGT > m_appData.m_gameState.m_greenThumbPoints)
                {
                    m_appData.m_gameState.m_greenThumbPoints = savedGT;
                    ++restored;
                }

                if (restored == 0)
                {
                    // nothing on keychain to restore, need to tell user
                    string nothingToRestore = Loc.NSLocalizedString("Nothing to restore",
                                                "String indicating there is nothing to restore.");

                    // Shows "Nothing to restore" and fades it out after 2 seconds through
                    // FadeOutProgressView.
                    m_progressViewController.SetText(nothingToRestore, true);
                    m_progressViewController.Display(true, false, m_rootController.view);

                    UIAnimation.PerformSelector(FadeOutProgressView, 2.0f);
                }
                else
                {
                    DisplayRestoreSuccess();
                }
            }
            else
            {
                // Transactions came back from the store, so success is shown without checking the
                // keychain.
                DisplayRestoreSuccess();
            }
        }

        //-------------------------------------

        #region Fields
        private AppData m_appData;

        /// <summary>
        /// Receives product-status updates and tab changes, and gets transaction callbacks back in
        /// ScreenWillDisappear.
        /// </summary>
        private ShopViewController m_shopController;

        /// <summary>
        /// Its view is the parent the progress view is displayed over.
        /// </summary>
        private RootViewController m_rootController;

        private Resources m_resources;

        //-------------------------------------

        private UIImageView m_backgroundView;

        private UIButton m_restorePurchasesButton;
        private UILabel m_redownloadPurchasesLabel;

        //-------------------------------------

        private UITextField m_promoCodeField;
        private UIButton m_redeemPromoCodeButton;

        //-------------------------------------

        private PromoCodeRedeemer m_redeemer;

        //-------------------------------------

        private ProgressViewController m_progressViewController;

        //-------------------------------------

        private int m_transactionsToRestoreCount;

        /// <summary>
        /// Promo field text at the moment the keyboard opened, put back if entry returns null.
        /// </summary>
        private string m_savedPromoCode;
        #endregion
    }
}
