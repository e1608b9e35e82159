/*
 * Turns raw touch, Escape-key and accelerometer input into events for the current ITouchHandler
 * and the parent view controller. Update runs once per frame: it redirects touches to an alert or
 * message while one is shown, cancels the old handler's touch when one appears, then dispatches
 * presses, moves and releases in that order. Two touch slots track a primary and a secondary
 * finger, from which single-touch and two-touch (center and distance) events are built.
 * Accelerometer readings, from the sensor event or pushed by UpdateAccelerometer, are checked for
 * shakes measured from the time StartAccelerometer ran.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Devices.Sensors;

namespace FlowerGarden
{
	public class OpenGLView : UIView
	{	
		/// <summary>
		/// Accelerations are compared as squared lengths, which avoids a square root; ShakeTimeout
		/// is in seconds.
		/// </summary>
		private const float ShakeThreshold = 1.6f;
		private const float ShakeThresholdSquared = ShakeThreshold*ShakeThreshold;
		private const float ShakeTimeout = 0.2f;
		
		private GraphicsDevice m_graphicsDevice;
		private RootViewController m_parentViewController;
		
		public MessageViewController m_messageViewController;
		
		/// <summary>
		/// Slot 0 is the primary finger, slot 1 the second finger; null marks an empty slot, and a
		/// third finger is ignored.
		/// </summary>
		private TouchLocation?[] m_touches = new TouchLocation?[2];
		private SingleTouchEvent m_singleTouchEvent;
		private TwoTouchEvent m_twoTouchEvent;
		public ITouchHandler m_touchHandler;
		
		/// <summary>
		/// These three flags hold the previous frame's state, so Update can react only on the frame
		/// a state first turns on.
		/// </summary>
		bool m_isDisplayingAlert;
		bool m_isDisplayingMessage;
		bool m_isBackButtonPressed;
		
		public float m_xForce;
		
		private	Vec4 m_lastAcceleration;
		private double m_lastBigAccelerationTimestamp;
		private Microsoft.Devices.Sensors.Accelerometer accelSensor;
		private bool accelActive;
		/// <summary>
		/// Set by StartAccelerometer; reading timestamps are turned into seconds since this moment.
		/// </summary>
		private System.DateTime originDateTime;

		public OpenGLView( GraphicsDevice graphicsDevice, RootViewController parentViewController ) : base("openGL")
		{
			m_graphicsDevice = graphicsDevice;
			m_parentViewController = parentViewController;
			accelSensor = new Microsoft.Devices.Sensors.Accelerometer();
			accelSensor.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(AccelerometerReadingChanged);
		}

		public int height
		{
			get
			{
				return DeviceParams.ScreenHeight;
			}
		}

		public bool multipleTouchEnabled { get; set; }
		
		public void Update( float deltaTime, KeyboardState kbState, GamePadState padState, TouchCollection touchState )
		{
			ITouchHandler savedTouchHandler = m_touchHandler;
			bool messageDisplayed = (m_messageViewController != null ? m_messageViewController.IsMessageDisplayed() : false);
			bool alertDisplayed = UIAlertView.IsDisplayed();
			bool backPressed = kbState.IsKeyDown( Keys.Escape ) && ( UIView.touchTarget == null );
			
			if( alertDisplayed )
			{
				m_touchHandler = UIAlertView.TouchHandler();
			}
			else if( messageDisplayed )
			{
				m_touchHandler = m_messageViewController;
			}
			
			// touch cancel
			if (alertDisplayed && !m_isDisplayingAlert || messageDisplayed && !m_isDisplayingMessage) 
			{
				// Fires only on the frame an alert or message first appears (&& binds tighter than
				// ||): the handler in use before it gets TouchCancelled with the last single-touch
				// event.
				touchesCancelled( savedTouchHandler, touchState );
			}
			
			// back button
			if (backPressed && !m_isBackButtonPressed)
			{
				// Only the first frame Escape is down counts, so holding it fires once, and only
				// while no UIView has a touch target.
				OnBackButton();
			}
			
			// m_isDisplayingAlert still has the previous frame's value during these calls, since
			// it is refreshed below.
			touchesBegan(touchState);
			touchesMoved(touchState);
			touchesEnded(touchState);
			
			if (alertDisplayed || messageDisplayed)
			{
				// Restores the normal handler so the alert or message only borrows it for this
				// frame's dispatch.
				m_touchHandler = savedTouchHandler;
			}
			
			m_isDisplayingAlert = alertDisplayed;
			m_isDisplayingMessage = messageDisplayed;
			m_isBackButtonPressed = backPressed;
		}
		
		public void WillAppear()
		{
			// Clearing both slots makes the next press start a fresh single touch in slot 0.
			m_touches[0] = m_touches[1] = null;
		}
		                                            
		private void touchesBegan( TouchCollection touches )
		{
			if( m_touchHandler == null )
			{
				return;
			}

			for( int i = 0; i < touches.Count; ++i )
			{
				TouchLocation touch = touches[i];
				
				if( touch.State != TouchLocationState.Pressed )
					continue;
				
				if( m_touches[0] == null )
				{
					m_touches[0] = touch;
					m_singleTouchEvent = new SingleTouchEvent();
				Vector2 pos = touch.Position;
					m_singleTouchEvent.m_startPos = m_singleTouchEvent.m_pos = new Vec2( pos.X, pos.Y );
					m_singleTouchEvent.m_timestamp = UnityEngine.Time.time;

					m_touchHandler.TouchBegan( m_singleTouchEvent );

					if( !m_isDisplayingAlert )
					{
						m_parentViewController.TouchBegan( m_singleTouchEvent );
					}
				}
				else if( m_touches[1] == null )
				{
					// A second finger cancels the single touch on the handler and starts a
					// two-touch event; e.g. fingers at (100,200) and (160,280) give diff (60,80),
					// center (130,240) and distance 100.
					m_touches[1] = touch;
					
					m_touchHandler.TouchCancelled( m_singleTouchEvent );

					m_twoTouchEvent = new TwoTouchEvent();
					Vector2 pos0 = m_touches[0].Value.Position, pos1 = m_touches[1].Value.Position;
					Vec2 diff = new Vec2( pos1.X - pos0.X, pos1.Y - pos0.Y );
					Vec2 center = new Vec2( pos0.X, pos0.Y ) + (0.5f * diff);
					float dist = Vec2.Length( diff );
					m_twoTouchEvent.m_dist = m_twoTouchEvent.m_distStart = dist;
					m_twoTouchEvent.m_center = m_twoTouchEvent.m_centerStart = center;

					m_touchHandler.TwoTouchBegan( m_twoTouchEvent );
				}
			}
		}

		private void touchesMoved( TouchCollection touches )
		{
			if( m_touchHandler == null )
			{
				return;
			}
				
			for( int i = 0; i < touches.Count; ++i )
			{
				TouchLocation touch = touches[i];
				if( touch.State != TouchLocationState.Moved )
					continue;
				
				// A Moved report for the primary finger at its stored position is skipped; the
				// second finger is not filtered this way.
				if( m_touches[0] != null )
				{
					if( touch.Id == m_touches[0].Value.Id )
					{
				if( m_touches[0].Value.Position == touch.Position )
						continue;
					}
				}
				
				if( m_touches[0] != null )
				{
					if( touch.Id == m_touches[0].Value.Id )
					{
						m_touches[0] = touch;
						
						Vector2 pos = touch.Position;
						Vec2 pos2 = new Vec2( pos.X, pos.Y );
						// The delta is measured from the previous reported position, not from
						// m_startPos.
						m_singleTouchEvent.m_delta = pos2 - m_singleTouchEvent.m_pos;
						m_singleTouchEvent.m_pos = pos2;
						m_singleTouchEvent.m_timestamp = UnityEngine.Time.time;
						
						m_touchHandler.TouchMoved( m_singleTouchEvent );

						if( !m_isDisplayingAlert )
						{
							m_parentViewController.TouchMoved( m_singleTouchEvent );
						}
						
						// Skips the slot 1 check, since one touch can match only one slot.
						continue;
					}
				}
				
				if( m_touches[1] != null )
				{
					if( touch.Id == m_touches[1].Value.Id )
					{
						m_touches[1] = touch;

						// Moving the first finger alone updates only slot 0; the two-touch values
						// are recomputed when the second finger moves, using slot 0's latest
						// position. E.g. distance 100 becoming 110 gives m_deltaDist 10.
						Vector2 pos0 = m_touches[0].Value.Position, pos1 = m_touches[1].Value.Position;
						Vec2 diff = new Vec2( pos1.X - pos0.X, pos1.Y - pos0.Y );
						Vec2 center = new Vec2( pos0.X, pos0.Y ) + (0.5f * diff);
						float dist = Vec2.Length( diff );
						m_twoTouchEvent.m_deltaCenter = center - m_twoTouchEvent.m_center;
						m_twoTouchEvent.m_deltaDist = dist - m_twoTouchEvent.m_dist;
						m_twoTouchEvent.m_center = center;
						m_twoTouchEvent.m_dist = dist;
						
						m_touchHandler.TwoTouchMoved( m_twoTouchEvent );
					}
				}
			}
		}
		
		private void touchesEnded( TouchCollection touches )
		{
			if( m_touchHandler == null )
			{
				return;
			}

			for( int i = 0; i < touches.Count; ++i )
			{
				TouchLocation touch = touches[i];
				if( touch.State != TouchLocationState.Released )
					continue;
				
				if( m_touches[0] != null )
				{
					if( touch.Id == m_touches[0].Value.Id )
					{
						// Releasing the primary finger empties both slots, so TwoTouchEnded is not
						// sent and a later release of the second finger matches nothing.
						m_touches[0] = m_touches[1] = null;
				
				Vector2 pos = touch.Position;
						Vec2 pos2 = new Vec2( pos.X, pos.Y );
						m_singleTouchEvent.m_delta = pos2 - m_singleTouchEvent.m_pos;
						m_singleTouchEvent.m_pos = pos2;
						m_singleTouchEvent.m_timestamp = UnityEngine.Time.time;
					
						m_touchHandler.TouchEnded( m_singleTouchEvent );

						if( !m_isDisplayingAlert )
						{
							m_parentViewController.TouchEnded( m_singleTouchEvent );
						}
						
						continue;
					}
				}
				
				if( m_touches[1] != null )
				{
					if( touch.Id == m_touches[1].Value.Id )
					{
						// Slot 0 stays filled, so later moves of the first finger keep producing
						// single-touch events.
						m_touches[1] = null;
						m_touchHandler.TwoTouchEnded( m_twoTouchEvent );
					}
				}
			}
		}
		
		/// <summary>
		/// Goes to the handler passed in rather than m_touchHandler, so the handler being replaced
		/// by an alert or message gets the cancel.
		/// </summary>
		private void touchesCancelled( ITouchHandler touchHandler, TouchCollection touches )
		{
			if( touchHandler == null )
			{
				return;
			}
			
			touchHandler.TouchCancelled( m_singleTouchEvent );
		}
		                                            
		/// <summary>
		/// Back presses are dropped when there is no handler or while the parent is in its
		/// tutorial.
		/// </summary>
		private void OnBackButton()
		{
			if( m_touchHandler == null )
			{
				return;
			}
			
			if (m_parentViewController.IsInTutorial())
			{
				return;
			}
			
			m_touchHandler.BackButton();
		}
		
		/// <summary>
		/// Wraps Unity's current acceleration in a reading stamped with the current time and feeds
		/// it to the same shake check as the sensor event.
		/// </summary>
		public void UpdateAccelerometer()
		{
			if(!accelSensor.Active)
			{
				return;	
			}
			
			UnityEngine.Vector3 acceleration = UnityEngine.Input.acceleration;
			AccelerometerReading reading = new AccelerometerReading();
            reading.Acceleration = new Vector3(acceleration.x, acceleration.y, acceleration.z);
            reading.Timestamp = new DateTimeOffset(System.DateTime.Now);
			 
		    SensorReadingEventArgs<AccelerometerReading> e = new SensorReadingEventArgs<AccelerometerReading>();
		    e.SensorReading = reading;	
			AccelerometerReadingChanged(accelSensor, e);
		}
		
		public void AccelerometerReadingChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
		{
			Vector3 acceleration = e.SensorReading.Acceleration;
			// Needs StartAccelerometer to have set originDateTime first.
			double timeStamp = (e.SensorReading.Timestamp.DateTime-originDateTime).TotalSeconds;
			
			m_xForce = acceleration.X;
			Vec4 curAcceleration = new Vec4(acceleration.X, acceleration.Y, acceleration.Z);
					
			// Compare the current acceleration to the threshold
			float accelerationSquared = Vec4.LengthSquared(curAcceleration);
			// E.g. (1.2, 1.2, 0) has squared length 2.88, above 2.56, so it counts as big.
			if (accelerationSquared < ShakeThresholdSquared)
					return;
			
			// See if it's been too long since we saw a big acceleration
			if ((timeStamp - m_lastBigAccelerationTimestamp) <= ShakeTimeout)
			{
				// See if the directions are opposite
				float dot = Vec4.Dot3(curAcceleration, m_lastAcceleration);
				// A dot product of zero or below means the two big readings point at least
				// perpendicular to each other.
				if (dot <= 0.0f)
				{
					if (m_touchHandler != null)
						m_touchHandler.Shake((float)timeStamp);
				}
			}
			else
			{
				// Too long.  Just record the stamp for later comparison.
				m_lastAcceleration = curAcceleration;
				// The reference reading is replaced only here, so the 0.2 s window is measured
				// from the first big reading of a burst: big readings at 1.00 s and, pointing the
				// other way, 1.15 s give a shake, while one at 1.25 s becomes the new reference.
				m_lastBigAccelerationTimestamp = timeStamp;
			}		        
		}
		
		/// <summary>
		/// If starting fails with a sensor or access error, accelActive stays false and
		/// originDateTime is not set.
		/// </summary>
		public void StartAccelerometer()
		{
			try
			{
				accelSensor.Start();	
				accelActive = true;
				
				originDateTime = System.DateTime.Now;
				
			} catch (Microsoft.Devices.Sensors.AccelerometerFailedException e)
			{
				accelActive = false;
			} catch (UnauthorizedAccessException e)
			{
				accelActive = false;
			}
		}
		
		/// <summary>
		/// Stops only a sensor that started, and a sensor failure while stopping is swallowed.
		/// </summary>
		public void StopAccelerometer()
		{
			if(accelActive)
			{
				try
				{
					accelSensor.Stop();	
				} catch (Microsoft.Devices.Sensors.AccelerometerFailedException e)
				{
				}
			}
		}
	}
}
