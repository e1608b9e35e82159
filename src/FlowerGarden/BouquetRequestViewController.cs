/*
 * Shows a bouquet request panel that slides down from the top of the screen over a dimmed
 * full-screen backdrop. The panel shows either a logo with a "none available" status, or the
 * active request's flavor text, reward, seed packets and Skip/Redeem buttons. The parent must call
 * SlideIntoViewWithXPos first, because it is the only place m_appData is set, and the update, skip
 * and redeem paths read it. Single touches are handled in order: Skip clears and saves the
 * request, Redeem pays out and resets the bouquet, a packet opens the Seeds tab for its group, and
 * a touch outside the panel dismisses it. Dismiss animates the panel out, then
 * SlideOutAnimationEnded removes the view and tells the parent.
 */
using System;
using LanvaNor;
using LanvaNor.Graphics;
using LanvaNor.Events;

namespace FlowerGarden
{
	public class BouquetRequestViewController : UIViewController, ITouchHandler
	{
		/// <summary>
		/// Owner used to report dismissal, to refresh its request button after skip or redeem, and
		/// to reach the tab controller when a packet is tapped.
		/// </summary>
		private OverviewViewController m_parent;
		
		private Resources m_resources;
		private AudioSystem m_audioSystem;
		private AchievementProcessor m_achievementProc;
		
		/// <summary>
		/// Null until SlideIntoViewWithXPos stores it.
		/// </summary>
		private AppData m_appData;
		
		// views
		private UIImageView m_backgroundView;
		private UIButton m_backgroundButton;
		private UIImageView m_notAvailableView;
		private UILabel m_requestStatusLabel;
		/// <summary>
		/// Holds one container per flower type of the shown request. A null entry at index 0 means
		/// no packets are currently built.
		/// </summary>
		private UIView[] m_packets = new UIView[BouquetRequestParams.MaxFlowerTypeCount];
		private UILabel m_message;
		private UILabel m_rewardLabel;
		private UIButton m_skipButton;
		private UIButton m_redeemButton;
		
		public BouquetRequestViewController(OverviewViewController parent, Resources resources, AudioSystem audio, AchievementProcessor achievementProc) 
		{
			m_parent = parent;
			m_resources = resources;
			m_audioSystem = audio;
			m_achievementProc = achievementProc;
			
			// All views are built at construction, so every view field is non-null until
			// ViewDidUnload runs.
			this.ViewDidLoad();
		}

		private void ViewDidLoad() 
		{
			this.InitUIKit();
			
			m_requestStatusLabel.text = Loc.NSLocalizedString("bouquet_request_none_available", null);
			
			m_skipButton.title = Loc.NSLocalizedString("Skip", "Button label for the Skip button in the BouquetRequest view.");
			m_redeemButton.title = Loc.NSLocalizedString("Redeem", "Button label for the Redeem button in the BouquetRequest view.");
		}

