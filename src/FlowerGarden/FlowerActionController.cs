/*
 * Drives the pop-up action panel for a selected plant and the short animation that carries out the
 * chosen action. EnterFlowerActionMode slides the panel in, and PerformAction slides it out.
 * Update then steps a state machine through OpeningPanel, Active, ClosingPanel, FinalAnimation and
 * back to Inactive. During the final animation each action works on the plant through the caller's
 * getter and setter delegates, on the stored pot, or on the shared bouquet. It keys its timed
 * steps off m_localTime, which is reset to zero when the panel finishes closing. CompleteAction
 * ends every path: it hides the buttons, drops the pot and returns to Inactive.
 */
using System;
using System.Linq;

namespace FlowerGarden
{
	public class FlowerActionController
	{
		/// <summary>
		/// PlantInfo is a value type (it is used as Nullable), so the controller cannot keep a
		/// reference to the live plant. It reads a fresh copy through the getter and writes each
		/// change back through the setter.
		/// </summary>
		public delegate PlantInfo? GetPlantInfo();
		public delegate void SetPlantInfo(PlantInfo plantInfo);
		
		/// <summary>
		/// All times are in seconds. The two Panel values are interpolation durations. The Cut and
		/// Trash values are offsets from the start of the final animation at which each step fires.
		/// </summary>
		private const float PanelOpenAnimDuration = 0.2f;
		private const float PanelCloseAnimDuration = 0.15f;
		private const float CutPlaySoundTime = 0.1f;
		private const float CutPullPlantUpTime = 0.2f;
		private const float CutStartPlantAnimation = 0.5f;
		private const float CutFinalAnimationTime = 0.8f;
		private const float TrashPlaySoundTime = 0.4f;
		private const float TrashFinalAnimationTime = 0.5f;

		/// <summary>
		/// Eased from 0 to 0.4 while the panel opens and back to 0 while it closes. It is only
		/// written by UpdateAnimations.
		/// </summary>
		public float m_backgroundAlpha;
		
		public CountedArrayStorage<Button> m_buttons = new CountedArrayStorage<Button>((int)FlowerActionButton.Count);
		private AppData m_appData;
		private Resources m_resources;
		/// <summary>
		/// Bit mask tested against FlowerActionFlag values; each set bit makes one action button
		/// appear on the panel.
		/// </summary>
		private uint m_actionFlags;
		
		private GetPlantInfo m_plantInfoGetter;
		private SetPlantInfo m_plantInfoSetter;
		/// <summary>
		/// Index of the selected plant inside m_pot. It picks its growth info here and its slot
		/// when the plant is replaced after a cut or trash.
		/// </summary>
		private int m_plantIndex;
		private PlantInfo? m_selectedPlant;
		/// <summary>
		/// Snapshot taken on entry and used to compute the growth fraction stored with a cut
		/// flower.
		/// </summary>
		private PlantGrowthInfo m_selectedPlantGrowth;
		private float m_potYRot;
		private PlantGroup m_pot;
		
		private FlowerAction m_action;
		private FlowerActionControllerState m_state;
		private float m_localTime;
		
		private Random m_random = new Random();
		private CubicInterpolator m_panelInterp = new CubicInterpolator(0);
		private CubicInterpolator m_alphaInterp = new CubicInterpolator(0);
		
		private Vec4 m_originalPlantPos;
		private CubicInterpolator m_plantPosInterp = new CubicInterpolator(0);
		private Vec4 m_plantVel;
		/// <summary>
		/// Speed 2 pointing mostly upward. Each trash action rotates it by the pot's Y rotation, so
		/// the throw direction follows the pot's facing.
		/// </summary>
		private readonly Vec4 InitialTrashVel = 2.0f * Vec4.Normalize(new Vec4(-0.5f, 1.5f, 0.5f));
		/// <summary>
		/// Applied with explicit Euler steps to the falling plants in every trash-style action.
		/// </summary>
		private readonly Vec4 Gravity = new Vec4(0.0f, -10.0f, 0.0f);
		
		private CubicInterpolator m_curvatureInterp = new CubicInterpolator(0);
		
