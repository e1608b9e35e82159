/*
 * Runs one pot's watering, fertilizing and the growth that follows as a state machine, driven by a
 * call to Update each frame. Start begins watering, and Stop moves to a one-unit wind-down.
 * ProcessWateringStopped then judges the water and either animates the pot toward overwatered or
 * wilted, or starts an age interpolation to grow it. Fertilize skips watering and waits 4.5 before
 * growing by a set age increase. The caller owns the WaterInfo and the age interpolator and passes
 * them by ref to each call; TerminateAction jumps any pending stage to its end.
 */
using System;

namespace FlowerGarden
{
	public class WateringController
	{
		/// <summary>
		/// While watering, speed rises by 0.4 per unit of dt up to a cap of 1; after Stop it falls
		/// by 1 per unit.
		/// </summary>
		const float WateringAcceleration = 0.4f;
		const float WateringDecceleration = -1f;
		const float MaxWateringSpeed = 1f;

		/// <summary>
		/// Fertilizer growth lasts the increase times 0.5 times 0.7, watered growth lasts the water
		/// added times 2, and the wind-down lasts 1 before the water is judged.
		/// </summary>
		const float GrowthAmountToDurationFactor = 0.5f;
		const float WaterToGrowthDurationFactor = 2f;
		const float StopToGrowthDelay = 1f;

		/// <summary>
		/// Durations of the water-state animations, scaled by how far the state moves.
		/// </summary>
		const float OverwaterAnimDuration = 8f;
		const float DryAnimDuration = 10f;
		
		WaterEffect m_effect;
		WateringState m_state;
		float m_wateringSpeed;
		float m_timeSinceStop;
		/// <summary>
		/// One pending sound, which PopSoundToPlay hands out and clears.
		/// </summary>
		SoundId m_soundToPlay = SoundId.None;
		int m_potIndex;
		float m_startingWater;
		float m_startingAge;
		float m_maxAge;

		float m_fertilizerAgeIncrease;
		
		/// <summary>
		/// Animates waterInfo.m_waterState while the state is ChangingWaterState.
		/// </summary>
		CubicInterpolator m_waterInterpolator = new CubicInterpolator(0);

		public WateringController(WaterEffect effect, CubicInterpolator ageInterp)
		{
			m_effect = effect;
			m_state = WateringState.Inactive;
			m_wateringSpeed = 0f;
			m_timeSinceStop = 0f;
			m_soundToPlay = SoundId.None;
			m_startingWater = 0f;
			m_startingAge = 0f;
			m_maxAge = 0f;
			m_fertilizerAgeIncrease = 0f;
		}

		/// <summary>
		/// Ignored unless Inactive, so a watering already in progress is not restarted; the
		/// starting water and age become the baseline for judging growth later.
		/// </summary>
		public void Start(ref WaterInfo waterInfo, int potIndex, float currentAge, float maxAge)
		{
			if(m_state != WateringState.Inactive)
			{
				return;
			}

			m_potIndex = potIndex;
			m_startingWater = waterInfo.m_current;
			m_startingAge = currentAge;
			m_maxAge = maxAge;
			m_wateringSpeed = 0f;
			m_timeSinceStop = 0f;
			waterInfo.m_beingWatered = true;
			m_effect.Start();
			m_state = WateringState.Watering;

		}

		/// <summary>
		/// Acts only while Watering; the effect stops at once, but speed decays and water keeps
		/// being added during WateringStopping.
		/// </summary>
		public void Stop(ref WaterInfo waterInfo)
		{
			if(m_state != WateringState.Watering)
			{
				return;
			}
			waterInfo.m_beingWatered = false;
			m_effect.Stop();
			m_state = WateringState.WateringStopping;			
		}
		
		/// <summary>
		/// Returns false and changes nothing unless Inactive. No water is added; the state goes
		/// straight to WaitingForGrowth and the fertilizer sound is queued.
		/// </summary>
		public bool Fertilize(ref WaterInfo waterInfo, float currentAge, float maxAge, float ageIncrease)
		{
			if(m_state != WateringState.Inactive)
			{
				return false;
			}
			m_startingWater = waterInfo.m_current;
			m_startingAge = currentAge;
			m_maxAge = maxAge;
			m_fertilizerAgeIncrease = ageIncrease;
			
			m_wateringSpeed = 0f;
			m_timeSinceStop = 0f;

			m_state = WateringState.WaitingForGrowth;
			
			m_soundToPlay = SoundId.Fertilizer;
			
			return true;
		}

