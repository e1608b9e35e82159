/*
 * Provides a frames-per-second overlay, a base class for game screens, and a singleton manager
 * that keeps the registered screens, switches the current one, and routes update and draw calls
 * either to it or to a modal confirmation dialog. Screens are added, then Initialize and
 * LoadContent are forwarded to all of them, then Select makes one current by name. Each frame
 * Update and Draw go to the current screen. Once a confirmation is requested, Update goes only to
 * the dialog until its result is no longer Unknown, while Draw renders the screen with the dialog
 * on top.
 */
using System;
using System.Collections.Generic;
using FlowerGarden;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using UnityEngine;
using Color = Microsoft.Xna.Framework.Color;
using GamePadState = Microsoft.Xna.Framework.Input.GamePadState;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Random = UnityEngine.Random;

namespace LanvaNor
{
	/// <summary>
	/// Counts the frames drawn in each elapsed second and draws that count as a red integer at the
	/// top-left corner.
	/// </summary>
	public class FramerateCounter : DrawableGameComponent
	{
		ContentManager content;
		SpriteBatch spriteBatch;
		SpriteFont spriteFont;

		/// <summary>
		/// frameRate holds the count from the most recently completed second and stays 0 until the
		/// first second has passed.
		/// </summary>
		int frameRate = 0;
		int frameCounter = 0;
		float elapsedTime = 0;
		    
		Vector2 fpsScreenLocation = new Vector2 (0, 0);
		Vector2 msScreenLocation = new Vector2 (0, 16);
		Vector2 memScreenLocation = new Vector2 (0, 48);
		
		public FramerateCounter (Microsoft.Xna.Framework.Game game) :
			base(game)
		{
			// This component owns its own ContentManager rooted at "Content", which UnloadContent
			// releases.
			content = new ContentManager (game.Services, "Content");
		}

	    protected override void LoadContent() 
		{
            spriteBatch = new SpriteBatch( GraphicsDevice );
			spriteFont = Renderer.Instance.LoadFont(content, "wascoSansBold10");
        }

	    protected override void UnloadContent()
		{
            content.Unload();
        }

        public override void Draw (GameTime gameTime)
		{
	        frameCounter++;
	        elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

	        // Subtracting 1 instead of resetting to 0 carries the overshoot into the next window:
	        // an elapsed total of 1.02 becomes 0.02, so no time is lost between windows.
	        if (elapsedTime >= 1) {
	            elapsedTime -= 1;
	            frameRate = frameCounter;
	            frameCounter = 0;
	            float ms = 1000.0f /frameRate;
	        }

            long mem = GC.GetTotalMemory(false);

	        Color costumColor = Color.Red;

	        spriteBatch.Begin ();

	        spriteBatch.DrawInt32 (spriteFont, frameRate, fpsScreenLocation, costumColor);

	        spriteBatch.End ();
        }
    }

    public abstract class GameScreen
	{
		protected ContentManager contentMgr = null;
		protected Effect debugEffect = null;
		protected static Matrix ortho = Matrix.CreateOrthographicOffCenter(0, 1.0f, 0, 1.0f, -1, 1);
		
		/// <summary>
		/// Five vertices, with the first repeated at the end, trace a closed outline running from
		/// 0.1 to 0.9 on both axes, ten percent in from each edge of the unit square that ortho
		/// maps.
		/// </summary>
		protected static VertexPositionColor[] safeArea = {
			new VertexPositionColor(new Vector3(0.1f, 0.9f, 0), Color.Red),
            new VertexPositionColor(new Vector3(0.1f, 0.1f, 0), Color.Red),
            new VertexPositionColor(new Vector3(0.9f, 0.1f, 0), Color.Red),
            new VertexPositionColor(new Vector3(0.9f, 0.9f, 0), Color.Red),
            new VertexPositionColor(new Vector3(0.1f, 0.9f, 0), Color.Red)
		};
		
		/// <summary>
		/// Remembers whether F1 was down on the previous update, so holding the key toggles debug
		/// rendering only once.
		/// </summary>
		protected bool f1KeyPressed = false;

		protected GameScreen()
		{
		}

		public virtual void Initialize()
		{
		}

        public virtual void LoadContent(ContentManager contentMgr)
        {
            this.contentMgr = contentMgr;

            debugEffect = Renderer.Instance.GetEffect("FixedColor");
        }

        public virtual void Pause()
        {
        }

        /// <summary>
        /// Reads the renderer's DebugHelp flag, lets NoRepeatToggle flip it on a fresh F1 press,
        /// and writes it back; an override that skips this base call loses the F1 toggle.
        /// </summary>
        public virtual void Update(float deltaTime, Microsoft.Xna.Framework.Input.KeyboardState kbState, GamePadState padState, Microsoft.Xna.Framework.Input.Touch.TouchCollection touchState)
        {
            bool debugRendering = Renderer.Instance.DebugHelp;
            InputHelpers.NoRepeatToggle(kbState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.F1), ref f1KeyPressed, ref debugRendering);
            Renderer.Instance.DebugHelp = debugRendering;
        }
		
	    public virtual void Draw ()
		{
	        if (Renderer.Instance.DebugHelp)
	        {
	            DrawSafeArea();
	        }
        }
		
		private void DrawSafeArea ()
		{
		}
		
		public virtual IGameScreen GoToNextScreen ()
		{
			return null;
		}
	    