		public FlowerActionController(AppData appData, Resources resources, uint actionFlags)
		{
			m_backgroundAlpha = 0.0f;
			
			m_appData = appData;
			m_resources = resources;
			m_actionFlags = actionFlags;
			
			m_action = FlowerAction.Nothing;
			m_selectedPlant = null;
			m_potYRot = 0.0f;
			m_pot = null;
			
			m_state = FlowerActionControllerState.Inactive;
			m_localTime = 0;

			m_buttons.Resize((int)FlowerActionButton.Count);

			m_buttons[(int)FlowerActionButton.Cut] = new Button(false, (int)FlowerActionButton.Cut, Vec2.Zero, m_resources.m_guiElements.frames[14].region);
			m_buttons[(int)FlowerActionButton.Trash] = new Button(false, (int)FlowerActionButton.Trash, Vec2.Zero, m_resources.m_guiElements.frames[2].region);
			m_buttons[(int)FlowerActionButton.RemoveFromBouquet] = new Button(false, (int)FlowerActionButton.RemoveFromBouquet, Vec2.Zero, m_resources.m_guiElements.frames[2].region);
			m_buttons[(int)FlowerActionButton.TrashPot] = new Button(false, (int)FlowerActionButton.TrashPot, Vec2.Zero, m_resources.m_guiElements.frames[3].region);
			m_buttons[(int)FlowerActionButton.TrashBouquet] = new Button(false, (int)FlowerActionButton.TrashBouquet, Vec2.Zero, m_resources.m_guiElements.frames[1].region);
			Button button = new Button(false, (int)FlowerActionButton.Background, Vec2.Zero, m_resources.m_guiElements.frames[0].region);
			button.m_userInteractionEnabled = false;
			button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
			m_buttons[(int)FlowerActionButton.Background] = button;
		}
		
		/// <summary>
		/// Must be called before PerformAction. It stores the accessors and the target, shows the
		/// button at index 0 (which UpdateAnimations treats as the background panel) and starts
		/// both open interpolations. A pending action is reset to Nothing.
		/// </summary>
		public void EnterFlowerActionMode(PlantInfo selectedPlant, float potYRot, PlantGroup pot, int plantIndex, GetPlantInfo plantInfoGetter, SetPlantInfo plantInfoSetter, float panelOffset)
		{
			m_plantInfoGetter = plantInfoGetter;
			m_plantInfoSetter = plantInfoSetter;
			m_plantIndex = plantIndex;
			
			m_selectedPlant = selectedPlant;
			// With a null pot the previous growth snapshot is kept. Pot-based actions (cut, trash,
			// trash pot) read m_pot, so a pot is needed for them.
			if( pot != null )
			{
				m_selectedPlantGrowth = pot.m_growthInfos[plantIndex];
			}
			m_potYRot = potYRot;
			m_pot = pot;
			
			Button button = m_buttons[0];
			button.m_active = true;
			m_buttons[0] = button;
			
			// The panel slides from fully hidden to panelOffset. For example, with height 100 and
			// offset 20 it moves from y = -80 to y = 20 over 0.2 s.
			m_panelInterp.Start(-button.m_height + panelOffset, panelOffset, PanelOpenAnimDuration);
			m_alphaInterp.Start(0.0f, 0.4f, PanelOpenAnimDuration);
			
			m_action = FlowerAction.Nothing;
			m_state = FlowerActionControllerState.OpeningPanel;
			m_localTime = 0;
		}
		
		public FlowerActionControllerState GetState()
		{
			return m_state;
		}
		
		public void PerformAction(FlowerAction action)
		{
			// Requests made while the panel is opening, closing or animating are dropped, so only
			// one action runs per entry.
			if( m_state != FlowerActionControllerState.Active )
			{
				return;
			}
			
			// Start the animation to close the panel
			m_action = action;
			// Starting from the current values keeps the close animation continuous instead of
			// jumping.
			m_panelInterp.Start(m_panelInterp.m_current, -m_buttons[0].m_height, PanelCloseAnimDuration);
			m_alphaInterp.Start(m_alphaInterp.m_current, 0, PanelCloseAnimDuration);
			
			m_state = FlowerActionControllerState.ClosingPanel;
		}
		
