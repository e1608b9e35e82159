/*
 * Runs the gift-tag screen where the player writes a message for the current bouquet and shares
 * it. The constructor builds the views. Initialize must then supply the app data, screen and
 * renderer objects, and SetDelegate must be called before SlideIntoView, because the end of its
 * animation calls the delegate. Text typed into the tag and recipient fields is copied into
 * m_appData.m_bouquet when editing ends, before sharing, and when the view disappears. Sharing
 * goes through BouquetEmailSender, which is given this controller. BouquetSent then awards points,
 * resets the bouquet and slides the screen out, while a missing user name opens a
 * PlayerInfoViewController inside this screen.
 */
using Microsoft.Xna.Framework.Graphics;

using RenderTarget2D = Microsoft.Xna.Framework.Graphics.RenderTarget2D;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace FlowerGarden
{
	public class TagViewController : UIViewController, PlayerInfoViewControllerDelegate, UIAlertViewDelegate
	{
		// Layout constants
		private const int RecipientViewX = 54;
		private const int TransportButtonX = 10;
		/// <summary>
		/// Seconds used for the slide in and out and for the title button fades;
		/// FadeOutProgressView also waits this long before sliding the screen out.
		/// </summary>
		private const float TransitionDuration = 0.3f;
		/// <summary>
		/// Set in InitUIKit to 7% of the screen height; the tag view's y is shifted by this amount
		/// each time it moves between the root view and m_mainView.
		/// </summary>
		private float navBarHeight = 0;

		// UI elements
		private UIImageView m_titleBar = null;
		private UIImageView m_mainView = null;
		private UIImageView m_tagView = null;
		private UITextField m_tagTextView = null;
		private UIButton m_backButton = null;
		private UIButton m_sendButton = null;
		private UIButton m_emailButton = null;
		private EmailSearchTextField m_toField = null;
		private ProgressViewController m_progressViewController = null;
		
		// Non-UI members
		private AppData m_appData = null;
		private BouquetScreen m_screen = null;
		private GraphicsDevice m_graphicsDevice = null;
		private Resources m_resources = null;
		private RootViewController m_rootController = null;
		private BouquetEmailSender m_emailSender = null;
		private PlayerInfoViewController m_playerInfoViewController = null;
		private TransportMode m_selectedTransport;
		private TagViewControllerDelegate m_delegate = null;
		/// <summary>
		/// True while a keyboard opened by DisplayKeyboard is up; HandleTouchEnded checks it so a
		/// tap does not open a second keyboard.
		/// </summary>
		private bool m_openKeyboard = false;
		/// <summary>
		/// Field text captured just before each keyboard opens, and restored when the keyboard
		/// returns a null result.
		/// </summary>
		private string m_savedTagText = null;
		private string m_savedToField = null;
		/// <summary>
		/// Holds the player info panel; DidDismissWithButtonIndex re-adds it to m_mainView, and it
		/// sits 5% of the screen height above the main view's top.
		/// </summary>
		private UIView m_playerInfoContainer = null;

		// UI colors
		private readonly Color pressedColor = Color.Black;
		private readonly Color releasedColor = Color.White;

		// -------------------------------------------------------------------
		public TagViewController()
		{
			// Builds the whole view tree at construction, so every UI field is set before
			// Initialize runs; the data fields stay null until Initialize.
			ViewDidLoad();
		}

		// -------------------------------------------------------------------
		public void Initialize( AppData data, BouquetScreen screen, GraphicsDevice graphicsDevice, 
			Resources resources, RootViewController rootController )
		{
			m_appData = data;
			m_screen = screen;
			m_graphicsDevice = graphicsDevice;
			m_resources = resources;
			m_rootController = rootController;
			// Email is the starting transport; SetToFieldFromBouquet reads it to choose which
			// bouquet recipient fills the field.
			m_selectedTransport = TransportMode.Email;
		}

		// ------------------------------------------------------------------- 
		public void ViewDidLoad()
		{
			// Must come first, because the lines below set titles on buttons that InitUIKit
			// creates.
			InitUIKit();

			m_backButton.title = Loc.NSLocalizedString( "Back", null );
			m_sendButton.title = Loc.NSLocalizedString( "Share", null );
			m_toField.placeholder = Loc.NSLocalizedString( "Email", "Email" );

			m_emailSender = new BouquetEmailSender();

			m_progressViewController = new ProgressViewController();

			m_toField.hidden = true;
			m_emailButton.hidden = true;
		}

		// ------------------------------------------------------------------- 
		private void InitUIKit()
		{
			m_toField = new EmailSearchTextField( "toField" );

			// init views
			int screenWidth = DeviceParams.ScreenWidth;
			int screenHeight = DeviceParams.ScreenHeight;
			// Example: an 800-pixel-high screen gives a 56-pixel bar, so the main view starts at y
			// 56 and is 744 high.
			navBarHeight = screenHeight * 0.07f;
			Rect frame = Rect.CGRectMake( 0, navBarHeight, screenWidth, screenHeight - navBarHeight );
			m_mainView = new UIImageView( frame, "mainView" );
			m_mainView.image = UIImageUtils.CreateUIImageFromFile( "BouquetTagBackground" );
			view.AddSubview( m_mainView );

			// title bar
			m_titleBar = new UIImageView( Rect.CGRectMake( 0, 0, screenWidth, navBarHeight * 7 / 4 ), "titleBar" );
			m_titleBar.image = UIImageUtils.CreateUIImageFromFile( "SeedsTitleBar" );
			view.AddSubview( m_titleBar );

			// Title bar back button
			float margin = System.Math.Min( screenWidth / 20, 20 );
			float width = screenWidth / 3;
			m_backButton = new UIButton( Rect.Zero, "backButton" );
			m_backButton.frame = Rect.CGRectMake( margin, navBarHeight / 10, width, navBarHeight * 8 / 10 );
			m_backButton.image = UIImageUtils.CreateUIImageFromFile( "Button" );
			m_backButton.font = LanvaNor.Renderer.Instance.LoadFont( "droid20bold" );
			m_backButton.textScale = 0.8f * DeviceParams.ScreenScaleMin / 1.5f;
			m_titleBar.AddSubview( m_backButton );

			// Title bar send button
			m_sendButton = new UIButton( Rect.Zero, "sendButton" );
			m_sendButton.frame = Rect.CGRectMake( screenWidth - margin - width, navBarHeight / 10, width, navBarHeight * 8 / 10 );
			m_sendButton.image = UIImageUtils.CreateUIImageFromFile( "Button" );
			m_sendButton.font = LanvaNor.Renderer.Instance.LoadFont( "droid20bold" );
			m_sendButton.textScale = 0.8f * DeviceParams.ScreenScaleMin / 1.5f;
			m_titleBar.AddSubview( m_sendButton );

			// Shared text scale for both text fields: DeviceParams.ScreenScaleMin / 1.5 is passed
			// through Clamp.Do with bounds 1.0 and 2.0, then multiplied by 0.7.
			float textScale = Clamp.Do( 1.0f, 2.0f, DeviceParams.ScreenScaleMin / 1.5f ) * 0.7f;

			m_toField = new EmailSearchTextField( "toField" );
			m_toField.font = LanvaNor.Renderer.Instance.LoadFont( "droid14" );
			m_toField.scale = 8 / 7.0f * textScale; 
			m_toField.drawShadow = false;
			m_toField.background = UIImageUtils.CreateUIImageFromFile( "SliderStrip" );
			m_toField.placeholder = Loc.NSLocalizedString( "Email", null );
			// The field height and the email icon size follow the rendered text height, so the row
			// grows with the font scale; the field starts after the icon plus 1.3 margins.
			float fieldHeight = m_toField.TextHeight();
			float toIconSize = fieldHeight * 1.7f;
			m_toField.frame = Rect.CGRectMake( margin * 1.3f + toIconSize, screenHeight * 1 / 15, screenWidth - margin * 3 - toIconSize, fieldHeight * 1.5f );
			m_mainView.AddSubview( m_toField );

			m_emailButton = new UIButton( Rect.Zero, "emailButton" );
			m_emailButton.frame = Rect.CGRectMake( margin, screenHeight * 1 / 15, toIconSize, toIconSize );
			m_emailButton.image = UIImageUtils.CreateUIImageFromFile( "IconEmail" );
			m_mainView.AddSubview( m_emailButton );

			m_playerInfoContainer = new UIView( "playerInfoContainer" );
			m_playerInfoContainer.y = -screenHeight * 0.05f;
			m_mainView.AddSubview( m_playerInfoContainer );

			float tagWidth = BouquetParams.TagWidth;
			float tagHeight = BouquetParams.TagHeight;
			// This y is in root-view coordinates. It adds navBarHeight because m_mainView starts
			// that far down, plus room for the recipient row; DidSlideIntoView subtracts
			// navBarHeight when it moves the tag into m_mainView.
			Rect tagFrame = Rect.CGRectMake( 
				( screenWidth - tagWidth ) / 2, 
				screenHeight * 1 / 15 + navBarHeight + toIconSize * 1.5f, tagWidth, tagHeight );
			m_tagView = new UIImageView( tagFrame, "tagView" );
			m_tagView.image = UIImageUtils.CreateUIImageFromFile( "GiftTag" );
			// Added to the root view rather than m_mainView so the tag stays in place while
			// m_mainView slides sideways.
			view.AddSubview( m_tagView );

			m_tagTextView = new UITextField( "tagText" );
			m_tagTextView.font = LanvaNor.Renderer.Instance.LoadFont( "droid14" );
			m_tagTextView.scale = 12 / 13.0f * textScale;
			m_tagTextView.drawShadow = false;
			m_tagTextView.multiLine = true;
			m_tagTextView.centerVertical = false;
			// The text area is inset into the tag image: 7.5% from the left, 8% from the top, 80%
			// of the tag's width and height, and at most four lines.
			m_tagTextView.frame = Rect.CGRectMake( tagWidth * 0.075f, tagHeight * 0.08f, tagWidth * 0.8f, tagHeight * 0.8f );
			m_tagTextView.maxLines = 4;
			m_tagView.AddSubview( m_tagTextView );
		}

		// ------------------------------------------------------------------- 
		private void ViewDidUnload()
		{
			m_titleBar = null;
			m_mainView = null;
			m_tagView = null;
			m_tagTextView = null;
			m_backButton = null;
			m_sendButton = null;
			m_emailButton = null;
			m_toField = null;
			m_progressViewController = null;
			m_emailSender = null;

			if ( m_playerInfoViewController != null )
			{
				// Detaches this controller as delegate before dropping the reference, so the
				// player info controller no longer holds it.
				m_playerInfoViewController.SetDelegate( null );
				m_playerInfoViewController = null;
			}
		}

		// ------------------------------------------------------------------- 
		public override void Dealloc()
		{
			ViewDidUnload();
			base.Dealloc();
		}

		// ------------------------------------------------------------------- 
		public override void ViewWillDisappear( bool animated )
		{
			// Commits the tag text to the bouquet whenever the screen leaves, even without
			// sharing.
			SetBouquetTextFromUI();
		}

		// ------------------------------------------------------------------- 
		public void SetDelegate( TagViewControllerDelegate viewController ) { m_delegate = viewController; }

		// -------------------------------------------------------------------
		public Vec2 GetDestTagPos()
		{
			// Centre of the tag in its current parent's coordinates. That is the root view until
			// the slide-in ends and m_mainView afterwards, and the two differ by navBarHeight in
			// y.
			return new Vec2( m_tagView.center.x, m_tagView.center.y );
		}

		// ------------------------------------------------------------------- 
		public void SlideIntoView()
		{
			// Clears stale text before SetToFieldFromBouquet refills it; for TransportMode.None
			// the field stays empty.
			m_toField.text = string.Empty;

			// The buttons start invisible and fade back in through UpdateTitleBarButtons once the
			// keyboard opened in DidSlideIntoView closes.
			m_backButton.alpha = 0;
			m_sendButton.alpha = 0;
			m_progressViewController.view.RemoveFromSuperview();

			// for slide in animation
			m_titleBar.y = -m_titleBar.frame.size.height;
			m_mainView.x = DeviceParams.ScreenWidth;

			// do animation
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration( TransitionDuration );
			animation.SetAnimationDidStopSelector( 
				new UIAnimation.AnimationDidStopSelector( DidSlideIntoView ) );
			animation.AddParameter( m_titleBar, AnimatedParam.Y, 0.0f );
			animation.AddParameter( m_mainView, AnimatedParam.X, 0.0f );
			animation.CommitAnimations();

			// The fields are filled while the animation runs; the animation's stop callback does
			// the rest.
			SetTagTextFromBouquet();
			SetToFieldFromBouquet();
			// An empty recipient field sets the bouquet's transport to None before
			// SetTransportFromBouquet compares it with m_selectedTransport.
			if ( string.IsNullOrEmpty( m_toField.text ) )
			{
				m_appData.m_bouquet.m_transport = TransportMode.None;
			}
			SetTransportFromBouquet();

			AudioSystemUtils.Play( 
				m_resources.m_sounds[ (int) SoundId.ButtonReleased1 ],
				SoundInfo.SoundInfos[ (int) SoundId.ButtonReleased1 ].volume,
				Vec2.Zero,
				m_appData.m_audioSystem );
		}

		// -------------------------------------------------------------------
		private void DidSlideIntoView(  object context )
		{
			// Requires SetDelegate to have been called. The delegate is told before the tag is
			// reparented and the keyboard opens.
			m_delegate.TagViewDidAppear();

			// move tag into main view hierarchy
			m_tagView.y -= navBarHeight;
			m_mainView.AddSubview( m_tagView );

			// Opens the tag keyboard, which also fades the title buttons out.
			DisplayKeyboard( true, TextField.Tag );
		}

		// -------------------------------------------------------------------
		private void SlideOut( bool animated )
		{
			// Closes the player info panel first if it is on screen.
			if ( m_playerInfoViewController != null &&
				m_playerInfoViewController.view.superview != null )
			{
				m_playerInfoViewController.SlideOut();
			}

			// reparent tag view
			m_tagView.y += navBarHeight;
			view.AddSubview( m_tagView );

			// do animation
			float duration = ( animated ? TransitionDuration : 0.0f );
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration( duration );
			animation.SetAnimationDidStopSelector(
				new UIAnimation.AnimationDidStopSelector( ReturnToBouquetAnimationEnded ) );
			animation.AddParameter( m_titleBar, AnimatedParam.Y, -m_titleBar.frame.size.height );
			animation.AddParameter( m_mainView, AnimatedParam.X, DeviceParams.ScreenWidth );
			animation.CommitAnimations();

			if ( animated )
			{
				AudioSystemUtils.Play( 
					m_resources.m_sounds[ (int) SoundId.ButtonReleased1 ],
					SoundInfo.SoundInfos[ (int) SoundId.ButtonReleased1 ].volume,
					Vec2.Zero,
					m_appData.m_audioSystem );
			}

			// Any hides whichever keyboard is up. TagViewWillDisappear is sent now, and
			// TagViewDidDisappear only when the animation ends.
			DisplayKeyboard( false, TextField.Any );
			m_delegate.TagViewWillDisappear();
		}

		// -------------------------------------------------------------------
		private void SetTagTextFromBouquet()
		{
			Bouquet bouquet = m_appData.m_bouquet;
			m_tagTextView.text = bouquet.m_tagText;
		}

		// -------------------------------------------------------------------
		private void SetBouquetTextFromUI()
		{
			// A null field counts as empty, and the text is capped at 255 characters. For example,
			// 300 typed characters store length 255 and the first 255 characters.
			string txt = m_tagTextView.text;
			if ( txt == null )
			{
				txt = string.Empty;
			}
			m_appData.m_bouquet.m_tagTextLength = System.Math.Min( txt.Length, 255 );
			m_appData.m_bouquet.m_tagText = txt.Substring( 0, m_appData.m_bouquet.m_tagTextLength );
		}

		// -------------------------------------------------------------------
		private void SetToFieldFromBouquet()
		{
			Bouquet bouquet = m_appData.m_bouquet;
			// m_selectedTransport picks which bouquet recipient fills the field. Facebook shows
			// the stored name only while the session is logged in, and otherwise an empty field.
			switch ( m_selectedTransport )
			{
				case TransportMode.None:
					break;
				case TransportMode.Email:
					m_toField.text = bouquet.m_recipientEmail;
					break;
				case TransportMode.SMS:
					m_toField.text = bouquet.m_recipientPhoneNumber;
					break;
				case TransportMode.Facebook:
				{
					if ( !m_appData.m_facebookSession.loggedIn )
					{
						m_toField.text = string.Empty;
					}
					else
					{
						m_toField.text = bouquet.m_recipientFbName;
					}
					break;
				}
				default:
					break;
			}
		}

		// -------------------------------------------------------------------
		private void SetTransportFromBouquet()
		{
			Bouquet bouquet = m_appData.m_bouquet;
			// Calls SetTransport only when the bouquet's transport differs from the one selected
			// here.
			if ( bouquet.m_transport != m_selectedTransport )
			{
				SetTransport( bouquet.m_transport );
			}
		}

		// -------------------------------------------------------------------
		private void SetTransport( TransportMode mode )
		{
		}

		// -------------------------------------------------------------------
		private void TagTextChanged( string userString )
		{
			// Live updates from the keyboard; a null update is ignored, so the field keeps its
			// text.
			if ( userString != null )
			{
				m_tagTextView.text = userString;
			}
		}

		// -------------------------------------------------------------------
		private void TagDidEndEditing( System.IAsyncResult result )
		{
			// The keyboard is gone, so the flag clears and the title buttons fade back in.
			m_openKeyboard = false;
			UpdateTitleBarButtons( m_openKeyboard );

			// A null result restores the text saved when the keyboard opened, so a dismissed edit
			// leaves the tag unchanged; either way the result is committed to the bouquet.
			string userString = LanvaNor.InputHelpers.HideKeyboard( result );
			if ( userString != null )
			{
				m_tagTextView.text = userString;
			}
			else
			{
				m_tagTextView.text = m_savedTagText;
			}
			SetBouquetTextFromUI();
		}

		// -------------------------------------------------------------------
		private void EmailTextChanged( string userString )
		{
			if ( userString != null )
			{
				m_toField.text = userString;
			}
		}

		// -------------------------------------------------------------------
		private void EmailEndEditing( System.IAsyncResult result )
		{
			m_openKeyboard = false;
			UpdateTitleBarButtons( m_openKeyboard );
			
			string userString = LanvaNor.InputHelpers.HideKeyboard( result );
			if ( userString != null )
			{
				m_toField.text = userString;
			}
			else
			{
				m_toField.text = m_savedToField;
			}
			// Only Email and SMS have a bouquet field for the recipient text; for other transports
			// it stays only in the text field.
			switch ( m_selectedTransport )
			{
				case TransportMode.Email:
					SetBouquetEmailTo( m_toField.text );
					break;
				case TransportMode.SMS:
					SetBouquetNumberTo( m_toField.text );
					break;
				default:
					break;
			}
		}

		// -------------------------------------------------------------------
		private void SetBouquetEmailTo( string txt )
		{
			int length = System.Math.Min( txt.Length + 1, BouquetParams.MaxRecipientCharCount );
			m_appData.m_bouquet.m_recipientEmail = txt;
		}

		// -------------------------------------------------------------------
		private void SetBouquetNumberTo( string txt )
		{
			int length = System.Math.Min( txt.Length + 1, BouquetParams.MaxRecipientCharCount );
			m_appData.m_bouquet.m_recipientPhoneNumber = txt;
		}

		// -------------------------------------------------------------------
		private void DisplayKeyboard( bool visible, TextField textField )
		{
			if ( visible )
			{
				// Tag opens the default keyboard on the tag text, and any other field value opens
				// the email keyboard on the recipient field. The current text is saved first so
				// TagDidEndEditing or EmailEndEditing can restore it.
				if ( textField == TextField.Tag )
				{
					m_savedTagText = m_tagTextView.text;
					LanvaNor.InputHelpers.ShowKeyboard( LanvaNor.InputHelpers.KeyboardType.Default, string.Empty,
						string.Empty, m_tagTextView.text, TagDidEndEditing, null, 
						TagTextChanged ); 
				}
				else
				{
					m_savedToField = m_toField.text;
					LanvaNor.InputHelpers.ShowKeyboard( LanvaNor.InputHelpers.KeyboardType.Email, string.Empty,
						string.Empty, m_toField.text, EmailEndEditing, null,
						EmailTextChanged ); 					
				}
			}
			else
			{
				LanvaNor.InputHelpers.HideKeyboard( null );
			}
			// Set when showing and when hiding. While it is true the title buttons are faded to
			// alpha 0, and the 0.5 alpha checks in the touch handlers make them ignore taps.
			m_openKeyboard = visible;
			UpdateTitleBarButtons( visible );
		}

		// -------------------------------------------------------------------
		private void UpdateTitleBarButtons( bool keyboardVisible )
		{
			// Fades both title buttons together over TransitionDuration: alpha 0 while a keyboard
			// is open and 1 otherwise.
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration( TransitionDuration );
			animation.AddParameter( m_backButton, AnimatedParam.Alpha, keyboardVisible ? 0.0f : 1.0f );
			animation.AddParameter( m_sendButton, AnimatedParam.Alpha, keyboardVisible ? 0.0f : 1.0f );
			animation.CommitAnimations();
		}

		// -------------------------------------------------------------------
		private void SendBouquet()
		{
			// With no transport selected, nothing is saved or sent.
			if ( m_selectedTransport == TransportMode.None )
			{
				ShowTransportHintArrow();
				return;
			}

			// Commits the tag text and closes the keyboard before sending; only Email has a sender
			// here, and other transports do nothing.
			SetBouquetTextFromUI();
			DisplayKeyboard( false, TextField.Any );
			switch ( m_selectedTransport )
			{
				case TransportMode.Email:
					SendBouquetThroughEmail();
					break;
				default:
					break;
			}
		}

		// -------------------------------------------------------------------
		private void ShowTransportHintArrow()
		{
		}
	
		// -------------------------------------------------------------------
		private void SendBouquetThroughEmail()
		{
			string okTitle = Loc.NSLocalizedString( "OK", "OK" );
			// A user name is required. Without one, an alert tagged UserNameRequired is shown, and
			// DidDismissWithButtonIndex then opens the player info panel.
			if ( string.IsNullOrEmpty( m_appData.m_settings.m_userName ) )
			{
				string txt = Loc.NSLocalizedString( "Before you send the bouquet, you need to enter your name.",
					"String telling the user to enter their name." );
				new UIAlertView( null, txt, this, okTitle, null ){ tag = (int) BouquetMessage.UserNameRequired }.Show();
				return;
			}

			// The bouquet is saved before the sender starts.
			SerializationUtils.SaveBouquet( m_appData.m_bouquet );

			string str = Loc.NSLocalizedString( "Sending bouquet...", 
				"String indicating the bouquet is being sent." );
			// Sets only the text; showing the progress view is done through DisplayProgressView.
			m_progressViewController.SetText( str, false );
			m_emailSender.SendBouquet( m_appData.m_bouquet, m_appData.m_settings, this, m_rootController );
		}

		// -------------------------------------------------------------------
		private void SendBouquetThroughFacebook( bool postToOwnStream )
		{
		}

		// -------------------------------------------------------------------
		public Microsoft.Xna.Framework.Graphics.Texture2D CreateBouquetTexture()
		{
			int bouquetWidth = System.Math.Min( 481, DeviceParams.ScreenWidth );
			float aspectRatio = 646.0f / 480.0f;
			float bouquetHeight = bouquetWidth * aspectRatio;
			int renderHeight = (int) ( bouquetHeight / ( 1 - DeviceParams.UITabHeight / DeviceParams.ScreenHeight ) );
			if ( renderHeight > DeviceParams.ScreenHeight )
			{
				renderHeight = DeviceParams.ScreenHeight;
				bouquetWidth = (int) ( renderHeight / aspectRatio );
			}

			// Render a screenshot of the bouquet at the final 480x646 dimensions.
			bouquetWidth = 480;
			bouquetHeight = 646;
			renderHeight = (int) ( bouquetHeight / ( 1 - DeviceParams.UITabHeight / DeviceParams.ScreenHeight ) );
			RenderTarget2D screenshotRenderTarget = LanvaNor.Renderer.Instance.CreateRenderTarget( bouquetWidth, renderHeight );
			// Redirects rendering into the off-screen target; it is set back to null once the
			// screen has been drawn.
			LanvaNor.Renderer.Instance.SetRenderTexture( screenshotRenderTarget );
			// Tag text is drawn only when the bouquet has some, and UpdateTagText and one 0.01 s
			// Update run before Render.
			bool displayTagText = ( !string.IsNullOrEmpty( m_appData.m_bouquet.m_tagText ) );
			m_screen.UpdateTagText();
			m_screen.Update( 0.01f );
			m_screen.Render( false, displayTagText, 0, 0, 0 );
			LanvaNor.Renderer.Instance.SetRenderTexture( null );

			// Copy the 480x646 part of the render target into a XNA texture
			int textureWidth = bouquetWidth - 1;
			int textureHeight = renderHeight;
			float uiTabHeightInSubSpace = DeviceParams.UITabHeight * ( ( float ) renderHeight / ( float ) DeviceParams.ScreenHeight );

			textureHeight = renderHeight - ( int ) System.Math.Ceiling( uiTabHeightInSubSpace );
		
			/* DO NOT DISPOSE THIS HERE! It is disposed where this texture is assigned. 
			 * Reason is because this is OpenGL texture, is bound to it's current context and
			 * therefore should only by disposed in the correct context */
			Texture2D bouquetTexture = LanvaNor.Renderer.Instance.CreateTexture( textureWidth, textureHeight, false, SurfaceFormat.Color );
			
			Microsoft.Xna.Framework.Color[] screenShotData = new Microsoft.Xna.Framework.Color[textureWidth * textureHeight];
			// The read starts below the strip at the truncated y, while the removed height used
			// the rounded-up value, so the region ends at or above the target's bottom row.
			Microsoft.Xna.Framework.Rectangle resolveArea = new Microsoft.Xna.Framework.Rectangle( 0, (int) uiTabHeightInSubSpace, textureWidth, textureHeight );
			// Copies width × height pixels from that region into the array, and then into the new
			// texture.
			screenshotRenderTarget.GetData<Microsoft.Xna.Framework.Color>( 0, resolveArea, screenShotData, 0, textureWidth * textureHeight );
			bouquetTexture.SetData<Microsoft.Xna.Framework.Color>( screenShotData, 0, textureWidth * textureHeight );
			bouquetTexture.UnityTexture.Apply();

			// Only the temporary render target is freed here.
			screenshotRenderTarget.Dispose();
			return bouquetTexture;
		}

		// -------------------------------------------------------------------
		public void DidDismissWithButtonIndex( UIAlertView alertView, int buttonIndex )
		{
			// Dismissing any alert also hides the progress view.
			m_progressViewController.Display( false, false, m_rootController.view );

			if ( alertView.tag == ( int ) BouquetMessage.UserNameRequired )
			{
				// The player info controller is created once and reused; its view is re-added to
				// the container each time.
				if ( m_playerInfoViewController == null )
				{
					m_playerInfoViewController = new PlayerInfoViewController( 
						m_appData.m_settings, 
						m_appData.m_facebookSession, 
						m_resources,
						m_appData.m_audioSystem,
						null,
						m_rootController );
				}
				// Re-adds the container and then the panel, centred horizontally in this view; the
				// Send button reads Done while the panel is up.
				m_mainView.AddSubview( m_playerInfoContainer );
				m_playerInfoContainer.AddSubview( m_playerInfoViewController.view );
				m_playerInfoViewController.SetDelegate( this );
				m_playerInfoViewController.view.x = view.width / 2 - m_playerInfoViewController.view.width / 2;
				m_playerInfoViewController.SlideIn();

				string doneStr = Loc.NSLocalizedString( "Done", "Done" );
				m_sendButton.SetTitle( doneStr, UIControlState.UIControlStateNormal );
			}
			else if ( alertView.tag == ( int ) BouquetMessage.FacebookNotLoggedIn )
			{
				// Button index 1 chooses posting to the player's own stream; any other index
				// passes false.
				bool postToOwnStream = ( buttonIndex == 1 );
				SendBouquetThroughFacebook( postToOwnStream );
			}
		}

		// -------------------------------------------------------------------
		public void PlayerInfoDismissed()
		{
			string str = Loc.NSLocalizedString( "Share", "Share" );
			m_sendButton.SetTitle( str, UIControlState.UIControlStateNormal );
			// Removing the view makes IsPlayerInfoVisible false, so Send and touches go back to
			// this screen.
			m_playerInfoViewController.view.RemoveFromSuperview();
		}

		// -------------------------------------------------------------------
		public void DoFrame( float dt )
		{
		}

		// -------------------------------------------------------------------
		private void ReturnToBouquet( object context )
		{
			SlideOut( true );
		}

		// -------------------------------------------------------------------
		private void ReturnToBouquetAnimationEnded( object context )
		{
			m_delegate.TagViewDidDisappear();
		}

		// -------------------------------------------------------------------
		public bool HandleTouchBegan( SingleTouchEvent touchEvent )
		{
			// A button counts as active only when it is more than half visible, so it ignores
			// touches while faded out for the keyboard.
			if ( m_backButton.alpha > 0.5f )
			{
				m_backButton.TouchTargetBegan( touchEvent.m_pos );
			}
			if ( m_sendButton.alpha > 0.5f )
			{
				m_sendButton.TouchTargetBegan( touchEvent.m_pos );
			}

			// While player info is up, touches go to it instead of the tag and recipient fields.
			if ( IsPlayerInfoVisible() )
			{
				m_playerInfoViewController.TouchBegan( touchEvent );
			}
			else
			{
				if ( m_tagView.HitTest( touchEvent.m_pos ) != null )
				{
					UIView.touchTarget = m_tagView;
				}
				// Checked after the tag, so if both are hit the recipient field becomes the touch
				// target.
				if ( m_toField.HitTest( touchEvent.m_pos ) != null )
				{
					UIView.touchTarget = m_toField;
				}
			}
			// Touch starts are always claimed.
			return true;
		}

		// -------------------------------------------------------------------
		public bool HandleTouchMoved( SingleTouchEvent touchEvent )
		{
			m_backButton.TouchTargetMoved( touchEvent.m_pos );
			m_sendButton.TouchTargetMoved( touchEvent.m_pos );
			if ( IsPlayerInfoVisible() )
			{
				m_playerInfoViewController.TouchMoved( touchEvent );
			}
			return true;
		}

		// -------------------------------------------------------------------
		public bool HandleTouchEnded( SingleTouchEvent touchEvent )
		{
			// Back is checked before Send. Each press is acted on only if it ends on the button
			// while the button is more than half visible.
			if ( m_backButton.TouchTargetEnded( touchEvent.m_pos ) &&
				m_backButton.alpha > 0.5f )
			{
				ReturnToBouquet( null );
				return true;
			}
			if ( m_sendButton.TouchTargetEnded( touchEvent.m_pos ) &&
				m_sendButton.alpha > 0.5f )
			{
				if ( IsPlayerInfoVisible() )
				{
					// Send button doubles as Done button when editing user information
					m_playerInfoViewController.SlideOut();
				}
				else
				{
					SendBouquet();
				}
				return true;
			}
			if ( IsPlayerInfoVisible() )
			{
				m_playerInfoViewController.TouchEnded( touchEvent );
				return true;
			}
			// Opens a keyboard only when the touch began on the same view, as recorded in
			// HandleTouchBegan, and ends inside it; the target is cleared either way.
			if ( UIView.touchTarget == m_tagView )
			{
				UIView.touchTarget = null;
				if ( m_tagView.HitTest( touchEvent.m_pos ) != null )
				{
					if ( !m_openKeyboard )
					{
						DisplayKeyboard( true, TextField.Tag );
					}
					return true;
				}
			}
			if ( UIView.touchTarget == m_toField )
			{
				UIView.touchTarget = null;
				if ( m_toField.HitTest( touchEvent.m_pos ) != null )
				{
					if ( !m_openKeyboard )
					{
						DisplayKeyboard( true, TextField.ToField );
					}
					return true;
				}
			}
			// Touches that hit nothing here are reported as unhandled.
			return false;
		}

		// -------------------------------------------------------------------
		public void BackButton()
		{
			// The back action goes to the player info panel first when it is shown.
			if ( IsPlayerInfoVisible() )
			{
				m_playerInfoViewController.BackButton();
			}
			else
			{
				ReturnToBouquet( null );
			}
		}

		// -------------------------------------------------------------------
		public bool IsPlayerInfoVisible()
		{
			// Visible means the controller exists and its view is attached to a parent;
			// PlayerInfoDismissed detaches it.
			return ( m_playerInfoViewController != null && m_playerInfoViewController.view.superview != null );
		}

		// -------------------------------------------------------------------
		public void DisplayProgressView( bool display, bool animated )
		{
			m_progressViewController.Display( display, animated, m_rootController.view );
		}

		// ------------------------------------------------------------------- 
		public void RecordBouquetSent()
		{
			string bccToSelf = "";
			if ( m_selectedTransport != TransportMode.Email )
			{
				bccToSelf = "NA";
			}
			else
			{
				bccToSelf = m_appData.m_settings.m_bcc ? "Yes" : "No";
			}

			// backgroundIndex must be a valid index into BouquetParams.BackgroundInfos; the event
			// records that background's name.
			int backgroundIndex = m_appData.m_bouquet.m_backgroundIndex;
			string backgroundName = BouquetParams.BackgroundInfos[backgroundIndex].name;
			AnalyticsUtils.RecordEvent( "share bouquet", "background", backgroundName );
		}

		// -------------------------------------------------------------------
		public void BouquetSent( BouquetSentStatus status )
		{
		    switch ( status )
		    {
		        // Sent and Saved are handled alike apart from the message shown.
		        case BouquetSentStatus.Sent:
		        case BouquetSentStatus.Saved:
					AudioSystemUtils.Play( 
						m_resources.m_sounds[ (int) SoundId.ButtonReleased2 ],
						SoundInfo.SoundInfos[ (int) SoundId.ButtonReleased2 ].volume,
						Vec2.Zero,
						m_appData.m_audioSystem );

					// Points and achievements are computed from the bouquet before Reset clears
					// it.
					int greenThumbPoints = BouquetUtils.GetGreenThumbPoints( m_appData.m_bouquet, m_appData.m_seeds );
					GameStateUtils.AwardGreenThumbPoints( ref m_appData.m_gameState, greenThumbPoints );
					AchievementProcessorUtils.ReportScoreGreenThumbPoints( m_appData.m_achievementProcessor, m_appData.m_gameState );

					AchievementInfoUtils.CheckForNewCompletedAchievementsAfterBouquetSent( m_appData.m_achievementProcessor, m_appData.m_bouquet );

					// After the reset, the empty bouquet and cleared fields are saved so the
					// stored copy matches.
					m_appData.m_bouquet.Reset();
		            m_tagTextView.text = string.Empty;
					m_toField.text = string.Empty;
					SerializationUtils.SaveBouquet( m_appData.m_bouquet );

					// The sent count is raised before it is reported.
					m_appData.m_gameState.m_stats.m_bouquetsSentCount ++;
					AchievementProcessorUtils.ReportScoreBouquetsSent( m_appData.m_achievementProcessor, m_appData.m_gameState );

					string txt;
					if ( status == BouquetSentStatus.Sent )
					{
						txt = Loc.NSLocalizedString( "Bouquet successfully sent",
							"String telling the user the bouquet was successfully sent." );
					}
					else
					{
						txt = Loc.NSLocalizedString( "Bouquet email saved",
							"String telling the user the bouquet email has been saved." );
					}
					m_progressViewController.SetText( txt, true );
					FadeOutProgressView();
					break;
		        case BouquetSentStatus.Failed:
					// On failure the tag keyboard reopens and the player stays on this screen;
					// Failed gets no sound or points.
					DisplayKeyboard( true, TextField.Tag );
		            break;
				default:
					break;
		    }
		}

		// -------------------------------------------------------------------
		private void FadeOutProgressView()
		{
			// Hides the progress view with animation and schedules two calls: ReturnToBouquet
			// after TransitionDuration (0.3 s) slides the screen out, and the second call runs
			// after 1.5 s.
			m_progressViewController.Display( false, true, m_rootController.view );
			UIAnimation.PerformSelector( new UIAnimation.AnimationDidStopSelector( ReturnToBouquet ), TransitionDuration );
			UIAnimation.PerformSelector( new UIAnimation.AnimationDidStopSelector( ConsiderAskingForReview ), 1.5f );
		}

		// -------------------------------------------------------------------
		private void ConsiderAskingForReview( object context )
		{
			if ( m_appData.m_reviewRequest.ShouldAskForReview() )
			{
				m_appData.m_reviewRequest.AskForReview();
			}
		}
	} // end class TagViewController
} // end namespace FlowerGarden