		/// <summary>
		/// The effect updates even while Inactive, but Inactive returns early, so water is added
		/// only in the active states.
		/// </summary>
		public void Update(ref WaterInfo waterInfo, float dt, double localTime, ref CubicInterpolator ageInterpolator)
		{
			m_effect.Update(dt);
			
			switch(m_state)
			{
				case WateringState.Inactive: return;
				case WateringState.Watering: m_wateringSpeed += WateringAcceleration * dt; break;
				case WateringState.WateringStopping:
					{
						m_timeSinceStop += dt;
						m_wateringSpeed += WateringDecceleration * dt;
						
						// After one unit of wind-down, the water level is judged and the next
						// state is chosen.
						if(m_timeSinceStop >= StopToGrowthDelay)
						{
							m_state = ProcessWateringStopped(ref waterInfo, localTime, ref ageInterpolator);
						}
						break;
					}
				case WateringState.WaitingForGrowth: 
					{	
						m_timeSinceStop += dt;
						
						// Fires only on the frame the timer crosses 2, e.g. going from 1.95 to
						// 2.05 with dt 0.1, so the success sound is queued once.
						if(m_timeSinceStop >= WaterToGrowthDurationFactor && m_timeSinceStop - dt < WaterToGrowthDurationFactor)
						{
							m_soundToPlay = SoundId.WateringSuccess;
						}
						
						// At 4.5 the growth starts and the state becomes Growing, so this branch
						// runs no further.
						if(m_timeSinceStop >= 4.5f)
						{
							StartFertilizerGrowth(ref ageInterpolator);
						}
						
						break; 
					}
				case WateringState.Growing: 
					{
						//	If growth has been cancelled === ageIterpolator.active = false;
						if(!ageInterpolator.m_active || ageInterpolator.m_current > m_maxAge)
						{
							// Forcing the interpolator off when it passes m_maxAge keeps the age
							// from rising any more.
							m_state = WateringState.Inactive;
							ageInterpolator.m_active = false;
						}
						break;
					}
				case WateringState.ChangingWaterState: 
					{
						m_waterInterpolator.Update(dt);
						waterInfo.m_waterState = m_waterInterpolator.m_current;
						if(waterInfo.m_waterState > waterInfo.m_overwaterLevel)
						{
							// Stamps the time on every frame the animated state is above the
							// overwater level.
							waterInfo.m_timeLastOverwater = localTime;
						}
						if(!m_waterInterpolator.m_active)
						{
							m_state = WateringState.Inactive;
						}
						break; 
					}
					default: break;
			}
			
			// The clamp keeps deceleration from adding negative water; e.g. speed 0.6 with dt 0.1
			// adds 0.06.
			m_wateringSpeed = Clamp.Do(0f, MaxWateringSpeed, m_wateringSpeed);
			waterInfo.m_current += dt * m_wateringSpeed;

			// A pot whose starting age is about 0 cannot be filled past its overwater level; an
			// older pot can reach PlantParams.MaxWaterAmount.
			float upperBound = m_startingAge > 0.0001f ? PlantParams.MaxWaterAmount : waterInfo.m_overwaterLevel;
			waterInfo.m_current = Math.Min(waterInfo.m_current, upperBound);
		}

		public WateringState GetState() 
		{ 
			return m_state; 
		}

		public bool IsWateringAllowed() 
		{ 
			// Watering input is accepted only when idle or already watering.
			return m_state == WateringState.Inactive || m_state == WateringState.Watering;
		}
		
		/// <summary>
		/// Each check below sees the state left by the one before, so a watering is stopped, then
		/// judged, then its growth or water change is jumped to the end, and the controller always
		/// ends Inactive.
		/// </summary>
		public void TerminateAction(ref WaterInfo waterInfo, double time, ref CubicInterpolator ageInterpolator)
		{
			if(m_state == WateringState.Watering)
			{
				Stop(ref waterInfo);
			}

			if(m_state == WateringState.WateringStopping)
			{
				m_state = ProcessWateringStopped(ref waterInfo, time, ref ageInterpolator);
			}

			if(m_state == WateringState.WaitingForGrowth)
			{
				StartFertilizerGrowth(ref ageInterpolator);
			}
			
			if(m_state == WateringState.Growing)
			{
				CubicInterpolatorUtils.FastFowardToEnd(ref ageInterpolator);
			}
			
			if(m_state == WateringState.ChangingWaterState)
			{
				waterInfo.m_waterState = m_waterInterpolator.m_end;
				if(waterInfo.m_waterState > waterInfo.m_overwaterLevel)
				{
					waterInfo.m_timeLastOverwater = time;
				}
				m_waterInterpolator.m_active = false;
			}
			
			m_state = WateringState.Inactive;
		}
		