		public void Update(float dt)
		{
			// Update the local time
			m_localTime = m_localTime + dt;

			// Update the buttons
			for (int i = 0; i < m_buttons.GetCount(); ++i)
			{
				Button button = m_buttons[i];
				ButtonUtils.Update(dt, ref button);

				// Pressed buttons are drawn nudged 5 units right and 5 down as press feedback.
				button.m_offset = button.m_pushed ? new Vec2(5.0f, -5.0f) : Vec2.Zero;
				
				m_buttons[i] = button;
			}

			switch( m_state )
			{
				case FlowerActionControllerState.Inactive:
				case FlowerActionControllerState.Active:
					break;
				
				case FlowerActionControllerState.OpeningPanel:
					// The state moves on only when both the slide and the fade have finished, even
					// if their durations differ.
					UpdateAnimations(dt);
					if( !m_panelInterp.m_active && !m_alphaInterp.m_active )
					{
						m_state = FlowerActionControllerState.Active;
					}
					break;
					
				case FlowerActionControllerState.ClosingPanel:
					UpdateAnimations(dt);
					if( !m_panelInterp.m_active && !m_alphaInterp.m_active )
					{
						m_state = FlowerActionControllerState.FinalAnimation;
						// The final animation's step times are measured from this zero, so the
						// closing duration does not shift them.
						m_localTime = 0;
					}
					break;
				
				case FlowerActionControllerState.FinalAnimation:
					UpdateFinalAnimation(dt);
					break;
			}
		}
		
		/// <summary>
		/// Runs each frame while opening or closing. It centres the background horizontally at the
		/// interpolated y, then lays the enabled buttons out around the panel's middle.
		/// </summary>
		private void UpdateAnimations(float dt)
		{
			float panelPosY = m_panelInterp.Update(dt);
			
			Button bgButton = m_buttons[0];
			bgButton.m_pos.x = (DeviceParams.ScreenWidth - bgButton.m_width) / 2;
			bgButton.m_pos.y = panelPosY;
			m_buttons[0] = bgButton;
			
			// Derived layout scale. For example, ScreenScale 2 and ScreenScaleMin 1 give scale 1,
			// so the buttons sit 7 units above the panel's middle line, at ±90 and ±50 from the
			// screen centre.
			float scale = ((1.0f/DeviceParams.ScreenScale)*DeviceParams.ScreenScaleMin) * 2;
			float buttonOffsetY = -7.0f * scale;
			
			// Each flag test enables and positions one button every frame; buttons whose flag bit
			// is clear are not touched here.
			if( ( m_actionFlags & FlowerActionFlag.Emerge ) != 0 ) 
			{
				Button button = m_buttons[1];
				button.m_active = true;
				button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
				ButtonUtils.SetCenterAt(ref button, new Vec2(DeviceParams.ScreenWidth/2 - 90.0f*scale, bgButton.m_pos.y + 1.0f*ButtonUtils.Height(bgButton)/2.0f + buttonOffsetY), 1.0f);
				m_buttons[1] = button;
			}
			
			if( ( m_actionFlags & FlowerActionFlag.Cut ) != 0 ) 
			{
				Button button = m_buttons[2];
				button.m_active = true;
				button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
				ButtonUtils.SetCenterAt(ref button, new Vec2(DeviceParams.ScreenWidth/2, bgButton.m_pos.y + 1.0f*ButtonUtils.Height(bgButton)/2.0f + buttonOffsetY), 1.0f);
				m_buttons[2] = button;
			}
			
			if( ( m_actionFlags & FlowerActionFlag.Trash ) != 0 ) 
			{
				Button button = m_buttons[3];
				button.m_active = true;
				button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
				ButtonUtils.SetCenterAt(ref button, new Vec2(DeviceParams.ScreenWidth/2 + 90.0f*scale, bgButton.m_pos.y + 1.0f*ButtonUtils.Height(bgButton)/2.0f + buttonOffsetY), 1.0f);
				m_buttons[3] = button;
			}
			
			if( ( m_actionFlags & FlowerActionFlag.AddToBouquet ) != 0 ) 
			{
				Button button = m_buttons[4];
				button.m_active = true;
				button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
				ButtonUtils.SetCenterAt(ref button, new Vec2(DeviceParams.ScreenWidth/2 - 50.0f*scale, bgButton.m_pos.y + 1.0f*ButtonUtils.Height(bgButton)/2.0f + buttonOffsetY), 1.0f);
				m_buttons[4] = button;
			}
			
			if( ( m_actionFlags & FlowerActionFlag.TrashPot ) != 0 ) 
			{
				Button button = m_buttons[5];
				button.m_active = true;
				button.m_blending = GraphicsState.BlendingType.PreMulAlpha;
				ButtonUtils.SetCenterAt(ref button, new Vec2(DeviceParams.ScreenWidth/2 + 50.0f*scale, bgButton.m_pos.y + 1.0f*ButtonUtils.Height(bgButton)/2.0f + buttonOffsetY), 1.0f);
				m_buttons[5] = button;
			}
			
			m_backgroundAlpha = m_alphaInterp.Update(dt);
		}
	