		private void InitUIKit() 
		{
			int screenWidth = DeviceParams.ScreenWidth;
			int screenHeight = DeviceParams.ScreenHeight;
			
			// The panel covers the top 70% of the screen using integer math, e.g. a 480-high
			// screen gives 336.
			int backgroundViewH = screenHeight * 7 / 10;
			// Font scale is ScreenScaleMin / 1.5 passed through Clamp.Do with the bounds 1.0 and
			// 2.0, and it is shared by the text labels below.
			float scaleForFonts = Clamp.Do(1.0f, 2.0f, DeviceParams.ScreenScaleMin / 1.5f);
			
			{
				// Added before the panel so it sits underneath it as a full-screen backdrop. Its
				// alpha is animated in and out, and touches that land on it outside the panel
				// dismiss the view.
				m_backgroundButton = new UIButton(Rect.Zero, "backgroundButton");
				
				Rect r = Rect.CGRectMake(0, 0, screenWidth, screenHeight);
				m_backgroundButton.frame = r;
				
				UIImage image = UIImageUtils.CreateUIImageFromFile("white");
				m_backgroundButton.background = image;
				m_backgroundButton.backgroundColor = Color.Black;
				
				this.view.AddSubview(m_backgroundButton);
			}
			
			// menu background
			{
				m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
				m_backgroundView.frame = Rect.CGRectMake(0, 0, screenWidth, backgroundViewH);
				
				UIImage image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
				m_backgroundView.image = image;
				
				this.view.AddSubview(m_backgroundView);
			}
			
			// m_notAvailableView
			{
				m_notAvailableView = new UIImageView(Rect.Zero, "notAvailableView");
				// The logo is 3/4 of the screen wide and centered horizontally, with its height
				// kept at a 250:87 ratio. For example, a 320-wide screen gives 240 x 83 after
				// integer division.
				m_notAvailableView.frame = Rect.CGRectMake(screenWidth / 8, screenHeight / 10, screenWidth * 3 / 4, screenWidth * 3 / 4 * 87 / 250);
				
				UIImage image = UIImageUtils.CreateUIImageFromFile("FlowerGardenLogo");
				m_notAvailableView.image = image;
				m_notAvailableView.blending = GraphicsState.BlendingType.PreMulAlpha;
				
				m_backgroundView.AddSubview(m_notAvailableView);
			}
			
			{
				m_requestStatusLabel = new UILabel("requestStatus");
				m_requestStatusLabel.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
				m_requestStatusLabel.scale = 0.7f * scaleForFonts;
				// This label is a child of the logo view, so its frame is in logo coordinates. The
				// -screenWidth/8 and -screenHeight/10 offsets cancel the logo's origin, so the
				// label spans the full panel width over the lower half of the panel.
				m_requestStatusLabel.frame = Rect.CGRectMake(0 - screenWidth / 8, backgroundViewH / 2 - screenHeight / 10, screenWidth, backgroundViewH / 2);
				m_requestStatusLabel.multiLine = true;
				m_requestStatusLabel.alignCenter = true;
				m_notAvailableView.AddSubview(m_requestStatusLabel);
			}
			
			// m_skipButton
			{
				// Two equal buttons share the width with one margin at the left, between them and
				// at the right. On a 320-wide screen with a 336-high panel, the margin is 32, each
				// width is 112 and each height is 28. Skip sits at x 32 and Redeem at x 176, both
				// at y 294.
				float buttonMargin = screenWidth / 10;
				float buttonWidth = ((float)screenWidth - 3 * buttonMargin) / 2;
				float buttonHeight = backgroundViewH / 12;
				
				m_skipButton = new UIButton(Rect.Zero, "skipButton");
				Rect r = Rect.CGRectMake(buttonMargin, backgroundViewH - buttonHeight * 3 / 2, buttonWidth, buttonHeight);
				m_skipButton.frame = r;
		
				UIImage image = UIImageUtils.CreateUIImageFromFile("AlertButton");
				m_skipButton.image = image;
				
				// imageColor starts at upColor so the button first draws in its released tint.
				m_skipButton.upColor = new Color(1.0f, 0.0f, 0.0f);
				m_skipButton.downColor = new Color(0.65f, 0.0f, 0.0f);
				m_skipButton.imageColor = m_skipButton.upColor;
				
				m_backgroundView.AddSubview(m_skipButton);
			}
			
			// m_redeemButton
			{
				float buttonMargin = screenWidth / 10;
				float buttonWidth = ((float)screenWidth - 3 * buttonMargin) / 2;
				float buttonHeight = backgroundViewH / 12;
				
				m_redeemButton = new UIButton(Rect.Zero, "redeemButton");
				Rect r = Rect.CGRectMake(screenWidth / 2 + buttonMargin / 2, backgroundViewH - buttonHeight * 3 / 2, buttonWidth, buttonHeight);
				m_redeemButton.frame = r;
		
				UIImage image = UIImageUtils.CreateUIImageFromFile("AlertButton");
				m_redeemButton.image = image;
				
				// Redeem uses the same frame math as Skip, mirrored into the right half of the
				// panel, tinted green instead of red.
				m_redeemButton.upColor = new Color(0.0f, 1.0f, 0.0f);
				m_redeemButton.downColor = new Color(0.0f, 0.65f, 0.0f);
				m_redeemButton.imageColor = m_redeemButton.upColor;
				
				m_backgroundView.AddSubview(m_redeemButton);
			}
			
			// m_message
			{
				m_message = new UILabel("message");
				m_message.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
				m_message.scale = 0.7f * scaleForFonts;
				m_message.frame = Rect.CGRectMake(screenWidth / 20, backgroundViewH / 9, screenWidth * 9 / 10, backgroundViewH / 2);
				m_message.multiLine = true;
				m_message.alignCenter = true;
				m_backgroundView.AddSubview(m_message);
			}
			
			// m_rewardLabel
			{
				m_rewardLabel = new UILabel("rewardLabel");
				m_rewardLabel.font = LanvaNor.Renderer.Instance.LoadFont("droid20bold");
				m_rewardLabel.scale = 0.6f * scaleForFonts;
				float h = backgroundViewH / 12;
				// The reward label fills the bottom 2.5 button-heights of the panel, centered
				// across the full width.
				m_rewardLabel.frame = Rect.CGRectMake(0, backgroundViewH - h * 5 / 2, screenWidth, h * 5 / 2);
				m_rewardLabel.multiLine = true;
				m_rewardLabel.alignCenter = true;
				m_backgroundView.AddSubview(m_rewardLabel);
			}
		}