		public SoundId PopSoundToPlay() 
		{ 
			// Returns the queued sound once and then resets it to None.
			SoundId id = m_soundToPlay; 
			m_soundToPlay = SoundId.None;
			return id; 
		}
		
		/// <summary>
		/// Grows by the fertilizer increase, capped at m_maxAge; e.g. start 2, increase 3 and max 4
		/// give a target of 4 over 3 * 0.5 * 0.7 = 1.05, since the duration uses the uncapped
		/// increase.
		/// </summary>
		void StartFertilizerGrowth(ref CubicInterpolator ageInterpolator)
		{
			float fertilizerAmount = m_fertilizerAgeIncrease;

			float age = Math.Min(m_startingAge + fertilizerAmount, m_maxAge);
			
			float duration = fertilizerAmount * GrowthAmountToDurationFactor;
			duration *= 0.7f;
			
			ageInterpolator.Start(m_startingAge, age, duration);
			
			m_state = WateringState.Growing;
		}

		WateringState ProcessWateringStopped(ref WaterInfo waterInfo, double localTime, ref CubicInterpolator ageInterpolator)
		{
			// Saves the watering time and level, then picks the outcome in order: overwatered
			// first, then dry, else growth.
			waterInfo.m_lastWateringTime = localTime;
			waterInfo.m_lastWateringLevel = waterInfo.m_current;
			
			// Overwatered.
			if(HasTooMuchWater(waterInfo))
			{
				// The target state is the excess over the overwater level, capped at 1; e.g. an
				// excess of 0.5 from state 0 animates over 8 * 0.5 = 4.
				float waterTarget = Math.Min(waterInfo.m_current - waterInfo.m_overwaterLevel, 1f);
				float waterDelta = waterTarget - waterInfo.m_waterState;
				
				m_waterInterpolator.Start(waterInfo.m_waterState, waterTarget, OverwaterAnimDuration * waterDelta);
				
				m_soundToPlay = SoundId.Overwatered;
				
				return WateringState.ChangingWaterState;
			}
			// Dry.
			else if(IsDry(waterInfo))
			{
				// If we get between 0 and 75% of the way to the overwater mark
				// then the plant wilts.
				float wiltThreshold = Lerp.Do(waterInfo.m_dryLevel, waterInfo.m_overwaterLevel, 0.75f);
				// Measures how far the water got from the dry level toward the wilt threshold;
				// e.g. dry 0, overwater 4, threshold 3, current 1.5 gives 0.5, so state -0.8 moves
				// to -0.4 over 5.
				float wiltFactor = (waterInfo.m_current - waterInfo.m_dryLevel) /
												(wiltThreshold - waterInfo.m_dryLevel);
				float wiltFactorClamped = Clamp.Do(0f, 1f, wiltFactor);
				float waterTarget = waterInfo.m_waterState * (1f - wiltFactorClamped);
				
				m_waterInterpolator.Start(waterInfo.m_waterState, waterTarget, DryAnimDuration * wiltFactorClamped);
				
				m_soundToPlay = SoundId.WateringSuccess;

				return WateringState.ChangingWaterState;
			}
			// Start growing another frame.
			else
			{
				// Growth comes only from water added since Start. With no gain the state is still
				// Growing, and Update ends it unless the age interpolator is already running.
				float wateringEffect = waterInfo.m_current - m_startingWater;
				if(wateringEffect > 0.0001f)
				{
					float growthAmount = WateringUtils.ComputeGrowthFromWater(wateringEffect, m_potIndex);
					
					float newAge = m_startingAge + growthAmount;
					float duration = wateringEffect * WaterToGrowthDurationFactor;
					ageInterpolator.Start(m_startingAge, newAge, duration);
					
					m_soundToPlay = SoundId.WateringSuccess;
				}
				return WateringState.Growing;
			}
		}
		

		/// <summary>
		/// The test is strictly greater, so water exactly at the overwater level does not count as
		/// too much.
		/// </summary>
		bool HasTooMuchWater(WaterInfo waterInfo)
		{
			//If current water is above overwater level
			return waterInfo.m_current > waterInfo.m_overwaterLevel;
		}

		/// <summary>
		/// Tests m_waterState against a small negative tolerance, so a state of exactly 0 is not
		/// dry.
		/// </summary>
		bool IsDry(WaterInfo waterInfo)
		{
			//If current water state is below dry level. 
			return waterInfo.m_waterState < -0.0001f;
		}
	}
}