		private void UpdateFinalAnimation(float dt)
		{
			switch( m_action )
			{
				case FlowerAction.Nothing:
					CompleteAction();
					break;
				case FlowerAction.Cut:
					// When the bouquet is already full, an alert is shown and the action completes
					// at once without cutting. CompleteAction still records it as a Cut.
					if( m_appData.m_bouquet.m_flowerCount >= PlantParams.MaxBouquetFlowerCount )
					{
						string title = Loc.NSLocalizedString("Bouquet Is Full", "String to indicate the bouquet is full.");
						string message = Loc.NSLocalizedString("Send the bouquet or remove some flowers to make room for more.", "String to tell the user to send the bouquet or remove some flowers to make room for more.");
						string okLabel = Loc.NSLocalizedString("OK", "OK");
						UIAlertView alertView = new UIAlertView(title, message, null, okLabel, null);
						alertView.Show();	
						CompleteAction();
					}
					else
					{
						UpdateCutAction(dt);
					}
					break;
				case FlowerAction.RemoveFromBouquet:
					UpdateRemoveFromBouquetAction(dt);
					break;
				case FlowerAction.TrashBouquet:
					UpdateTrashBouquetAction(dt);
					break;
				case FlowerAction.Trash:
					UpdateTrashAction(dt);
					break;
				case FlowerAction.TrashPot:
					UpdateTrashPotAction(dt);
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// Half-open test used to fire a timed step exactly once. A step at time t fires in the
		/// frame where prevTime &lt;= t &lt; curTime. With dt 0.016, the frame from 0.096 to 0.112
		/// fires the 0.1 s step.
		/// </summary>
		private bool IsInRange(float v, float min, float max)
		{
			return min <= v && v < max;
		}
		
		/// <summary>
		/// The ±0.0001 band treats near-zero water state as Normal. Negative values beyond it map
		/// to Dry and positive values to Overwater.
		/// </summary>
		private BouquetFlowerWaterState GetBouquetWaterState(WaterInfo water)
		{
			if( water.m_waterState < -0.0001f )
			{
				return BouquetFlowerWaterState.Dry;
			}
			else if( water.m_waterState > 0.0001f )
			{
				return BouquetFlowerWaterState.Overwater;
			}
			else
			{
				return BouquetFlowerWaterState.Normal;
			}
		}
		
		private int GetPlantIndex(PlantGroup group, PlantInfo plantInfo)
		{
			// The index of the plant being removed from a plant group is passed when entering the action mode.
			return m_plantIndex;
		}
		
		/// <summary>
		/// Cut timeline: the pull sound plays at 0.1 s and the plant lifts 0.02 at 0.2 s. From 0.5
		/// s it eases diagonally upward for 0.3 s. At or after 0.8 s it is added to the bouquet and
		/// removed or regrown.
		/// </summary>
		private void UpdateCutAction(float dt)
		{
			float prevTime = m_localTime - dt;
			float curTime = m_localTime;
			
			// Re-read every frame because the setter has written the previous frame's changes
			// back.
			m_selectedPlant = m_plantInfoGetter();
			PlantInfo plantInfo = m_selectedPlant.Value;
			
			// The steps form an else-if chain, so at most one fires per frame. A frame spanning
			// two step times runs only the earlier one.
			if( IsInRange(CutPlaySoundTime, prevTime, curTime) )
			{
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.FlowerPull], SoundInfo.SoundInfos[(int)SoundId.FlowerPull].volume, Vec2.Zero, m_appData.m_audioSystem);
			}
			else if( IsInRange(CutPullPlantUpTime, prevTime, curTime) )
			{
				plantInfo.m_pos.y += 0.02f;
			}
			else if( IsInRange(CutStartPlantAnimation, prevTime, curTime) )
			{
				m_originalPlantPos = plantInfo.m_pos;
				// The interpolation runs from 0.5 s to 0.8 s, matching CutFinalAnimationTime.
				m_plantPosInterp.Start(0.0f, 0.3f, 0.3f);
			}
			else if( curTime >= CutFinalAnimationTime )
			{
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.FlowerCut], SoundInfo.SoundInfos[(int)SoundId.FlowerCut].volume, Vec2.Zero, m_appData.m_audioSystem);
				
