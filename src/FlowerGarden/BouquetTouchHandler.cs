/*
 * Routes single-touch, two-finger, shake and back-button input for the bouquet view. Each single
 * touch goes to the view controller first, and only unhandled touches reach the state machine in
 * m_touchState. TouchBegan picks the state from where the finger lands: on a GUI button, on the
 * tag, or elsewhere. TouchMoved advances that state to drag the tag or spin and slide the bouquet,
 * and TouchEnded acts on it and resets it. While the flower action controller is in any state but
 * NotActive, touches instead move the selected flower and drive that controller's buttons.
 * Two-finger gestures zoom or tilt the camera.
 */
using System;


namespace FlowerGarden
{
public class BouquetTouchHandler : ITouchHandler
{        
	/// <summary>
	/// Limits each move event's horizontal delta to ±30 before it feeds the bouquet's rotation and
	/// spin speed.
	/// </summary>
	private const float MaxBouquetRotationalDelta = 30.0f;   
	private const float MinXRot = 0.0f;
	/// <summary>
	/// Two-finger tilt keeps m_xRot between level and a quarter turn (π/2).
	/// </summary>
	private const float MaxXRot = 0.5f * PureMath.PI;
	/// <summary>
	/// Shakes arriving within 1 s of the last accepted shake are ignored.
	/// </summary>
	private const float MinTimeBetweenShakes = 1.0f;        // in s
	/// <summary>
	/// A tag tap opens the message editor only if released within 0.3 s of TouchBegan.
	/// </summary>
	private const float EditTouchTimeout = 0.3f;        // in s

	private Bouquet m_bouquet;
	private PlantGroupInstance m_groupInstance;
	
	private CountedArray<Button> m_buttons;
	private FlowerActionController m_flowerActionController;
	private BouquetViewController m_controller;
	private Random m_random;
	
	private AudioSystem m_audioSystem;
	private Resources m_resources;

	private FlowerActionAlertHandler m_alertHandler;

	private int m_touchYOffset;

	/// <summary>
	/// Set in TouchBegan or TwoTouchBegan, advanced in TouchMoved, and cleared to None at the end
	/// of most TouchEnded paths and in TouchCancelled.
	/// </summary>
	private BouquetTouchState m_touchState;
	private float m_touchStartTime;
	private float m_lastTouchTime;
	/// <summary>
	/// Gap between tag centre and finger, captured when a drag starts so the tag keeps its offset
	/// instead of jumping under the finger.
	/// </summary>
	private Vec2 m_tagTouchOffset;
	/// <summary>
	/// Starts at 0, so a shake with a timestamp under 1 s is ignored.
	/// </summary>
	private float m_lastShakeTimestamp;

		
	public BouquetTouchHandler(Bouquet bouquet, PlantGroupInstance groupInstance, CountedArray<Button> buttons, FlowerActionController flowerActionController, BouquetViewController controller, Random random, AudioSystem audioSystem, Resources resources, int touchYOffset)
	{
		m_bouquet = bouquet;
		m_groupInstance = groupInstance;
		
		m_buttons = buttons;
		m_flowerActionController = flowerActionController;
		m_controller = controller;
		m_random = random;
		
		m_audioSystem = audioSystem;
		m_resources = resources;
		
		m_touchYOffset = touchYOffset;
		
		m_touchState = BouquetTouchState.None;
		m_touchStartTime = 0.0f;
		m_lastTouchTime = 0.0f;
		m_tagTouchOffset = Vec2.Zero;
		m_lastShakeTimestamp = 0.0f;
		
		// Used as the trash confirmation alert's delegate; its m_action is set just before the
		// alert is shown.
		m_alertHandler = new FlowerActionAlertHandler(m_flowerActionController);
		
	}

	
	/// <summary>
	/// Flips y to a bottom origin: with view height 480 and offset 20, UI y=100 becomes
	/// 480-100-20=360, and x is unchanged.
	/// </summary>
	private Vec2 TransformUIToOGLSpace(Vec2 p)
	{
		return new Vec2(p.x, m_controller.view.height - p.y - m_touchYOffset);
	}
		
		
		
