/*
 * Provides accelerometer types shaped like the Windows Phone sensor API: Start and Stop only set
 * the Active flag, and a reading carries an acceleration vector and a timestamp that only this
 * assembly can set.
 */
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Devices.Sensors
{
	public class AccelerometerFailedException : Exception
	{
		public AccelerometerFailedException ()
		{
		}
	}
	
	public sealed class Accelerometer
	{
		private bool active = false;
		
		public Accelerometer ()
		{
		}
        
        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;
        
        public bool Active {
			get { return active; }
		}
		
		public void Start()
		{
            active = true;       
		}
		
		public void Stop()
		{
            active = false;
		}
	}
	
	public struct AccelerometerReading : ISensorReading {

        public Vector3 Acceleration { get;internal set; }

        public DateTimeOffset Timestamp { get; internal set; }
    }

    /// <summary>
    /// Carries one reading; T must implement ISensorReading.
    /// </summary>
    public class SensorReadingEventArgs<T> : EventArgs
        where T : ISensorReading
    {
		public SensorReadingEventArgs () {}
        
        public T SensorReading{get;set;}
    }
}