				int seedIndex = plantInfo.m_seedIndex;
				Seed seed = m_appData.m_seeds.m_seeds[seedIndex];
				
				// The fraction of growth after germination, clamped to [0,1]. For example, age 34,
				// germination 10 and growth time 48 give 0.5.
				float growth = Clamp.Do(0.0f, 1.0f, (m_pot.m_age - m_selectedPlantGrowth.m_germinationTime) / m_selectedPlantGrowth.m_growthTime);
				BouquetFlowerWaterState waterState = GetBouquetWaterState(m_pot.m_water);
				m_appData.m_bouquet.Add(plantInfo, waterState, growth, m_pot.m_colorDustCount, m_random);
				m_appData.m_gameState.m_stats.m_cutFlowerCount++;
				
				// Constant-bloom seeds get a fresh plant in the same slot. That new plant is read
				// back so the setter stores it rather than the cut one; other plants are simply
				// deactivated.
				if( seed.m_constantBlooms )
				{
					int plantIndex = GetPlantIndex(m_pot, plantInfo);
					PlantGroupUtils.ReplacePlant(plantIndex, ref m_pot, ref seed, m_appData.m_random);
					plantInfo = m_pot.m_plantInfos[plantIndex];
					
				}
				else
				{
					plantInfo.m_active = false;
				}
				
				// Every m_pot access must come before CompleteAction, which sets m_pot to null.
				// The plant copy is already taken, so the setter after it is unaffected.
				CompleteAction();
				m_plantInfoSetter(plantInfo);
				return;
			}
			
			if( m_plantPosInterp.m_active )
			{
				Vec4 offset = new Vec4(1.0f, 1.0f, 0.0f);
				// The offset (1,1,0) is turned into the pot's frame, so the plant always rises up
				// and to the pot's local right.
				offset = Mat4.Rotate(offset, new Mat4(Mat4.Axis.YAxis, -m_potYRot));
				
				plantInfo.m_pos = (m_originalPlantPos + m_plantPosInterp.Update(dt)*offset);
			}
			