	public void TouchBegan(SingleTouchEvent touchEvent)
	{
		// When the controller consumes the touch, neither the state nor the timestamps change.
		if (m_controller.HandleTouchBegan(touchEvent))
			return;

		Vec2 transformedPos = TransformUIToOGLSpace(touchEvent.m_pos);
				
		if (HandleGuiTouchBegan(transformedPos))
			return;

		// Arguments are the tag's top and bottom y, then left and right x, centred on m_tagPos.
		Rect tagRect = new Rect(m_bouquet.m_tagPos.y + BouquetParams.TagHeight * 0.5f, m_bouquet.m_tagPos.y - BouquetParams.TagHeight * 0.5f, m_bouquet.m_tagPos.x - BouquetParams.TagWidth * 0.5f, m_bouquet.m_tagPos.x + BouquetParams.TagWidth * 0.5f);
		if (Rect.Contains(tagRect, transformedPos))
		{
			m_touchState = BouquetTouchState.WaitingTagAction;
		}
		else
		{
			// Stops any coasting so the bouquet is held still under the new touch.
			m_bouquet.m_movingWithMomentum = false;
			m_touchState = BouquetTouchState.WaitingForMovement;
		}

		// The start time drives the tag tap timeout, and the last time drives the momentum gap
		// check in TouchEnded.
		m_touchStartTime = touchEvent.m_timestamp;
		m_lastTouchTime = touchEvent.m_timestamp;
	}



	/// <summary>
	/// In Active mode only the action controller's buttons are tested, in NotActive only this
	/// handler's own buttons, and any other controller state claims no GUI touch.
	/// </summary>
	private bool HandleGuiTouchBegan(Vec2 pos)
	{
		if (m_flowerActionController.GetState() != FlowerActionControllerState.NotActive)
		{
			{
				if (m_flowerActionController.GetState() == FlowerActionControllerState.Active)
				{
					return HandleGuiTouchBeganWithButtons(pos, m_flowerActionController.m_buttons);
				}
			}
			
			return false;
		}
		
		return HandleGuiTouchBeganWithButtons(pos, m_buttons);
	}
		
		
		
	/// <summary>
	/// Stops at the first button that accepts the touch, stores the updated button back at its
	/// index and enters the GUI state, so later buttons are not tested.
	/// </summary>
	private bool HandleGuiTouchBeganWithButtons(Vec2 pos, CountedArray<Button> buttons)
	{
		for (int i = 0; i < buttons.GetCount(); ++i)
		{
			Button button = buttons[i];
			
			if (ButtonUtils.HandleTouchBegan(ref button, pos))
			{
				buttons[i] = button;
				
				m_touchState = BouquetTouchState.GUI;
				return true;
			}
		}
		
		return false;
	}
		
		
		