		/// <summary>
		/// Drops every view reference. Dealloc calls this before the base teardown.
		/// </summary>
		private void ViewDidUnload() 
		{
			for (int i = 0; i < BouquetRequestParams.MaxFlowerTypeCount; i++)
			{
				m_packets[i] = null;
			}
			
			m_backgroundView = null;
			m_backgroundButton = null;
			m_notAvailableView = null;
			
			m_message = null;
			m_rewardLabel = null;
			
			m_skipButton = null;
			m_redeemButton = null;
			
			m_requestStatusLabel = null;
		}

        public override void Dealloc() 
        {
			this.ViewDidUnload();
			base.Dealloc();
        }

		/// <summary>
		/// Shows the logo and status text, hides the request controls, and detaches and clears
		/// every packet. Clearing them lets the next active update build fresh packets.
		/// </summary>
		public void UpdateUIWithInactiveRequest() 
		{
			m_notAvailableView.hidden = false;
			
			m_message.text = string.Empty;
			m_rewardLabel.hidden = true;
			
			m_skipButton.hidden = true;
			m_redeemButton.hidden = true;
			
			for (int pType = 0; pType < BouquetRequestParams.MaxFlowerTypeCount; pType++)
			{
				if (m_packets[pType] != null) 
				{
					m_packets[pType].RemoveFromSuperview();
					m_packets[pType] = null;
				}
			}
		}
		