			m_plantInfoSetter(plantInfo);
		}
		
		/// <summary>
		/// Trash timeline: the plant is thrown along InitialTrashVel with its head bending, the
		/// sound plays at 0.4 s, and at 0.5 s it is removed or regrown.
		/// </summary>
		private void UpdateTrashAction(float dt)
		{
			float prevTime = m_localTime - dt;
			float curTime = m_localTime;
			
			m_selectedPlant = m_plantInfoGetter();
			PlantInfo plantInfo = m_selectedPlant.Value;
			
			// True only on the first final-animation frame, since m_localTime was zeroed and then
			// advanced by dt, giving prevTime 0 and curTime dt.
			if( IsInRange(0.0f, prevTime, curTime) )
			{
				m_plantVel = Mat4.Rotate(InitialTrashVel, new Mat4(Mat4.Axis.YAxis, -m_potYRot));
				m_curvatureInterp.Start(plantInfo.m_stemInfo.m_headOffset.x, plantInfo.m_stemInfo.m_headOffset.x - 3.0f, 0.2f);
			}
			
			if( IsInRange(TrashPlaySoundTime, prevTime, curTime) )
			{
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.FlowerTrash], SoundInfo.SoundInfos[(int)SoundId.FlowerTrash].volume, Vec2.Zero, m_appData.m_audioSystem);
			}
			
			if( curTime >= TrashFinalAnimationTime )
			{				
				int seedIndex = plantInfo.m_seedIndex;
				Seed seed = m_appData.m_seeds.m_seeds[seedIndex];
				
				if( seed.m_constantBlooms )
				{
					int plantIndex = GetPlantIndex(m_pot, plantInfo);
					PlantGroupUtils.ReplacePlant(plantIndex, ref m_pot, ref seed, m_appData.m_random);
					plantInfo = m_pot.m_plantInfos[plantIndex];
				}
				else
				{
					plantInfo.m_active = false;
				}
				CompleteAction();
			}
			else 
			{
				// Explicit Euler step: velocity first, then position, so gravity already affects
				// the current frame's motion.
				m_plantVel = m_plantVel + Gravity*dt;
				plantInfo.m_pos = plantInfo.m_pos + m_plantVel*dt;
				plantInfo.m_stemInfo.m_headOffset.x = m_curvatureInterp.Update(dt);
			}
			
			m_plantInfoSetter(plantInfo);
		}
		
		/// <summary>
		/// Every plant in the pot shares one velocity and flies off together. Plants are hidden
		/// from 0.4 s but keep moving until the action completes at 0.5 s.
		/// </summary>
		private void UpdateTrashPotAction(float dt)
		{
			float prevTime = m_localTime - dt;
			float curTime = m_localTime;
			
			if( IsInRange(0.0f, prevTime, curTime) )
			{
				m_plantVel = Mat4.Rotate(InitialTrashVel, new Mat4(Mat4.Axis.YAxis, -m_potYRot));
			}
			
			if( IsInRange(TrashPlaySoundTime, prevTime, curTime) )
			{
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.FlowerTrash], SoundInfo.SoundInfos[(int)SoundId.FlowerTrash].volume, Vec2.Zero, m_appData.m_audioSystem);
			}
			
			m_plantVel = m_plantVel + Gravity*dt;
			
			for( int i = 0; i < m_pot.m_count; ++i )
			{
				PlantInfo info = m_pot.m_plantInfos[i];
				
				if( IsInRange(0.0f, prevTime, curTime) )
				{
					m_curvatureInterp.Start(info.m_stemInfo.m_headOffset.x, info.m_stemInfo.m_headOffset.x - 3.0f, 0.2f);
				}
				
				if( curTime >= TrashPlaySoundTime )
				{					
					info.m_active = false;
				}
				info.m_pos = info.m_pos + m_plantVel*dt;
				info.m_stemInfo.m_headOffset.x = m_curvatureInterp.Update(dt);
				m_pot.m_plantInfos[i] = info;
			}
			
			if( curTime >= TrashFinalAnimationTime )
			{
				CompleteAction();
			}
		}
		
		/// <summary>
		/// Moves every bouquet flower along one shared throw, then empties the bouquet at 0.5 s.
		/// </summary>
		private void UpdateTrashBouquetAction(float dt)
		{
			float prevTime = m_localTime - dt;
			float curTime = m_localTime;
			
			if( IsInRange(0.0f, prevTime, curTime) )
			{
				m_plantVel = Mat4.Rotate(InitialTrashVel, new Mat4(Mat4.Axis.YAxis, -m_potYRot));
			}
			
			if( IsInRange(TrashPlaySoundTime, prevTime, curTime) )
			{
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.FlowerTrash], SoundInfo.SoundInfos[(int)SoundId.FlowerTrash].volume, Vec2.Zero, m_appData.m_audioSystem);
			}
			
			m_plantVel = m_plantVel + Gravity*dt;
			
			for( int i = 0; i < m_appData.m_bouquet.m_flowerCount; ++i )
			{
				PlantInfo info = m_appData.m_bouquet.m_flowers[i].m_info;
				info.m_pos = info.m_pos + m_plantVel*dt;
				info.m_stemInfo.m_headOffset.x = m_curvatureInterp.Update(dt);
				m_appData.m_bouquet.m_flowers[i].m_info = info;
			}
			
			if( curTime >= TrashFinalAnimationTime )
			{
				m_appData.m_bouquet.RemoveAllFlowers();
				CompleteAction();
			}
		}
		
		/// <summary>
		/// Throws the selected bouquet flower like a trashed plant, then at 0.5 s removes it from
		/// the bouquet's parallel arrays.
		/// </summary>
		private void UpdateRemoveFromBouquetAction(float dt)
		{
			float prevTime = m_localTime - dt;
			float curTime = m_localTime;
			
			m_selectedPlant = m_plantInfoGetter();
			PlantInfo plantInfo = m_selectedPlant.Value;
			
			if( IsInRange(0.0f, prevTime, curTime) )
			{
				m_plantVel = Mat4.Rotate(InitialTrashVel, new Mat4(Mat4.Axis.YAxis, -m_potYRot));
				m_curvatureInterp.Start(plantInfo.m_stemInfo.m_headOffset.x, plantInfo.m_stemInfo.m_headOffset.x - 3.0f, 0.2f);
			}
			
			if( IsInRange(TrashPlaySoundTime, prevTime, curTime) )
			{
				AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.FlowerTrash], SoundInfo.SoundInfos[(int)SoundId.FlowerTrash].volume, Vec2.Zero, m_appData.m_audioSystem);
			}

			m_plantVel = m_plantVel + Gravity*dt;

			plantInfo.m_pos = plantInfo.m_pos + m_plantVel*dt;
			plantInfo.m_stemInfo.m_headOffset.x = m_curvatureInterp.Update(dt);

			m_plantInfoSetter(plantInfo);
			
			if( curTime >= TrashFinalAnimationTime )
			{
				Bouquet bouquet = m_appData.m_bouquet;
				// Unordered removal: the last flower, with its water state, color dust and age, is
				// moved into the removed slot, so flower order is not kept.
				if( bouquet.m_selectedFlower < bouquet.m_flowerCount - 1)
				{
					bouquet.m_flowers[bouquet.m_selectedFlower] = bouquet.m_flowers[bouquet.m_flowerCount - 1];
					bouquet.m_waterStates[bouquet.m_selectedFlower] = bouquet.m_waterStates[bouquet.m_flowerCount - 1];
					bouquet.m_colorDustInFlowers[bouquet.m_selectedFlower] = bouquet.m_colorDustInFlowers[bouquet.m_flowerCount - 1];
					bouquet.m_flowerAgePercentages[bouquet.m_selectedFlower] = bouquet.m_flowerAgePercentages[bouquet.m_flowerCount - 1];
				}
				// Example: with 5 flowers and flower 1 selected, slot 4's data is copied into slot
				// 1, the count becomes 4 and slot 4 is marked Invalid. Selecting the last flower
				// skips the copy.
				bouquet.m_flowerCount--;
				// The freed slot no longer holds a flower; CountDriedFlowers scans all 16 slots.
				bouquet.m_waterStates[bouquet.m_flowerCount] = BouquetFlowerWaterState.Invalid;
				// -1 marks that no bouquet flower is selected any more.
				bouquet.m_selectedFlower = -1;
				CompleteAction();
			}
		}
		
		/// <summary>
		/// Shared exit for every action, including the full-bouquet early exit. Afterwards only a
		/// new EnterFlowerActionMode restarts the controller.
		/// </summary>
		private void CompleteAction()
		{
			// Deactivates the buttons at indices 0 through 3.
			for( int i = 0; i < 4; ++i )
			{
				Button button = m_buttons[i];
				button.SetActive(false);
				m_buttons[i] = button;
			}
			
			m_pot = null;
			
			m_state = FlowerActionControllerState.Inactive;
			
			// Reset the plant position interpolator in case it is left active.
			m_plantPosInterp = new CubicInterpolator(0);
			
			// Record the action unless nothing was done.
			if( m_action != FlowerAction.Nothing )
			{
				AnalyticsUtils.RecordEvent("flower action", "action", m_action.ToString());
			}
			
		}
	}
}