	public void TouchMoved(SingleTouchEvent touchEvent)
	{
		if (m_controller.HandleTouchMoved(touchEvent))
			return;
				
		// Convert button coordinates to 0 based y at bottom.
		Vec2 currentPos = TransformUIToOGLSpace(touchEvent.m_pos);
		// Buttons compare the start and current positions to track the drag.
		Vec2 startPos = TransformUIToOGLSpace(touchEvent.m_startPos);
		
		// In flower action mode the state machine is skipped, and the early return leaves
		// m_lastTouchTime unchanged.
		if (m_flowerActionController.GetState() != FlowerActionControllerState.NotActive)
		{
			// A drag across the full screen width turns the flower by π, and one across the full
			// height moves it 0.2 units.
			float rotScale = PureMath.PI / DeviceParams.ScreenWidth;
			float posScale = 0.2f / DeviceParams.ScreenHeight;
					
			// Only drags that began between 10–90% of the width and 20–90% of the height move the
			// selected flower.
			Rect rect = new Rect(DeviceParams.ScreenHeight * 0.9f, DeviceParams.ScreenHeight * 0.2f, DeviceParams.ScreenWidth * 0.1f, DeviceParams.ScreenWidth * 0.9f);
			if (Rect.Contains(rect, startPos))
			{
				// The selected flower is read out, adjusted and written back into m_flowers.
				BouquetFlower flower = m_bouquet.m_flowers[m_bouquet.m_selectedFlower];
				flower.m_yRot += touchEvent.m_delta.x * rotScale;
				flower.m_info.m_pos.y -= touchEvent.m_delta.y * posScale;
				m_bouquet.m_flowers[m_bouquet.m_selectedFlower] = flower;

				m_touchState = BouquetTouchState.MovingFlower;
			}
			
			if (m_flowerActionController.GetState() == FlowerActionControllerState.Active)
			{
				HandleGuiTouchMovedWithButtons(currentPos, startPos, m_buttons);
			}
			return;
		}
		else
		{
			// Camera, MovingFlower and None fall through the switch and only refresh
			// m_lastTouchTime.
			switch (m_touchState)
			{
				case BouquetTouchState.GUI:
					HandleGuiTouchMovedWithButtons(currentPos, startPos, m_buttons);
					break;
						
				case BouquetTouchState.WaitingTagAction:
				{
					// User has moved their finger and missed the tag deselect area.
					m_tagTouchOffset = m_bouquet.m_tagPos - currentPos;
					// The first move only records the offset, and the tag follows the finger from
					// the next event.
					m_touchState = BouquetTouchState.DraggingTag;
					break;
				}
						
				case BouquetTouchState.DraggingTag:
				{
					float tagWidthOffset = BouquetParams.TagWidth * 0.5f;
					float tagHeightOffset = BouquetParams.TagHeight * 0.5f;
					Rect viewport = m_controller.GetScaledViewport();

					m_bouquet.m_tagPos = currentPos + m_tagTouchOffset;
				
					// x stays at least a half width from the left edge, and the right limit lets
					// the tag go 18 units past its half width.
					m_bouquet.m_tagPos.x = Clamp.Do(tagWidthOffset, viewport.Width - tagWidthOffset + 18.0f, m_bouquet.m_tagPos.x);
					
					// Make sure the tag stays below the header
					m_bouquet.m_tagPos.y = Clamp.Do(tagHeightOffset + DeviceParams.UITabHeight - 18.0f, viewport.Height - tagHeightOffset, m_bouquet.m_tagPos.y);
					break;
				}
					
				case BouquetTouchState.WaitingForMovement:
					// The first move after touching off the tag only switches state, so its delta
					// is not applied.
					m_touchState = BouquetTouchState.MovingBouquet;
					break;
					
				case BouquetTouchState.MovingBouquet:
				{
					// Ignore y drift if the user is primarily trying to rotate the bouquet instead of slide it.
					const float MinKeepYMove = 5.0f;
					// Uses the raw UI position: y sliding applies only when the horizontal delta
					// is under 5 and the finger is between 35% and 65% of the screen width.
					if (Math.Abs(touchEvent.m_delta.x) < MinKeepYMove && touchEvent.m_pos.x > DeviceParams.ScreenWidth * 0.35f && touchEvent.m_pos.x < DeviceParams.ScreenWidth * 0.65f)
					{
						// On a 480-high screen, yScale = 320/(1300·480) ≈ 0.000513, so a 100-pixel
						// drag moves m_yPos by about 0.051.
						float yScale = 320.0f / (1300.0f * DeviceParams.ScreenHeight);
						m_bouquet.m_yPos -= touchEvent.m_delta.y * yScale;
						m_bouquet.m_yPosSpeed = -touchEvent.m_delta.y * 0.05f;
					}

					// Add some damping to rotations to avoid huge deltas that would make the flowers wobble around
					float dampedDeltaX = Clamp.Do(-MaxBouquetRotationalDelta, MaxBouquetRotationalDelta, touchEvent.m_delta.x);
					// A delta of 45 is clamped to 30, adding 0.3 to m_yRot and setting the spin
					// speed to 10.
					m_bouquet.m_yRot += dampedDeltaX / 100.0f;
					m_bouquet.m_yRotSpeed = dampedDeltaX / 3.0f;
					
					break;
				}
			}
		}
		
		m_lastTouchTime = touchEvent.m_timestamp;
	}
		
		
		
