/*
 * Shows modal alerts kept on a static stack. Show builds the layout and pushes the alert, DoFrame
 * draws only the newest one, and TouchHandler gives touches to that same top alert. InitView
 * measures the wrapped title and message to size a vertically centred panel, then adds one or two
 * buttons to it. A touch ending on a button pops the top alert and reports the button's subview
 * index to the delegate. HasInputFocus tells callers whether the current touch targets one of the
 * top alert's buttons.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanvaNor;

namespace FlowerGarden
{
    public class UIAlertView : ITouchHandler
    {
        /// <summary>
        /// Padding around the text and the button row, and between them.
        /// </summary>
        const float        margin = 16;
        string             title;
        string             message;
        UIAlertViewDelegate callback;
        string             cancelButtonTitle;
        string             otherButtonTitle;
        UIImageView        backgroundView;

        /// <summary>
        /// Shared by all alerts; the most recently shown one is drawn and receives touches.
        /// </summary>
        static Stack <UIAlertView> alertViews = new Stack <UIAlertView>();
        Texture            whiteTex;

        List <string>      titleLines;
        List <string>      messageLines;
        SpriteFont         titleFont;
        SpriteFont         messageFont;
        /// <summary>
        /// Scales applied when drawing text; debug mode sets both to 0.4.
        /// </summary>
        float              titleScale  = 1.0f;
        float              messageScale = 1.0f;
        bool               debugMode;
        public int         tag;

        public UIAlertView(string title, string message, UIAlertViewDelegate callback, 
            string cancelButtonTitle, string otherButtonTitle)
        {
            this.title = title;
            this.message = message;
            this.callback = callback;
            this.cancelButtonTitle = cancelButtonTitle;
            this.otherButtonTitle = otherButtonTitle;
            this.titleLines = null;
            this.messageLines = null;
            this.debugMode = false;
        }

        public void SetDebugMode()
        {
            debugMode = true;
        }

        public void Show()
        {
            // The layout must exist before the push, because DoFrame, TouchHandler and the touch
            // methods read backgroundView from whatever alert is on top.
            InitView();
            alertViews.Push(this);
        }

        private void InitView()
        {
            float winW = DeviceParams.ScreenWidth;
            float winH = DeviceParams.ScreenHeight;
            // Initial panel rect. r.top and r.bottom are recomputed below from the text height, so
            // the rest of it decides the width used for wrapping.
            Rect r = new Rect(winH * 0.75f, winH * 0.25f, winW * 0.15f, winW * 0.85f);
            backgroundView = new UIImageView(r, "background");
            backgroundView.background = UIImageUtils.CreateUIImageFromFile("AlertView");
            backgroundView.alpha = 0.8f;

            whiteTex = TextureUtils.LoadCompressedTexture("white");

            if (debugMode) {
                // Debug mode uses the whole screen and draws text at 0.4 scale. backgroundView
                // still gets this rect, because its frame is assigned from r below.
                r = Rect.CGRectMake(0, 0, winW, winH);
                titleScale = 0.4f;
                messageScale = 0.4f;
            }

            // Get title and message string to determine final display size
            titleFont = Renderer.Instance.LoadFont("droid20bold");
            messageFont = Renderer.Instance.LoadFont("droid20");
            // Wrapping works in unscaled font units, so the width is divided by the scale. A
            // 400-wide panel leaves w = 368, and at scale 0.4 lines break at 920 font units.
            float w    = r.Width - 2 * margin;
            float textH = 0;
            if (title != null) {
                titleLines = Renderer.Instance.BreakMultiLine(titleFont, title, w / titleScale);
                foreach (string s in titleLines) {
                    float h = titleFont.MeasureString(s).Y;
                    // Heights are summed after scaling, matching how Draw moves pos.y for each
                    // line.
                    textH += h * titleScale;
                }
            }
            if (message != null) {
                messageLines = Renderer.Instance.BreakMultiLine(messageFont, message, w / messageScale);                
                foreach (string s in messageLines) {
                    float h = messageFont.MeasureString(s).Y;				
                    textH += h * messageScale;
                }
            }

            if (title != null && message != null) {
                // Half the height of an "M" separates title and message, the same gap Draw adds
                // after the title lines.
                float spacingH = titleFont.MeasureString("M").Y;	// blank space between title and message
                textH += spacingH * 0.5f;
            }

            float buttonH = 64;;
            // Worked example: textH 100 gives 16 + 100 + 16 + 64 + 16 = 212; on a 480-high screen,
            // bottom = 134 and top = 346, which centres the panel.
            float totalHeight = margin + textH + margin + buttonH + margin;
            r.bottom = (winH - totalHeight) / 2f;
            r.top = (winH + totalHeight) / 2f;
            backgroundView.frame = r;

            // A single button runs from margin to r.Width - margin. With two buttons, the cancel
            // one ends at (r.Width - margin) / 2 and the other starts at (r.Width + margin) / 2,
            // leaving a gap of one margin between them.
            if (otherButtonTitle == null) {
                // The button row sits margin in from r.Height and is buttonH tall, in the panel's
                // own coordinates.
                Rect buttonRect = new Rect(r.Height - margin, r.Height - margin - buttonH, margin, r.Width - margin);
                UIButton button = new UIButton(buttonRect, "button");
                button.image = UIImageUtils.CreateUIImageFromFile("AlertButton");
                button.title = cancelButtonTitle;
                button.alpha = 0.8f;
                button.downColor = Color.LightGrey;
                backgroundView.AddSubview(button);
            } else {
                Rect buttonRect = new Rect(r.Height - margin, r.Height - margin - buttonH, margin, (r.Width - margin) / 2f);
                UIButton button = new UIButton(buttonRect, "button0");
                button.image = UIImageUtils.CreateUIImageFromFile("AlertButton");
                button.title = cancelButtonTitle;
                button.alpha = 0.8f;
                button.backgroundColor = new Color(0.75f, 0.75f, 0.75f);
                button.downColor = Color.LightGrey;
                backgroundView.AddSubview(button);

                buttonRect = new Rect(r.Height - margin, r.Height - margin - buttonH, (r.Width + margin) / 2f, r.Width - margin);
                button = new UIButton(buttonRect, "button1");
                button.image = UIImageUtils.CreateUIImageFromFile("AlertButton");
                button.title = otherButtonTitle;
                button.alpha = 0.8f;
                button.downColor = Color.LightGrey;
                backgroundView.AddSubview(button);
            }
        }

        private void Draw(GraphicsDevice graphicsDevice)
        {
            // An alert whose layout was never built draws nothing.
            if (backgroundView == null) {
                return;
            }

            Renderer.Instance.Wireframe = false;

            backgroundView.Draw(graphicsDevice, Vec2.Zero);

            // Draw outline
            Color white = Color.White;
            // Samples the whole white texture, so each outline strip is a solid line one unit
            // wide.
            Rect textureRect = new Rect(0, whiteTex.Height, 0, whiteTex.Width);
            Rect r = backgroundView.frame;

            // Four strips: the r.top and r.bottom edges across the width, then the left and right
            // edges along the height, with the right one drawn inside at r.right - 1.
            Rect outlineRect = Rect.CGRectMake(r.left, r.top, r.Width, 1);
            ScreenSpaceRenderer.RenderUIImage(outlineRect, textureRect, whiteTex, graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, white);
            outlineRect = Rect.CGRectMake(r.left, r.bottom, r.Width, 1);
            ScreenSpaceRenderer.RenderUIImage(outlineRect, textureRect, whiteTex, graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, white);
            outlineRect = Rect.CGRectMake(r.left, r.bottom, 1, r.Height);
            ScreenSpaceRenderer.RenderUIImage(outlineRect, textureRect, whiteTex, graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, white);
            outlineRect = Rect.CGRectMake(r.right - 1, r.bottom, 1, r.Height);
            ScreenSpaceRenderer.RenderUIImage(outlineRect, textureRect, whiteTex, graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, white);

            SpriteBatch spriteBatch = Renderer.Instance.SharedSpriteBatch();
            // Text starts one margin past the panel origin, and each line advances pos.y by its
            // scaled height, the same amounts InitView summed.
            Vec2 pos = r.origin + new Vec2(0, margin);
            Renderer.Instance.SaveRenderStates();
            spriteBatch.Begin();
            if (titleLines != null) {
                foreach (string s in titleLines) {
                    Vector2 p = titleFont.MeasureString(s) * titleScale;
                    // Centring example: r.left 48, r.Width 400 and a 200-wide line give x = 148.
                    pos.x = r.left + (r.Width - p.X) * 0.5f;	// horizontally centered
                    spriteBatch.DrawString(titleFont, s, pos.RoundPosition(), Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, titleScale, SpriteEffects.None, 0);
                    pos.y += p.Y;
                }
                pos.y += titleFont.MeasureString("M").Y * 0.5f;
            }
            if (messageLines != null) {
                foreach (string s in messageLines) {
                    Vector2 p = messageFont.MeasureString(s) * messageScale;
                    pos.x = r.left + (r.Width - p.X) * 0.5f;	// horizontally centered
                    spriteBatch.DrawString(messageFont, s, pos.RoundPosition(), Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, messageScale, SpriteEffects.None, 0);
                    pos.y += p.Y;
                }
            }
            spriteBatch.End();
            Renderer.Instance.RestoreRenderStates();
        }

        public static void DoFrame(GraphicsDevice graphicsDevice, float deltaTime)
        {
            // Only show top
            foreach (UIAlertView v in alertViews) {
                v.Draw(graphicsDevice);
                break;
            }
        }

        public static bool IsDisplayed()
        {
            return alertViews.Count > 0;
        }

        public static ITouchHandler TouchHandler()
        {
            return alertViews.Count > 0 ? alertViews.Peek() : null;
        }

        public static bool HasInputFocus()
        {
            if (alertViews.Count < 1) {
                return false;
            }
            UIAlertView view = alertViews.Peek();
            // True only while the current touch target is one of the top alert's buttons.
            return view.HasInput();
        }

        bool HasInput()
        {
            for (int i = 0; i < backgroundView.subviews.Count; i++) {
                UIButton button = backgroundView.subviews[i] as UIButton;
                if (button != null && button == UIView.touchTarget) {
                    return true;
                }
            }
            return false;
        }

        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            // Find and trigger target UIButton
            for (int i = 0; i < backgroundView.subviews.Count; i++) {
                UIButton button = backgroundView.subviews[i] as UIButton;
                // Stops at the first button that accepts the touch, so a press begins on at most
                // one button.
                if (button != null && button.TouchTargetBegan(touchEvent.m_pos)) {
                    return;
                }
            }
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            for (int i = 0; i < backgroundView.subviews.Count; i++) {
                UIButton button = backgroundView.subviews[i] as UIButton;
                if (button != null) {
                    // Every button receives the move, not only the one the touch began on.
                    button.TouchTargetMoved(touchEvent.m_pos);
                }
            }
        }

        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            for (int i = 0; i < backgroundView.subviews.Count; i++) {
                UIButton button = backgroundView.subviews[i] as UIButton;
                if (button != null && button.TouchTargetEnded(touchEvent.m_pos)) {
                    // The button's position in backgroundView.subviews is reported as the button
                    // index.
                    CloseAlert(i);
                    return;
                }
            }
        }

        private void CloseAlert(int i)
        {
            // Pops whatever is on top, which is this alert when touches arrive through
            // TouchHandler. The pop happens before the delegate call, so an alert shown from the
            // callback stays on top.
            alertViews.Pop();
            if (callback != null) {
                callback.DidDismissWithButtonIndex(this, i);
            }
        }

        public void TouchCancelled(SingleTouchEvent touchEvent)
        {
        }

        public void TwoTouchBegan(TwoTouchEvent touchEvent)
        {
        }

        public void TwoTouchMoved(TwoTouchEvent touchEvent)
        {
        }

        public void TwoTouchEnded(TwoTouchEvent touchEvent)
        {
        }

        public void Shake(float timestamp)
        {
        }

        public void BackButton()
        {
            // The back button dismisses the top alert as if index 0 had been tapped.
            CloseAlert(0);
        }
    }
}
