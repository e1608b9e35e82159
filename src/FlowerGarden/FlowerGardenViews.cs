/*
 * Runs the in-game tutorial. TutorialUtils.Update moves the tutorial state forward from gameplay
 * flags. TutorialViewController shows the message bar, a pointing hand or a tap-to-continue button
 * to match that state. The two halves communicate only through the tutorial's state field: Update
 * handles steps that wait on player actions, and a tap on the full-screen button moves the
 * remaining steps to the next enum value. The controller rebuilds its layout only when the state
 * differs from the one it last laid out, but it recomputes the hand's pulsing transform every
 * frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanvaNor;

namespace FlowerGarden
{
    // Helper class to update state of tutorial
    public class TutorialUtils
    {
        /// <summary>
        /// Each call sets at most one new state, chosen from the current state and the flags passed
        /// in. States with no case here, such as Welcome, WateringDone or DoneGrowing, stay
        /// unchanged and move on only through TutorialViewController.ButtonTapped. Passing by ref
        /// lets the change reach the caller's variable even if Tutorial is a value type.
        /// </summary>
        public static void Update(ref Tutorial tutorial, Statistics stats, PlantGroup group, Bouquet bouquet, 
            bool watering, bool isPlantGrowing, bool flowerSelected, int selectedTab, bool inTagScreen, bool isSeedVisible, bool isFertilizerVisible)
        {
            switch (tutorial.state) {
            case TutorialState.Start:
                // A selectedTab of -1 is what moves Start to Welcome; any other tab keeps the
                // tutorial waiting in Start.
                if (selectedTab == -1) {
                    tutorial.state = TutorialState.Welcome;
                }
                break;

            case TutorialState.PressWaterButton:
            case TutorialState.RepeatWatering:
                // The first watering prompt and its repeat both wait for watering to begin, then
                // check the result once it stops.
                if (watering) {
                    tutorial.state = TutorialState.WaitingForWateringToEnd;
                }
                break;

            case TutorialState.WaitingForWateringToEnd:
                // Nothing is judged until watering has stopped and a plant group exists. The
                // amount must exceed 8: for example, m_current 7.5 sends the player back to
                // RepeatWatering, while 8.5 reaches WateringDone.
                if (!watering && group != null) {
                    WaterInfo waterInfo = group.m_water;
                    if (waterInfo.m_current > 8.0f) {
                        tutorial.state = TutorialState.WateringDone;
                    } else {
                        tutorial.state = TutorialState.RepeatWatering;
                    }
                }
                break;

            case TutorialState.WaitingForGrowthToEnd:
                if (!isPlantGrowing) {
                    tutorial.state = TutorialState.SelectFlower1;
                }
                break;

            case TutorialState.SelectFlower1:
                // A bouquet that already holds a flower skips straight to the second pick, so a
                // cut that was not prompted still counts.
                if (bouquet.m_flowerCount >= 1) {
                    tutorial.state = TutorialState.SelectFlower2;
                } else if (flowerSelected) {
                    tutorial.state = TutorialState.CutFlower1;
                }
                break;

            case TutorialState.CutFlower1:
                // Dropping the selection before cutting returns to SelectFlower1, so the two
                // prompts alternate with flowerSelected until the bouquet gains a flower.
                if (bouquet.m_flowerCount >= 1) {
                    tutorial.state = TutorialState.SelectFlower2;
                } else if (!flowerSelected) {
                    tutorial.state = TutorialState.SelectFlower1;
                }
                break;

            case TutorialState.SelectFlower2:
                // Same pairing as for the first flower, now needing two flowers in the bouquet.
                if (bouquet.m_flowerCount >= 2) {
                    tutorial.state = TutorialState.GoToOverviewScreen;
                } else if (flowerSelected) {
                    tutorial.state = TutorialState.CutFlower2;
                }
                break;

            case TutorialState.CutFlower2:
                if (bouquet.m_flowerCount >= 2) {
                    tutorial.state = TutorialState.GoToOverviewScreen;
                } else if (!flowerSelected) {
                    tutorial.state = TutorialState.SelectFlower2;
                }
                break;

            case TutorialState.GoToOverviewScreen:
                if (selectedTab == (int)TabName.Garden) {
                    tutorial.state = TutorialState.GoToBouquetScreen;
                }
                break;

            case TutorialState.GoToBouquetScreen:
                if (selectedTab == (int)TabName.Bouquet) {
                    tutorial.state = TutorialState.EnterMessage;
                }
                break;

            case TutorialState.EnterMessage:
                // Opening the tag screen moves on; leaving the Bouquet tab instead returns to the
                // prompt that asks for it.
                if (inTagScreen) {
                    tutorial.state = TutorialState.WaitingForMessage;
                } else if (selectedTab != (int)TabName.Bouquet) {
                    tutorial.state = TutorialState.GoToBouquetScreen;
                }
                break;

            case TutorialState.WaitingForMessage:
                // Both checks run in order, and the second one wins. Leaving the tag screen always
                // leads to GoToSeedsScreen, with or without typed text. WaitingToGoBackToBouquet
                // is reached only while the tag screen stays open after at least one character has
                // been entered.
                if (bouquet.m_tagTextLength >= 1) {
                    tutorial.state = TutorialState.WaitingToGoBackToBouquet;
                }
                if (!inTagScreen) {
                    tutorial.state = TutorialState.GoToSeedsScreen;
                }
                break;

            case TutorialState.WaitingToGoBackToBouquet:
                if (!inTagScreen) {
                    tutorial.state = TutorialState.GoToSeedsScreen;
                }
                break;

            case TutorialState.GoToSeedsScreen:
                if (selectedTab == (int)TabName.Seeds) {
                    tutorial.state = TutorialState.TapPacket;
                }
                break;

            case TutorialState.TapPacket:
                // TapPacket and PlantSeed alternate on isSeedVisible; planting counts as done when
                // selectedTab returns to -1.
                if (isSeedVisible) {
                    tutorial.state = TutorialState.PlantSeed;
                }
                break;

            case TutorialState.PlantSeed:
                if (selectedTab == -1) {
                    tutorial.state = TutorialState.PressWaterButton2;
                } else if (!isSeedVisible) {
                    tutorial.state = TutorialState.TapPacket;
                }
                break;

            case TutorialState.PressWaterButton2:
            case TutorialState.RepeatWatering2:
                if (watering) {
                    tutorial.state = TutorialState.WaitingForWateringToEnd2;
                }
                break;

            case TutorialState.WaitingForWateringToEnd2:
                if (!watering && group != null) {
                    WaterInfo waterInfo = group.m_water;
                    // The second watering needs only more than 6. For example, m_current 7.5 now
                    // proceeds to waiting for growth, though the same value failed the first
                    // round's check against 8.
                    if (waterInfo.m_current > 6.0f) {
                        tutorial.state = TutorialState.WaitingForGrowthToEnd2;
                    } else {
                        tutorial.state = TutorialState.RepeatWatering2;
                    }
                }
                break;
                
            case TutorialState.WaitingForGrowthToEnd2:
                // WateringDone2 has no case here, so like WateringDone3 it moves on only by a tap.
                if (!isPlantGrowing) {
                    tutorial.state = TutorialState.WateringDone2;
                }
                break;

            case TutorialState.PressFertilizer:
                // Fertilizer becoming visible starts the step; its disappearing again is treated
                // as the application, after which growth must finish.
                if (isFertilizerVisible) {
                    tutorial.state = TutorialState.ApplyFertilizer;
                }
                break;

            case TutorialState.ApplyFertilizer:
                if (!isFertilizerVisible) {
                    tutorial.state = TutorialState.WaitingForFertilizerGrowthToEnd;
                }
                break;
            case TutorialState.WaitingForFertilizerGrowthToEnd:
                if (!isPlantGrowing) {
                    // Recorded once, because the state leaves WaitingForFertilizerGrowthToEnd in
                    // this same step and DoneGrowing has no case here.
                    tutorial.state = TutorialState.DoneGrowing;
                    AnalyticsUtils.RecordEvent("tutorial completed");
                }
                break;
            }
        }        
    }

    // Display tutorial to player and advance tutorial state
    public class TutorialViewController : UIViewController
    {
        UIImageView        m_handImage;
        UIImageView        m_messageView;
        UILabel            m_messageLabel;
        /// <summary>
        /// Covers the whole screen in tap-to-continue steps; TouchEnded checks whether it is
        /// attached to a superview.
        /// </summary>
        UIButton           m_fullScreenButton;
        UIImageView        m_logo;
        UIImageView        m_border;
        /// <summary>
        /// State last laid out by Update, or -1, so that the first Update always builds a layout.
        /// </summary>
        int                m_tutorialStateDisplayed;

        /// <summary>
        /// m_time accumulates frame time for the hand's pulse. m_handRotationInDeg keeps the tilt
        /// chosen for the current state, so the per-frame transform can reuse it between rebuilds.
        /// </summary>
        float              m_time;
        float              m_handRotationInDeg;

        public TutorialViewController() : base()
        {
            m_tutorialStateDisplayed = -1;
            // Builds the views at once, so Update and TouchEnded can rely on every field being
            // set.
            ViewDidLoad();
        }

        private void ViewDidLoad()
        {
            InitUIKit();

            int screenW = DeviceParams.ScreenWidth;
            int screenH = DeviceParams.ScreenHeight;
            // The width becomes the screen width, while the height InitUIKit copied from the
            // message bar is kept.
            view.frame = Rect.CGRectMake(0, 0, screenW, view.height);

            m_fullScreenButton.frame = Rect.CGRectMake(0, 0, screenW, screenH);

            // Stays hidden until the first Update lays out a state.
            view.hidden = true;
            m_tutorialStateDisplayed = -1;
        }

        private void InitUIKit()
        {
            int  screenW = DeviceParams.ScreenWidth;
            int  screenH = DeviceParams.ScreenHeight;
            // Example for a 320 by 480 screen: messageH is 48 and logoSize is min(44, 32) = 32.
            int  messageH = screenH/10;
            int  borderW = 4;
            int  logoSize = Math.Min(messageH - borderW, screenW / 10); 
            float screenScaleMin = DeviceParams.ScreenScaleMin;

            m_handImage = new UIImageView(Rect.Zero, "handImage");
            m_handImage.image = UIImageUtils.CreateUIImageFromFile("TutorialHand");
            // The hand is 64 by 102 at scale 1, scaled by the smaller screen scale on both axes so
            // it keeps its proportions.
            m_handImage.frame = Rect.CGRectMake(0, 0, 64 * screenScaleMin, 102 * screenScaleMin);
            
            m_fullScreenButton = new UIButton(Rect.Zero, "fullScreenButton");            

            m_messageView = new UIImageView(Rect.Zero, "messageView");
            m_messageView.frame = Rect.CGRectMake(0, 0, screenW, messageH);
            m_messageView.background = UIImageUtils.CreateUIImageFromFile("white");
            m_messageView.backgroundColor = new Color(192 / 255f, 1f, 192 / 255f, 1f);
            view.AddSubview(m_messageView);
            view.frame = m_messageView.frame;

            m_border = new UIImageView(Rect.Zero, "border");
            // A 4-unit dark green strip along the bar's y = 0 edge, inside the message view.
            m_border.frame = Rect.CGRectMake(0, 0, screenW, borderW);
            m_border.background = UIImageUtils.CreateUIImageFromFile("white");
            m_border.backgroundColor = new Color(32 / 255f, 128 / 255f, 0f, 1f);
            m_messageView.AddSubview(m_border);
            
            m_messageLabel = new UILabel("messageLabel");
            m_messageLabel.alignCenter = true;
            m_messageLabel.centerVertical = true;
            m_messageLabel.multiLine = true;
            m_messageLabel.font = Renderer.Instance.LoadFont("droid14");
            // The font is drawn at 10/14 of its size when screenScaleMin is 1.5, and
            // proportionally larger above that; for example, about 0.95 at scale 2.
            m_messageLabel.scale = 10f / 14f * (screenScaleMin / 1.5f);
            // The text runs from one eighth of the width to the right edge and starts after the
            // 4-unit border; the left eighth holds the logo.
            m_messageLabel.frame = Rect.CGRectMake(screenW / 8, borderW, 7 * screenW / 8, messageH - borderW);
            m_messageView.AddSubview(m_messageLabel);

			m_logo = new UIImageView(Rect.Zero, "logo");
			m_logo.image = UIImageUtils.CreateUIImageFromFile("FlowerGardenSeed");
			// Centred in the left eighth and in the space after the border. For 320 by 480: x =
			// (40 - 32) / 2 = 4 and y = 4 + (44 - 32) / 2 = 10.
			m_logo.frame = Rect.CGRectMake(((screenW / 8) - logoSize) / 2.0f, borderW + ((messageH - borderW) - logoSize) / 2.0f, logoSize, logoSize);
			m_messageView.AddSubview(m_logo);
		}

        private void ViewDidUnload()
        {
            m_handImage = null;
            m_messageView = null;
            m_messageLabel = null;
            m_fullScreenButton = null;
        }

        public void TouchEnded(SingleTouchEvent touchEvent, ref GameState gameState)
        {
            // A tap counts only while the full-screen button is attached, which Update does just
            // for the acknowledgement steps; the touch position is not used.
            if (m_fullScreenButton.superview != null) {
                ButtonTapped(ref gameState);
            }
        }

        private void ButtonTapped(ref GameState gameState)
        {
            // Moves to the next TutorialState value, so each tap-to-continue step must be followed
            // in the enum by the step it leads to.
            gameState.m_tutorial.state = (TutorialState)(gameState.m_tutorial.state + 1);
        }

        public void Update(float dt, UIView parent, GameState gameState)
        {
            m_time += dt;

            // Pulse factor between 0.95 and 1.05, with a period of 2π/6 (about 1.05 seconds). It
            // is applied before the early return below, so the hand keeps pulsing while the layout
            // stays the same.
            float f = 1.0f + 0.05f*(float)Math.Sin(m_time * 6.0f); // frequency, amplitude
            Mat4 rot = new Mat4(Mat4.Axis.ZAxis, - m_handRotationInDeg * (PureMath.PI/180f));
            Mat4 scale = Mat4.Identity;
            scale.v0.x = scale.v1.y = f;
            Mat4.Mat4Mul(out m_handImage.transform, rot, scale);

            // Everything below runs only when the state differs from the one last laid out.
            if (m_tutorialStateDisplayed == (int)gameState.m_tutorial.state) {
                return;
            }

            view.RemoveFromSuperview();
            // Detached and then attached to the parent given in this call, whichever parent held
            // it before.
            parent.AddSubview(view);

            // Reset state variables
            int   screenW = DeviceParams.ScreenWidth;
            int   screenH = DeviceParams.ScreenHeight;

            float screenScaleX = DeviceParams.ScreenScaleX;
            float screenScaleY = DeviceParams.ScreenScaleY;			
			
            view.hidden = false;
            view.y = parent.height - view.height;
            // The later assignment wins, so by default the bar sits at y = screenH minus its
            // height. States whose hand points near y = screenH set view.y to 0 instead, keeping
            // the bar away from the hand.
            view.y = screenH - view.height;
            // The button and hand are detached and the transform cleared, so each state attaches
            // only what it needs.
            m_fullScreenButton.RemoveFromSuperview();
            m_handImage.RemoveFromSuperview();
            m_handImage.transform = Mat4.Identity;

            switch (gameState.m_tutorial.state) {
                case TutorialState.Welcome:
                    // Tap-to-continue steps attach the full-screen button and no hand.
                    parent.AddSubview(m_fullScreenButton);
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_welcome", null);
                    break;

                case TutorialState.PressWaterButton:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_presswaterbutton", null);
                    parent.AddSubview(m_handImage);
                    // Hand positions are fixed offsets multiplied by screenScaleX and
                    // screenScaleY, or fractions of the screen size. The rotation is in degrees,
                    // so values such as 195 turn the hand almost upside down.
                    m_handImage.x = screenW - 70 * screenScaleX;
                    m_handImage.y = 16 * screenScaleY;
                    m_handRotationInDeg = 15;
                    break;

                case TutorialState.WateringDone:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_wateringdone", null);
                    parent.AddSubview(m_fullScreenButton);
                    break;

                case TutorialState.RepeatWatering:
                case TutorialState.RepeatWatering2:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_repeatwatering", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = screenW - 70 * screenScaleX;
                    m_handImage.y = 16 * screenScaleY;
                    m_handRotationInDeg = 15;
                    break;

                case TutorialState.SelectFlower1:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_selectflower1", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = 0.44f * screenW;
                    m_handImage.y = 0.46f * screenH;
                    m_handRotationInDeg = -15;
                    break;

                case TutorialState.CutFlower1:
                    view.y = 0;
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_cutflower1", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = (screenW / 2) - 116 * screenScaleX;
                    m_handImage.y = screenH - 150 * screenScaleY;
                    m_handRotationInDeg = 195;
                    break;

                case TutorialState.SelectFlower2:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_selectflower2", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = 0.69f * screenW;
                    m_handImage.y = 0.50f * screenH;
                    m_handRotationInDeg = -10;
                    break;

                case TutorialState.CutFlower2:
                    view.y = 0;
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_cutflower2", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = (screenW / 2) - 116 * screenScaleX;
                    m_handImage.y = screenH - 150 * screenScaleY;
                    m_handRotationInDeg = 190;
                    break;

                case TutorialState.GoToOverviewScreen:
                    view.y = 0;
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_gotooverviewscreen", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = 5 * screenScaleX;
                    m_handImage.y = screenH - 130 * screenScaleY;
                    m_handRotationInDeg = 195;
                    break;
                    
                case TutorialState.GoToBouquetScreen:
                    view.y = 0;
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_gotobouquetscreen", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = (DeviceParams.IsiPad) ? 306 * screenScaleX : 98 * screenScaleX;
                    m_handImage.y = screenH - 130 * screenScaleY;
                    m_handRotationInDeg = 195;
                    break;

                case TutorialState.EnterMessage:
                    view.y = 0;
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_entermessage", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = screenW / 2;
                    m_handImage.y = screenH - 100 * screenScaleY;
                    m_handRotationInDeg = -15;
                    break;

                case TutorialState.WaitingToGoBackToBouquet:
                    int bubbleY = DeviceParams.IsiPad ? 260 : 215;
                    view.y = screenH - view.height;
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_waitingtogobacktobouquet", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = 10 * screenScaleX;
                    m_handImage.y = 20*screenScaleY;
                    m_handRotationInDeg = -15;
                    break;

                case TutorialState.GoToSeedsScreen:
                    view.y = 0;
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_gotoseedsscreen", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = 0.56f*screenW;
                    m_handImage.y = screenH - 130 * screenScaleY;
                    m_handRotationInDeg = 195;
                    break;
 
                case TutorialState.TapPacket:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_tappacket", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = screenW / 2;
                    m_handImage.y = 130 * screenScaleY;
                    m_handRotationInDeg = -5;
                    break;

                case TutorialState.PlantSeed:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_plantseed", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = (screenW / 2) + 60 * screenScaleX;
                    m_handImage.y = (DeviceParams.IsiPad) ? 520 * screenScaleY : 280 * screenScaleY;
                    m_handRotationInDeg = 160;
                    break;

                case TutorialState.PressWaterButton2:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_presswaterbutton2", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = screenW - 70 * screenScaleX;
                    m_handImage.y = 16 * screenScaleY;
                    m_handRotationInDeg = 15;
                    break;

                case TutorialState.WateringDone2:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_wateringdone2", null);
                    parent.AddSubview(m_fullScreenButton);
                    break;

                case TutorialState.WateringDone3:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_wateringdone3", null);
                    parent.AddSubview(m_fullScreenButton);
                    break;

                case TutorialState.PressFertilizer:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_pressfertilizer", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = 8 * screenScaleX;
                    m_handImage.y = 55 * screenScaleY;
                    m_handRotationInDeg = -25;
                    break;

                case TutorialState.ApplyFertilizer:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_applyfertilizer", null);
                    parent.AddSubview(m_handImage);
                    m_handImage.x = (screenW / 2) + 50 * screenScaleX;
                    m_handImage.y = 0.41f * screenH;;
                    m_handRotationInDeg = 10;
                    break;

                case TutorialState.DoneGrowing:
                    m_messageLabel.text = Loc.NSLocalizedString("tutorial_donegrowing", null);
                    parent.AddSubview(m_fullScreenButton);
                    break;

                default:
                    // States with no layout here, such as Start or the Waiting states, hide the
                    // bar; the hand and button were already detached above.
                    view.hidden = true;
                    break;
            }

            // A newly attached hand starts transparent and fades in over 0.3 seconds after a 0.4
            // second delay. The start alpha of 0 counts because AddParameter reads the view's
            // value at the moment it is called.
            if (m_handImage.superview != null) {
                m_handImage.alpha = 0.0f;
                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(0.3f);
                animation.SetAnimationDelay(0.4f);
                animation.AddParameter(m_handImage, AnimatedParam.Alpha, 1.0f);
                animation.CommitAnimations();
            }

            // Recomputed because the transform built at the top of this call used the previous
            // rotation, and it was reset to identity above.
            rot = new Mat4(Mat4.Axis.ZAxis, - m_handRotationInDeg * (PureMath.PI/180f));
            scale = Mat4.Identity;
            scale.v0.x = scale.v1.y = f;
            Mat4.Mat4Mul(out m_handImage.transform, rot, scale);

            // Recorded last, so later frames skip the rebuild until the state changes again.
            m_tutorialStateDisplayed = (int)gameState.m_tutorial.state;
        }
    }

	public class TweakRegistry
	{
		public TweakRegistry() 
		{
		}
	}
}