	/// <summary>
	/// Every button receives the move, not just the one that was pressed.
	/// </summary>
	private void HandleGuiTouchMovedWithButtons(Vec2 currentPos, Vec2 startPos, CountedArray<Button> buttons)
	{
		for (int i = 0; i < buttons.GetCount(); ++i)
		{
			Button button = buttons[i];
			
			ButtonUtils.HandleTouchMoved(ref button, currentPos, startPos);
			
			buttons[i] = button;
		}
	}
		
		
		
	public void TouchEnded(SingleTouchEvent touchEvent)
	{
		if (m_controller.HandleTouchEnded(touchEvent))
			return;
				
		// Convert button coordinates to 0 based y at bottom.
		Vec2 currentPos = TransformUIToOGLSpace(touchEvent.m_pos);
		Vec2 startPos = TransformUIToOGLSpace(touchEvent.m_startPos);
		
		// In action mode, ending a flower drag only clears the state. Any other release goes to
		// the action controller's buttons and leaves m_touchState as it was.
		if (m_flowerActionController.GetState() != FlowerActionControllerState.NotActive)
		{
			if (m_touchState == BouquetTouchState.MovingFlower)
			{
				m_touchState = BouquetTouchState.None;
			}
			else if (m_flowerActionController.GetState() == FlowerActionControllerState.Active)
			{
				HandleGuiTouchEndedFlowerAction(currentPos, startPos);
			}
			return;
		}
		else
		{		
			switch (m_touchState)
			{
				case BouquetTouchState.GUI:
					HandleGuiTouchEndedNormal(currentPos, startPos);
					break;
						
				case BouquetTouchState.WaitingForMovement:
					// A tap that never moved and missed the tag and the buttons tries to select a
					// flower.
					HandleSingleTapTouchEnded(currentPos);
					break;
						
				case BouquetTouchState.WaitingTagAction:
				{
					// A touch from 2.00 s to 2.25 s lasts 0.25 < 0.3, so it opens the editor,
					// while a longer hold does nothing.
					if (touchEvent.m_timestamp - m_touchStartTime < EditTouchTimeout)
					{
						m_controller.EditTagMessage();
					}
					break;
				}
					
				case BouquetTouchState.MovingBouquet:
				{
					// If a gap between the last touch and the touch ended, halt momentum
					if (touchEvent.m_timestamp - m_lastTouchTime > 0.05f)
					{
						m_bouquet.m_yRotSpeed = 0.0f;
						m_bouquet.m_yPosSpeed = 0.0f;
					}
					// Momentum is enabled even when both speeds were just zeroed, so the bouquet
					// resumes coasting from whatever speed it has.
					m_bouquet.m_movingWithMomentum = true;
					break;
				}
			}
		}
		
		// Resets the state so the next TouchBegan starts fresh.
		m_touchState = BouquetTouchState.None;
	}
	
	
	