		/// <summary>
		/// Requires m_appData to be set. The flavor key is the index padded to three digits, e.g. 7
		/// becomes "request_007", and it is looked up in the BouquetRequests table.
		/// </summary>
		public void UpdateUIWithActiveRequest(Seeds seeds) 
		{
			BouquetRequest req = m_appData.m_bouquetRequest;
			
			m_notAvailableView.hidden = true;
		
			// Load from string table
			string key = string.Format("request_{0:000}", req.flavorTextIndex);
			m_message.text = Loc.NSLocalizedStringFromTable(key, "BouquetRequests", null);

			m_rewardLabel.hidden = false;
			string pts = Loc.NSLocalizedString("Reward: {0} green thumb points", null);
			m_rewardLabel.text = string.Format(pts, req.rewardPoints);
			
			m_skipButton.hidden = false;
			// Redeem is shown only when the current bouquet already satisfies the request.
			// RedeemRequest checks this again before paying out.
			m_redeemButton.hidden = !BouquetRequestUtils.BouquetMeetsRequest(m_appData.m_bouquetRequest, m_appData.m_bouquet);
			
			int screenWidth = DeviceParams.ScreenWidth;
			int screenHeight = DeviceParams.ScreenHeight;
			int backgroundViewH = screenHeight * 7 / 10;
			
			// Packets are built only when slot 0 is empty, that is after construction or after
			// UpdateUIWithInactiveRequest. Otherwise the existing packets and their counts are
			// kept.
			if (m_packets[0] == null) 
			{
				float packetViewW = BouquetRequestPacketViewParams.Width * DeviceParams.ScreenScaleMin;
				float margin = -20 * DeviceParams.ScreenScaleMin;
				// The negative margin makes neighbouring packets overlap. Adding half a packet
				// width to xStart turns the positions into packet centers. Example: a panel 320
				// wide, packets 100 wide at scale 1 and 3 types give totalW 260, xStart 80 and
				// xInc 80, so the centers are 80, 160 and 240.
				float totalW = packetViewW * req.flowerTypeCount + margin * (req.flowerTypeCount - 1);
				
				float xStart = (m_backgroundView.width - totalW) / 2.0f + packetViewW / 2.0f;
				float xInc = margin + packetViewW;
				
				UIImage numberImage = UIImageUtils.CreateUIImageFromFile("BouquetRequestNumber");
				
				int[] existingFlowers = new int[Seeds.MAX_SEED_COUNT];
				// Per seed index, this counts the bouquet's flowers that have reached the minimum
				// growth percentage. These counts drive each packet's progress badge.
				BouquetUtils.CountFlowersWithMinGrowthPercent(m_appData.m_bouquet, existingFlowers, BouquetRequestParams.MinAgePercentage);
				
				for (int fTypeIndex = 0; fTypeIndex < req.flowerTypeCount; fTypeIndex++) 
				{
					int seedIndex = req.seedIndices[fTypeIndex];
					Seed seed = seeds.m_seeds[seedIndex];
					SeedGroup group = seeds.m_groups[seed.m_group];
					
					// With more than one type, the first and last packets tilt in opposite
					// directions while middle packets stay level. A single packet is never tilted.
					// The angle is negated when passed on.
					float angle = 0;
					if (fTypeIndex == 0 && req.flowerTypeCount > 1) 
					{
						angle = -0.15f;
					}
					else if (fTypeIndex == (req.flowerTypeCount - 1) && req.flowerTypeCount > 1) 
					{
						angle = 0.15f;
					}
					
					int amount = req.flowerAmount[fTypeIndex];
					int currentAmount = existingFlowers[seedIndex];
					UIView packetView = CreatePacketView(seed, group, numberImage, -angle, amount, currentAmount);
					
					float x = xStart + xInc * fTypeIndex;
					float y = backgroundViewH / 2;
					
					packetView.x = x;
					packetView.y = y;
					
					m_backgroundView.AddSubview(packetView);
					
					m_packets[fTypeIndex] = packetView;
				}
			}
		}
		
