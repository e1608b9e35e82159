/*
 * Pairs a root view with a tab bar item, whose buttonRect and text the tab bar controller uses,
 * and offers empty virtual appearance hooks for subclasses to override.
 */
namespace FlowerGarden
{
	public class UIViewController
	{
		public string title;
		public UIView view = new UIView("view");
		public UITabBarItem tabBarItem = new UITabBarItem();
		
		public UIViewController() { }
		
		
		public virtual void TabViewControllerWillAppear() { }
		public virtual void TabViewControllerDidAppear() { }
		public virtual void TabViewControllerWillDisappear() { }
		public virtual void TabViewControllerDidDisappear() { }
		
		
		public virtual void ViewWillAppear(bool animated) { }
		public virtual void ViewDidAppear(bool animated) { }
		public virtual void ViewWillDisappear(bool animated) { }
		public virtual void ViewDidDisappear(bool animated) { }
		
		public virtual void Dealloc()
		{
			// After Dealloc both references are null.
			this.view = null;
			this.tabBarItem = null;
		}
	}
}
