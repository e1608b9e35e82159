/*
 * Declares a UIImageView subclass whose constructor hands frame and name to the base, and a
 * callback type that receives the sending control.
 */
using UnityEngine;

namespace FlowerGarden
{
	public class UIControl : UIImageView
	{
		public delegate void TargetAction(UIControl sender);

		public UIControl(Rect frame, string name)
			: base(frame, name)
		{
		}

		public void AddTarget(IControlTarget target, TargetAction action, UIControlEvents controlEvents)
		{
		}

		public void RemoveTarget(IControlTarget target, TargetAction action, UIControlEvents controlEvents)
		{
		}
	}
}