		/// <summary>
		/// Returns a fixed-size container. The rotated and scaled packet button is its first
		/// subview, which TouchEnded relies on, followed by a number badge that shows progress
		/// toward amount.
		/// </summary>
		private UIView CreatePacketView(Seed seed, SeedGroup group, UIImage numberImage, float angle, int amount, int currentAmount) 
		{
			// The size is only the size of the "hot" region that we want to show the name tag.
			UIView panelView = new UIView(Rect.CGRectMake(0, 0, BouquetRequestPacketViewParams.Width, BouquetRequestPacketViewParams.Height), "top packetView");
			
			// The image name combines the group directory with a two-digit seed index. For
			// example, directory "Content/A" and index 3 give "Content/A/Seed03", which the prefix
			// strip turns into "A/Seed03".
			string packetImageName = string.Format("{0}/Seed{1:00}", group.m_dir, seed.m_indexInGroup);
			if (packetImageName.StartsWith("Content/")) 
			{
				packetImageName = packetImageName.Substring("Content/".Length);
			}
			UIImage packetImage = UIImageUtils.CreateUIImageFromFile(packetImageName);
			
			string templateName = string.Format("SeedsTemplate{0}", seed.m_packetTemplate);
			if (templateName.StartsWith("Content/")) 
			{
				templateName = templateName.Substring("Content/".Length);
			}
			UIImage templateImage = UIImageUtils.CreateUIImageFromFile(templateName);
			
			// Create the Button
			UIButton packetView = new BouquetRequestPacketView(Vec2.Zero, seed.m_name, templateImage, packetImage);
			
			// Apply orientation by mutliplying together a rotation and a scale matrix and then applying that to the packet view.
			packetView.rotation = angle;
			packetView.scale = DeviceParams.ScreenScaleMin;
			
			// The transform is the rotation matrix multiplied by a uniform x/y scale matrix, and
			// it is built from the values just stored on the button.
			Mat4 rotationMatrix = new Mat4(Mat4.Axis.ZAxis, packetView.rotation);
			Mat4 scaleMatrix = Mat4.Identity;
			scaleMatrix.SetScale(packetView.scale, packetView.scale, 1.0f);
			Mat4 finalMatrix;
			Mat4.Mat4Mul(out finalMatrix, rotationMatrix, scaleMatrix);
			
			packetView.transform = finalMatrix;
			
			// The tag carries the seed group, so a tap in TouchEnded can open the Seeds tab on
			// that group.
			packetView.tag = seed.m_group;
			
			// Add the button to the view and return it.
			panelView.AddSubview(packetView);
			
			UIImageView numberImageView = new UIImageView(Rect.Zero, "numberImageView");
			numberImageView.image = numberImage;
			// The badge is 50 units scaled by ScreenScaleMin. Its x is -25 * scale, and its y uses
			// Height/2 - 37 because 50*3/4 truncates to 37.
			int imageSize = 50;
			numberImageView.x = -imageSize / 2 * DeviceParams.ScreenScaleMin;
			numberImageView.y = (BouquetRequestPacketViewParams.Height / 2 - imageSize * 3 / 4) * DeviceParams.ScreenScaleMin;
			numberImageView.width = numberImageView.height = imageSize * DeviceParams.ScreenScaleMin;
			panelView.AddSubview(numberImageView);
			
			// The badge has three states. With nothing collected it shows the required amount.
			// With a partial count it shows current, "/" and required, e.g. amount 5 and current 2
			// show "2 / 5". Once current reaches amount it shows a checkmark instead.
			if (currentAmount < amount) 
			{
				Rect labelRect = Rect.CGRectMake(0, 0, numberImageView.width, numberImageView.height);
				UILabel numberLabel = new UILabel("numberLabel");
				numberLabel.frame = labelRect;
				numberLabel.scale = 0.75f * DeviceParams.ScreenScaleMin;
				numberLabel.text = amount.ToString();
				numberLabel.alignCenter = true;
				numberLabel.centerVertical = true;
				numberImageView.AddSubview(numberLabel);
				
				if (currentAmount > 0) 
				{
					// The centered label is reused as the slash. Separate left and right
					// half-width labels then show the current and required counts.
					numberLabel.text = "/";
					numberLabel.scale = 0.5f * DeviceParams.ScreenScaleMin;
					
					labelRect = Rect.CGRectMake(numberImageView.width / 2, 0, numberImageView.width / 2, numberImageView.height);
					UILabel rightLabel = new UILabel("rightLabel");
					rightLabel.frame = labelRect;
					rightLabel.scale = 0.5f * DeviceParams.ScreenScaleMin;
					rightLabel.text = amount.ToString();
					rightLabel.alignCenter = true;
					rightLabel.centerVertical = true;
					numberImageView.AddSubview(rightLabel);
					
					labelRect = Rect.CGRectMake(0.0f, 0.0f, numberImageView.width / 2, numberImageView.height);
					UILabel leftLabel = new UILabel("leftLabel");
					leftLabel.frame = labelRect;
					leftLabel.scale = 0.4f * DeviceParams.ScreenScaleMin;
					leftLabel.text = currentAmount.ToString();
					leftLabel.alignCenter = true;
					leftLabel.centerVertical = true;
					numberImageView.AddSubview(leftLabel);
				}
			}
			else 
			{
				Rect checkRect = Rect.CGRectMake(numberImageView.width / 4, 0, numberImageView.width * 3 / 4, numberImageView.height * 3 / 4);
				UIImageView checkImageView = new UIImageView(checkRect, "checkImage");
				checkImageView.image = UIImageUtils.CreateUIImageFromFile("Checkmark");
				numberImageView.AddSubview(checkImageView);
			}
			
			return panelView;
		}
		
