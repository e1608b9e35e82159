namespace FlowerGarden
{
	/// <summary>
	/// The watering animation as the watering controller drives it: Start when watering
	/// begins, Stop when it ends, Update every frame (also while inactive, so the last drops can
	/// finish falling).
	/// </summary>
	public abstract class WaterEffect
	{
		public abstract void Start();

		/// <summary>
		/// Stops pouring; the drops already in the air fall on.
		/// </summary>
		public void Stop()
		{
			Stop(false);
		}

		/// <summary>
		/// Stops pouring. With immediately set, the drops in the air are removed as well and no
		/// closing sound is played (used when the screen is left).
		/// </summary>
		public abstract void Stop(bool immediately);

		public abstract void Update(float dt);
	}
}
