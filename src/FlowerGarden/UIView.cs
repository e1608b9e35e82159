/*
 * Keeps a tree of rectangular views with parent links and draws it recursively, each child offset
 * by its parent's frame origin. The subview methods detach a view from any earlier parent before
 * inserting it, so a view sits in one list only and its superview names that list's owner. Screen
 * positions come from walking superview links and summing ancestor origins, with scroll views
 * adjusting the offset through ScrolledOffset. HitTest checks only the view itself, against its
 * hit area and the interaction flags of its whole ancestor chain. The GetValue and SetValue
 * methods map animated parameters onto fields and properties.
 */
using System;
using System.Collections.Generic;
using LanvaNor;
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
	public class CALayer
	{
		public float cornerRadius;
		public bool masksToBounds;
		public Color borderColor;
		public float borderWidth;
		public Vec2 anchorPoint;
		public Vec2 position;
		
		public CALayer()
		{
		}
	}
	
	public class UIView
	{
		public int tag;
		public Rect frame;
		public Vec2 contentOffset;
		public Size contentSize;
		public bool clipsToBounds;
		public bool userInteractionEnabled = true;
		public Mat4 transform = Mat4.Identity;
		public Color backgroundColor = Color.White;
		public float alpha = 1f;
		public bool clearsContextBeforeDrawing = false;
		public bool enabled = true;
		public float scale = 1.0f;
		public bool hidden = false;
		public bool opaque = false;
		public List<UIView> subviews = new List<UIView>();
		public CALayer layer = null;
		
		// Added stuff
		public float rotation = 0f;
		public bool inheritScale = false;
		private string debugName;
		public UIView superview = null;
		public Rect? hitTarget; // area responding to touches, frame is used when not set
		public static UIView touchTarget = null; // global static view of selected target

		#region Constructors
		
		public UIView(string name)
		{
			this.debugName = name;
		}
		
		public UIView(Rect frame, string name)
		{
			this.frame = frame;
			this.debugName = name;
		}
		
		#endregion
		#region Render Tree (Medieval version)

		public void RemoveAllSubviews()
		{
			// Parent links are cleared before the list is emptied, so no removed view still points
			// here.
			foreach(UIView view in subviews)
			{
				view.superview = null;
			}
			this.subviews.Clear();
		}
		
		public void RemoveSubview(UIView subview)
		{
			// The link is cleared even when subview was not in this list.
			this.subviews.Remove(subview);
			subview.superview = null;
		}

		public void RemoveFromSuperview()
		{
			if(superview != null)
			{
				superview.RemoveSubview(this);
			}
		}

		public void AddSubview(UIView subview)
		{
			// Re-adding a view that is already a child moves it to the end of the list, where it
			// is drawn last.
			RemoveFromPreviousSuperview(subview);
			this.subviews.Add(subview);
			subview.superview = this;
		}
		
		public void InsertSubview(UIView view, int atIndex)
		{
			RemoveFromPreviousSuperview(view);
			// atIndex counts positions after the view has left any earlier parent, this one
			// included.
			subviews.Insert(atIndex, view);
			view.superview = this;
		}
		
		public void InsertSubview(UIView view, UIView belowSubview)
		{
			int index = 0;
			bool found = false;
			for(int i=0, count=subviews.Count; i<count; i++)
			{
				if(subviews[i] == belowSubview)
				{
					index = i;
					found = true;
					break;
				}
			}
			
			if(!found)
			{
				// When belowSubview is not a child, the view goes to the end.
				index = subviews.Count;
			}
			
			// Index was found before detaching; if the view is already in this list before
			// belowSubview, removing it moves everything, so the index is moved one place back.
			AdjustIndexForDetach(view, ref index);
			RemoveFromPreviousSuperview(view);
			subviews.Insert(index, view);
			view.superview = this;
		}
		
		public void InsertSubviewAbove(UIView view, UIView belowSubview)
		{
			int index = 0;
			bool found = false;
			for(int i=0, count=subviews.Count; i<count; i++)
			{
				if(subviews[i] == belowSubview)
				{
					// Example: with [A, B, C], inserting A above B finds 2, which drops to 1
					// because A sits at 0; removing A and inserting gives [B, A, C].
					index = i + 1;
					found = true;
					break;
				}
			}
			
			if(!found)
			{
				index = subviews.Count;
			}
			
			AdjustIndexForDetach(view, ref index);
			RemoveFromPreviousSuperview(view);			
			subviews.Insert(index, view);
			view.superview = this;
		}
		
		private void AdjustIndexForDetach(UIView view, ref int index)
		{
			// Only this view's own list shifts when the view is detached; another parent's list
			// does not affect the index.
			if(view.superview == this)
			{
				int current = subviews.IndexOf(view);
				if(current >= 0 && current < index)
				{
					index--;
				}
			}
		}
		
		private void RemoveFromPreviousSuperview(UIView view)
		{
			if(view.superview != null)
			{
				view.superview.RemoveSubview(view);
			}
		}
		
		public UIView ViewWithTag(int tag)
		{
			// Searches direct children only and returns the first match, or null.
			foreach(UIView view in subviews)
			{
				if(view.tag == tag)
				{
					return view;
				}
			}
			
			return null;
		}
		
		public void CancelAllAnimationsRecursively()
		{
			UIAnimationPlayer.Instance.CancelAnimations(this);
		}

		#endregion
		#region Parameter Modifiers

		public float x
		{
			get
			{
				return GetX();
			}
			set
			{
				SetX(value);
			}
		}
		
		public float GetX()
		{
			return frame.left;
		}
		
		public void SetX(float value)
		{
			// Right is set first because Width is read from the current frame; a frame from 10 to
			// 60 moved to 100 becomes 100 to 150, keeping width 50.
			frame.right = value + frame.Width;
			frame.left = value;
		}

		public float y
		{
			get
			{
				return GetY();
			}
			set
			{
				SetY(value);
			}
		}
		
		public float GetY()
		{
			return frame.bottom;
		}
		
		public void SetY(float value)
		{
			// Same order as SetX: top is computed from the current height before bottom moves.
			frame.top = value + frame.Height;
			frame.bottom = value;
		}

		public float width
		{
			get
			{
				return GetWidth();
			}
			set
			{
				SetWidth(value);
			}
		}
		
		public float GetWidth()
		{
			return frame.Width;
		}
		
		public void SetWidth(float value)
		{
			// The left edge stays fixed.
			frame.right = frame.left + value;
		}

		public float height
		{
			get
			{
				return GetHeight();
			}
			set
			{
				SetHeight(value);
			}
		}
		
		public float GetHeight()
		{
			return frame.Height;
		}
		
		public void SetHeight(float value)
		{
			// The bottom edge stays fixed.
			frame.top = frame.bottom + value;
		}
		
		public Vec2 center
		{
			get
			{
				return frame.Center();
			}
			set
			{
				// Rebuilds the frame around the new centre with the current width and height.
				Rect.RectAtCenter(out frame, value, GetWidth(), GetHeight());
			}
		}

		#endregion
		#region Utilities

		/// <summary>
		/// convert point from screen to coordinate system
		/// </summary>
		/// <param name="point">Screen point</param>
		/// <returns>Point converted into coordinate system of self</returns>
		public Vec2 ConvertPoint(Vec2 point)
		{
			return TotalOffset(point);
		}

		public void SetNeedsDisplay()
		{
		}

		#endregion
		#region Functionality

		public Vec2 TotalOffset(Vec2 offset)
		{
			// Calculates the screen position relative to (bl) (which may not be zero due to negative framevalues)
			
			// We are overriding offset with each level up the stack (hence we modifying it's value) working
			// back to the root.
			
			if(superview == null) return offset;
			// A scroll view adjusts the offset before its own origin is added.
			if(superview is UIScrollView) offset = superview.ScrolledOffset(offset);
			// Each ancestor adds its frame's left and bottom: a view inside a parent at (10, 20)
			// inside a root at (5, 5) gets (15, 25) from a zero offset, and the view's own origin
			// is not included.
			Vec2 point = offset + new Vec2(superview.frame.left, superview.frame.bottom);
			return superview.TotalOffset(point);
		}
		
		protected Vec2 NewOffset(Vec2 offset)
		{
			// Children are drawn at this offset plus this view's origin, the same sum TotalOffset
			// builds.
			return offset + new Vec2(frame.left, frame.bottom);
		}
		
		/// <summary>
		/// The base view leaves the offset unchanged.
		/// </summary>
		protected virtual Vec2 ScrolledOffset(Vec2 offset)
		{
			return offset;
		}
		
		#endregion
		#region Rendering

		public virtual void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
		{
			// A hidden view hides its whole subtree.
			if(hidden) { return; }
			
			foreach(UIView subview in subviews)
			{
				subview.Draw(graphicsDevice, NewOffset(offset));
			}
		}

		public Rect GetBounds()
		{
			// TotalOffset covers ancestors only, so adding this frame gives the view's rectangle
			// on screen.
			return frame + this.TotalOffset(Vec2.Zero);
		}

		public Rect GetHitBounds()
		{
			// Return area that responds to user interaction
			Rect ret;
			if(this.hitTarget.HasValue)
			{
				ret = this.hitTarget.Value;
			}
			else
			{
				ret = this.frame;
			}
			return ret + this.TotalOffset(Vec2.Zero);
		}
		
		public virtual UIView HitTest(Vec2 point)
		{
			// Only this view is tested, never its subviews; the result is this view or null.
			if(this.hidden || !this.enabled)
			{
				return null;
			}
			if(!IsUserInterationEnabled())
			{
				return null;
			}
			if(!GetHitBounds().Contains(point))
			{
				return null;
			}
			
			return this;
		}
		
		protected bool IsUserInterationEnabled()
		{
			// Any ancestor with interaction disabled disables the view too.
			if(!this.userInteractionEnabled)
			{
				return false;
			}
			if(this.superview != null)
			{
				return this.superview.IsUserInterationEnabled();
			}
			return true;
		}

		#endregion
		#region "Animation"
		
		public float GetValueFloat(AnimatedParam param)
		{
			switch(param)
			{
			case AnimatedParam.Alpha:
				return alpha;
			case AnimatedParam.Rotation:
				return rotation;
			case AnimatedParam.Scale:
				return scale;
			case AnimatedParam.X:
				return this.x;
			case AnimatedParam.Y:
				return this.y;
			default:
				// Unlisted parameters read as zero; the other getters likewise fall back to zero
				// or identity.
				return 0.0f;
			}
		}
		
		public Vec2 GetValueVector2(AnimatedParam param)
		{
			switch(param)
			{
			case AnimatedParam.Center:
				return this.center;
			}
			return Vec2.Zero;
		}
		
		public Mat4 GetValueMatrix(AnimatedParam param)
		{
			switch(param)
			{
			case AnimatedParam.Transform:
				return this.transform;
			}
			return Mat4.Identity;
		}
		
		public Rect GetValueRect(AnimatedParam param)
		{
			switch(param)
			{
			case AnimatedParam.Frame:
				return this.frame;
			}
			return Rect.Zero;
		}
		
		public void SetValue(AnimatedParam param, float value)
		{
			switch(param)
			{
			case AnimatedParam.Alpha:
				this.alpha = value;
				break;
			case AnimatedParam.Rotation:
				this.rotation = value;
				break;
			case AnimatedParam.Scale:
				this.scale = value;
				break;
			case AnimatedParam.X:
				// X and Y go through the properties, so the frame moves and keeps its size.
				this.x = value;
				break;
			case AnimatedParam.Y:
				this.y = value;
				break;
			}
		}
		
		public void SetValue(AnimatedParam param, bool value)
		{
			switch(param)
			{
			case AnimatedParam.Enabled:
				this.enabled = value;
				break;
			}
		}
		
		public void SetValue(AnimatedParam param, Vec2 value)
		{
			switch(param)
			{
			case AnimatedParam.Center:
				this.center = value;
				break;
			}
		}
		
		public void SetValue(AnimatedParam param, Mat4 value)
		{
			switch(param)
			{
			case AnimatedParam.Transform:
				this.transform = value;
				break;
			}
		}
		
		public void SetValue(AnimatedParam param, Rect value)
		{
			switch(param)
			{
			case AnimatedParam.Frame:
				this.frame = value;
				break;
			}
		}
		
		#endregion
	}
}