		/// <summary>
		/// Stores the app data before any update runs. It starts the panel just above the screen
		/// with the backdrop transparent, animates them to y 0 and alpha 0.4, then fills the panel
		/// for the current request state.
		/// </summary>
		public void SlideIntoViewWithXPos(float xPos, AppData appData, Seeds seeds) 
		{
			this.m_appData = appData;
			
			m_backgroundButton.alpha = 0;
			
			m_backgroundView.y = -m_backgroundView.frame.size.height;

			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(FGParams.SlideInOutDuration);
			
			animation.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0.4f);
			animation.AddParameter(m_backgroundView, AnimatedParam.Y, 0);
			animation.CommitAnimations();
			
			if (appData.m_bouquetRequest.active) 
			{
				UpdateUIWithActiveRequest(seeds);
			}
			else
			{
				UpdateUIWithInactiveRequest();
			}
			
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.BackgroundChange], SoundInfo.SoundInfos[(int)SoundId.BackgroundChange].volume, Vec2.Zero, m_audioSystem);
		}
		
		/// <summary>
		/// Reverses the slide-in. Teardown and parent notification wait for SlideOutAnimationEnded,
		/// so the view stays attached during the animation.
		/// </summary>
		public void Dismiss() 
		{
			float slideDuration = FGParams.SlideInOutDuration;

			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(slideDuration);
			animation.SetAnimationDidStopSelector(SlideOutAnimationEnded);
			
			animation.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0);
			animation.AddParameter(m_backgroundView, AnimatedParam.Y, - m_backgroundView.frame.size.height);
			animation.CommitAnimations();
			
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.BackgroundChange], SoundInfo.SoundInfos[(int)SoundId.BackgroundChange].volume, Vec2.Zero, m_audioSystem);
		}
		
		/// <summary>
		/// Runs when the slide-out animation stops. It detaches the view before telling the parent
		/// the controller is gone.
		/// </summary>
		private void SlideOutAnimationEnded(object context) 
		{
			view.RemoveFromSuperview();
			this.ViewDidDisappear(false);
			
			m_parent.RequestControllerDismissed();
		}
		
		/// <summary>
		/// Replaces the request with BouquetRequest(0) and saves it. It then refreshes both this
		/// view and the parent's button, and resets the consecutive-request streak to zero.
		/// </summary>
		private void SkipRequest() 
		{
			m_appData.m_bouquetRequest = new BouquetRequest(0);
			BouquetRequestUtils.Save(m_appData.m_bouquetRequest);
			UpdateUIWithInactiveRequest();
			m_parent.UpdateRequestButton();
			m_appData.m_gameState.m_stats.m_requestsInARow = 0;
			
			AnalyticsUtils.RecordEvent("request skipped");
		}

		/// <summary>
		/// Does nothing unless the bouquet meets the request. Achievements are checked while the
		/// bouquet still holds the redeemed flowers, and the bouquet is reset only afterwards. The
		/// streak counter is then incremented.
		/// </summary>
		private void RedeemRequest() 
		{
			if (!BouquetRequestUtils.BouquetMeetsRequest(m_appData.m_bouquetRequest, m_appData.m_bouquet)) 
			{
				return;
			}
			
			GameStateUtils.AwardGreenThumbPoints(ref m_appData.m_gameState, m_appData.m_bouquetRequest.rewardPoints);
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.MailSuccess], SoundInfo.SoundInfos[(int)SoundId.MailSuccess].volume, Vec2.Zero, m_audioSystem);
			AchievementInfoUtils.CheckForNewCompletedAchievementsAfterRequestRedeemed(m_achievementProc, m_appData.m_bouquet);
			m_appData.m_bouquetRequest = new BouquetRequest(0);
			BouquetRequestUtils.Save(m_appData.m_bouquetRequest);
			m_parent.UpdateRequestButton();
			
			// The packets stay visible here. Only the message changes and the buttons are hidden.
			m_message.text = Loc.NSLocalizedString("Fantastic job! That's exactly the bouquet we needed.", null);
			
			m_skipButton.hidden = true;
			m_redeemButton.hidden = true;
			
			m_appData.m_bouquet.Reset();
			
			m_appData.m_gameState.m_stats.m_requestsInARow++;
			
			AnalyticsUtils.RecordEvent("request redeemed");
		}

		/// <summary>
		/// Skip is checked first, and if it claims the touch, Redeem is not offered it.
		/// </summary>
		public void TouchBegan(SingleTouchEvent touchEvent) 
		{
			if (m_skipButton.TouchTargetBegan(touchEvent.m_pos)) return;
			if (m_redeemButton.TouchTargetBegan(touchEvent.m_pos)) return;
		}
		
		public void TouchMoved(SingleTouchEvent touchEvent) 
		{
			m_skipButton.TouchTargetMoved(touchEvent.m_pos);
			m_redeemButton.TouchTargetMoved(touchEvent.m_pos);
		}
		
		/// <summary>
		/// The touch is resolved in a fixed priority: Skip, Redeem, packets, then the backdrop. The
		/// first match acts and returns.
		/// </summary>
		public void TouchEnded(SingleTouchEvent touchEvent) 
		{
			if (m_skipButton.TouchTargetEnded(touchEvent.m_pos)) 
			{
				SkipRequest();
				return;
			}
			
			if (m_redeemButton.TouchTargetEnded(touchEvent.m_pos)) 
			{
				RedeemRequest();
				return;
			}
			
			if (m_packets != null) 
			{
				for(int i = 0; i < BouquetRequestParams.MaxFlowerTypeCount; i++) 
				{
					UIView packet = m_packets[i];
					if (packet != null && packet.subviews != null && packet.subviews.Count > 0) 
					{
						// The packet button is the first subview of each container, as added by
						// CreatePacketView.
						UIButton packetView = packet.subviews[0] as UIButton;
						if (packetView != null) 
						{
							UIView hitView = packetView.HitTest(touchEvent.m_pos);
							if (hitView != null) 
							{
								int group = packetView.tag;
								m_parent.m_parentViewController.SetActiveTab(TabName.Seeds, group);
								return;
							}
						}
					}
				}
			}
			
			// The view dismisses only when the touch hits the backdrop but not the panel. A touch
			// on an empty part of the panel does nothing.
			if (m_backgroundButton.HitTest(touchEvent.m_pos) != null && 
				m_backgroundView.HitTest(touchEvent.m_pos) == null) 
			{
				// Hit in the background but not on any of the buttons, so just go back to the main screen.
				Dismiss();
				return;
			}
		}
		
		/// <summary>
		/// Cancelled touches, two-finger gestures and shakes are ignored.
		/// </summary>
		public void TouchCancelled(SingleTouchEvent touchEvent) {}
		public void TwoTouchBegan(TwoTouchEvent touchEvent) {}
		public void TwoTouchMoved(TwoTouchEvent touchEvent) {}
		public void TwoTouchEnded(TwoTouchEvent touchEvent) {}
		public void Shake(float timestamp) {}
		/// <summary>
		/// The hardware back button dismisses the view the same way an outside tap does.
		/// </summary>
		public void BackButton() 
		{
			Dismiss();
		}
	}
}