	/// <summary>
	/// Remove acts at once, and Trash asks for confirmation through the alert handler. A release on
	/// no button while Active sends Nothing, so a tap outside the buttons leaves action mode.
	/// </summary>
	private void HandleGuiTouchEndedFlowerAction(Vec2 currentPos, Vec2 startPos)
	{
		for (int i = 0; i < m_flowerActionController.m_buttons.GetCount(); ++i)
		{
			Button button = m_flowerActionController.m_buttons[i];
			
			if (ButtonUtils.HandleTouchEnded(ref button, currentPos, startPos))
			{
				m_flowerActionController.m_buttons[i] = button;
				
				switch (button.m_id)
				{
					case (int)FlowerActionButton.RemoveFromBouquet:
					{
						m_flowerActionController.PerformAction(FlowerAction.RemoveFromBouquet);
						break;
					}
					
					case (int)FlowerActionButton.TrashBouquet:
					{
						m_alertHandler.m_action = FlowerAction.TrashBouquet;
						String msg = Loc.NSLocalizedString("Are you sure you want to throw away all the flowers in the bouquet?", "String asking the user to confirm they want to throw away all the flowers in the bouquet.");
						String yesText = Loc.NSLocalizedString("Yes", "Yes");
						String noText = Loc.NSLocalizedString("No", "No");
						UIAlertView alert = new UIAlertView(msg, null, m_alertHandler, noText, yesText);
						alert.Show();					
						break;
					}
				}
				return;
			}
			
			// Always save this in case moving the cursor has been done with it active.
			m_flowerActionController.m_buttons[i] = button;
		}
		
		if (m_flowerActionController.GetState() == FlowerActionControllerState.Active)
		{
			m_flowerActionController.PerformAction(FlowerAction.Nothing);
		}
	}
	

	
	/// <summary>
	/// Acts on the first button that reports a release, and does nothing if none does.
	/// </summary>
	private void HandleGuiTouchEndedNormal(Vec2 currentPos, Vec2 startPos)
	{
		for (int i = 0; i < m_buttons.GetCount(); ++i)
		{
			Button button = m_buttons[i];
			
			if (ButtonUtils.HandleTouchEnded(ref button, currentPos, startPos))
			{
				m_buttons[i] = button;
				
				HandleButtonEvent(button.m_id);				
				return;
			}
		}
	}
	
	
	
	/// <summary>
	/// Each of the three known ids plays the click sound and then opens its screen, and other ids
	/// are ignored.
	/// </summary>
	private void HandleButtonEvent(int id)
	{
		switch (id)
		{
			case (int)BouquetButton.BackgroundButton:
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audioSystem);
				m_controller.BringUpBackgroundSelect();
				break;
					
			case (int)BouquetButton.Help:
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audioSystem);
				m_controller.BringUpHelp();
				break;

