namespace FlowerGarden
{
	/// <summary>
	/// A view controller that receives a UIControl's target actions (see UIControl.AddTarget).
	/// </summary>
	public interface IControlTarget
	{
	}
}