		public virtual IGameScreen GoToNextScreen (string nextScreen)
		{
			return null;
		}
	    
		public virtual string ParentName
		{
			get { return null; }
		}
    }
	
	/// <summary>
	/// A single shared instance keeps the screen list, the current screen and the pending
	/// confirmation (its callbacks and their parameters).
	/// </summary>
	public class GameScreenManager
	{
		/// <summary>
		/// Add skips a screen already in the list; Get and Select search it in order and use the
		/// first screen whose Name matches.
		/// </summary>
		private IList<IGameScreen> gameScreens = new List<IGameScreen>();
		private IGameScreen currentScreen;
		private bool confirmationInProgress = false;
		private ConfirmationCallback confirmedCallback;
		private ConfirmationCallback cancelledCallback;
        private object[] userParams;

        #region | Singleton                    |

        private GameScreenManager()
        {
        }

        private static readonly GameScreenManager instance = new GameScreenManager();

        public static GameScreenManager Instance
        {
            get { return instance; }
        }

        #endregion

	    public IGameScreen CurrentScreen
		{
			get { return currentScreen; }
		}
		
		public bool ExitRequested { get; set; }

        public IConfirmationScreen ConfirmationDlg { get; set; }
		
		public void Add (IGameScreen gameScreen)
		{
			if (!gameScreens.Contains (gameScreen))
				gameScreens.Add (gameScreen);
		}
		
		public IGameScreen Get (string name)
		{
			foreach (var gs in gameScreens)
			{
				if (gs.Name == name)
					return gs;
			}
			return null;
		}

        /// <summary>
        /// When a name matches, the old screen is unselected before the new one is selected with
        /// args and made current. Selecting the current screen unselects and reselects it. With no
        /// match, it returns null and the current screen is unchanged.
        /// </summary>
        public IGameScreen Select(string name, object[] args)
        {
			if (gameScreens == null) return null;

            foreach (var gs in gameScreens)
			{
				if (gs.Name == name)
				{
				    if (currentScreen != null) {
                        currentScreen.Unselect();
                    }

					gs.Select (args);
                    currentScreen = gs;

				    // The new screen is drawn once right away, and a full garbage collection is
				    // forced at the moment of switching.
				    gs.Draw();
                    GC.Collect();
                    return currentScreen;
				}
			}
			
			return null;
        }
		
		/// <summary>
		/// Forwards to every registered screen, then to the confirmation dialog if one is set;
		/// LoadContent below follows the same order.
		/// </summary>
		public void Initialize()
		{
			if (gameScreens != null) {
				foreach (var gs in gameScreens)
					gs.Initialize();
			}
            if (ConfirmationDlg != null)
                ConfirmationDlg.Initialize();
        }
		
		public void LoadContent(ContentManager contentMgr)
		{
			if (gameScreens != null) {
				foreach (var gs in gameScreens)
					gs.LoadContent(contentMgr);
            }
            if (ConfirmationDlg != null)
                ConfirmationDlg.LoadContent(contentMgr);
        }

	    public void Pause()
        {
	        if (currentScreen != null)
	            currentScreen.Pause();
        }

        /// <summary>
        /// Without a pending confirmation, the current screen receives the input, so Select must
        /// have run first; with one pending, only the dialog receives it.
        /// </summary>
        public void Update(float deltaTime, Microsoft.Xna.Framework.Input.KeyboardState kbState, GamePadState padState, Microsoft.Xna.Framework.Input.Touch.TouchCollection touchState)
        {
            if (!confirmationInProgress)
            {
                currentScreen.Update(deltaTime, kbState, padState, touchState);
            }
            else
            {
                ConfirmationDlg.Update(deltaTime, kbState, padState, touchState);
                // The flag clears in the same call in which the result becomes Yes or No, so the
                // matching callback runs once and the next Update returns to the screen.
                confirmationInProgress = (ConfirmationDlg.Result == ConfirmationResult.Unknown);
                if (ConfirmationDlg.Result == ConfirmationResult.Yes && confirmedCallback != null)
                {
                    confirmedCallback(userParams);
                }
                if (ConfirmationDlg.Result == ConfirmationResult.No && cancelledCallback != null)
                {
                    cancelledCallback(userParams);
                }
            }
        }
		
		/// <summary>
		/// The screen is drawn first so that the dialog, when pending, is drawn over it.
		/// </summary>
		public void Draw ()
		{
		    currentScreen.Draw();
            if (confirmationInProgress) {
                ConfirmationDlg.Draw();
            }
        }
		
		/// <summary>
		/// With no dialog set, the confirmed callback runs at once with userParams. Otherwise the
		/// callbacks and parameters are stored, the dialog is reset with the texts, the picture and
		/// whether a cancel choice exists (a non-null cancelledCallback), and confirmation mode
		/// starts.
		/// </summary>
		public void RequestConfirmation(string[] text1, Photo picture, string[] text2, ConfirmationCallback confirmedCallback, ConfirmationCallback cancelledCallback, object[] userParams)
		{
            if (ConfirmationDlg == null) {
                confirmedCallback(userParams);
                return;
            }
            this.confirmedCallback = confirmedCallback;
            this.cancelledCallback = cancelledCallback;

            this.userParams = userParams;

            ConfirmationDlg.Reset(text1, picture, text2, cancelledCallback != null);
            confirmationInProgress = true;
		}
	}
}