			case (int)BouquetButton.GreenThumb:
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audioSystem);
				m_controller.BringUpGreenThumb();
				break;
		}
	}
	
		
	
	/// <summary>
	/// Builds the view and projection from the bouquet and scaled viewport and turns the tap into a
	/// world ray. It then moves the ray into bouquet space with the inverse of the bouquet's
	/// rotation and translation, so plants are tested in their own coordinates.
	/// </summary>
	private void HandleSingleTapTouchEnded(Vec2 pos)
	{
	    Mat4 worldToView;
		BouquetUtils.ComputeWorldToView(out worldToView, m_bouquet);

		Rect viewport = m_controller.GetScaledViewport();

        Mat4 projection;
		BouquetUtils.ComputeProjection(out projection, viewport, BouquetParams.FovY);

		Vec2 transformedPos = TransformUIToOGLSpace(pos);
		
		Ray ray;
        RayUtils.CalculateWorldRayFromScreenPos(out ray, transformedPos, worldToView, projection, viewport, 1.0f);

		Mat4 bouquetToWorld;
		BouquetUtils.ComputeBouquetToWorld(out bouquetToWorld, m_bouquet);

		Mat4 worldToBouquet;
		Mat4Utils.InverseRotationAndTranslation(out worldToBouquet, bouquetToWorld);
		
		Ray bouquetSpaceRay;
		RayUtils.Transform(out bouquetSpaceRay, ray, worldToBouquet);
		
		int index = BouquetUtils.GetIndexOfClosestIntersectingPlant(bouquetSpaceRay, 0.01f, m_bouquet, m_groupInstance);
										
		// -1 means no plant was hit, and the current selection stays as it was.
		if (index != -1)
		{
			m_bouquet.m_selectedFlower = index;
		
			// The delegates let the action controller read and write the selected flower's info
			// through this handler.
			m_flowerActionController.EnterFlowerActionMode(m_bouquet.m_flowers[index].m_info, m_bouquet.m_yRot, null, index, new FlowerActionController.GetPlantInfo(GetPlantInfo), new FlowerActionController.SetPlantInfo(SetPlantInfo), DeviceParams.UITabHeight);
		}
	}
		
	
	/// <summary>
	/// Returns null when no flower is selected.
	/// </summary>
	public PlantInfo? GetPlantInfo()
	{
		if (m_bouquet.m_selectedFlower == -1)
			return null;

		return m_bouquet.m_flowers[m_bouquet.m_selectedFlower].m_info;
	}
	
	/// <summary>
	/// Ignored when no flower is selected.
	/// </summary>
	public void SetPlantInfo(PlantInfo plantInfo)
	{
		if (m_bouquet.m_selectedFlower != -1)
			m_bouquet.m_flowers[m_bouquet.m_selectedFlower].m_info = plantInfo;
	}
		
		
		
	/// <summary>
	/// Clears the state with no momentum, tag edit or button release.
	/// </summary>
	public void TouchCancelled(SingleTouchEvent touchEvent)
	{
		m_touchState = BouquetTouchState.None;
	}
		

	
	/// <summary>
	/// Any two-finger start overrides the single-touch state.
	/// </summary>
	public void TwoTouchBegan(TwoTouchEvent touchEvent)
	{
		m_touchState = BouquetTouchState.Camera;
	}
		
		
		
	public void TwoTouchMoved(TwoTouchEvent touchEvent)
	{
		if (m_touchState != BouquetTouchState.Camera)
			return;
				
		// If the finger distance increased or decreased significantly, zoom in/out
		if (Math.Abs(touchEvent.m_deltaDist) > 2.0f)
		{
			const float DeltaDistScale = 200.0f;
			m_bouquet.m_dist = Clamp.Do(BouquetParams.MinDist, BouquetParams.MaxDist, m_bouquet.m_dist - touchEvent.m_deltaDist / DeltaDistScale);
		}
		else // Rotate up and down
		{
			const float DeltaYScale = 500.0f;
			
			m_bouquet.m_xRot = Clamp.Do(MinXRot, MaxXRot, m_bouquet.m_xRot + touchEvent.m_deltaCenter.y / DeltaYScale);
		}
	}
		
		
		
	public void TwoTouchEnded(TwoTouchEvent touchEvent)
	{
	}
		
		
		
	/// <summary>
	/// With the last shake at 5.0 s, one at 5.6 s is ignored and one at 6.2 s plays the sound and
	/// flags a shuffle.
	/// </summary>
	public void Shake(float timestamp)
	{        
		if (timestamp - m_lastShakeTimestamp < MinTimeBetweenShakes)
			return;
		
        AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.BouquetShuffle], SoundInfo.SoundInfos[(int)SoundId.BouquetShuffle].volume, Vec2.Zero, m_audioSystem);
		m_controller.m_shouldShuffle = true;
		m_lastShakeTimestamp = timestamp;
	}
	
	
	
	/// <summary>
	/// Back leaves flower action mode first. Otherwise the controller handles it, and the exit
	/// confirmation is shown when the controller returns false.
	/// </summary>
	public void BackButton()
	{
		if (m_flowerActionController != null && m_flowerActionController.GetState() != FlowerActionControllerState.NotActive)
		{
			m_flowerActionController.PerformAction(FlowerAction.Nothing);
		}
		else if(m_controller != null)
		{
				bool hideExitConfirmation = m_controller.BackButton();
				
				if(!hideExitConfirmation)
				{
					ExitConfirmation confirmation = new ExitConfirmation();
				    confirmation.Show();
				}
		}
	}
		
	
}
}
