/*
 * Builds a scrolling table from a data source: on the first Draw or on ReloadData, Initialize asks
 * the source for sections, titles, rows and cells, then stores the total content height. Sections
 * are stacked under an optional header view, each drawing a grey title bar and its cells, and both
 * sections and cells skip drawing when off screen. A touch is mapped to a cell by taking away the
 * header height and then each section's height in turn. Draw highlights the cell only after a
 * short delay, a large vertical move drops it, and a touch that ends on it is reported to
 * DidSelectRowAtIndexPath.
 */
using System;
using LanvaNor;
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
	public class UITableView : UIScrollView
	{
		#region Fields
		
		/// <summary>
		/// Seconds a touched cell waits before Draw highlights it, so a touch that becomes a scroll
		/// within that time shows no highlight.
		/// </summary>
		private const float selectionDelay = 0.1f;
		
		private bool initialized = false;
		/// <summary>
		/// Screen position of the table content including scroll; each Draw sets it and TouchBegan
		/// reads it to turn touches into content coordinates.
		/// </summary>
		private Vec2 drawOffset;
		private UITableViewDelegate dataSource;
		private UITableViewSection[] sections; // initialized during first call to Draw
		
		public float rowHeight = 0.0f; // not implemented atm.
		public UIView tableHeaderView = null;
		public UITableViewCellSeparatorStyle separatorStyle; // not implemented atm.
		
		public NSIndexPath? indexPathForSelectedRow;
		private UITableViewCell selectedCell = null;
		private Vec2 selectedPos;
		/// <summary>
		/// Cell hit by TouchBegan but not yet highlighted; selectionTime records when it was
		/// touched.
		/// </summary>
		private UITableViewCell toBeSelectedCell = null;
		private DateTime selectionTime;

		#endregion
		#region Constructor
		
		public UITableView(string name, UITableViewDelegate dataSource) : base(name)
		{
			this.dataSource = dataSource;
		}
		
		#endregion
		#region Private Methods

		// Initializes all tableview cells and sections
		private void Initialize()
		{
			// Builds everything anew, so ReloadData replaces all earlier sections and cells.
			int sectionCount = dataSource.NumberOfSectionsInTableView(this);
			sections = new UITableViewSection[sectionCount];
			
			// Allocate and initialize NSIndexPath
			NSIndexPath indexPath;
			indexPath = new NSIndexPath();
			
			// Iterate through all sections and their cells and initialize them
			for(int i = 0; i < sectionCount; i++)
			{
				// Get section information
				string sectionTitle = dataSource.TitleForHeaderInSection(this, i);
				int cellCount = dataSource.NumberOfRowsInSection(this, i);
				UITableViewSection section = new UITableViewSection(sectionTitle, cellCount);
				sections[i] = section;
				
				indexPath.section = i;
				
				// Iterate through array of cells for this section and initialize them
				for(int j = 0; j < cellCount; j++)
				{
					indexPath.row = j;
					// WillDisplayCell is called once per cell at build time, not when the cell
					// scrolls into view.
					UITableViewCell cell = dataSource.CellForRowAtIndexPath(this, indexPath);
					cell.indexPath = indexPath;
					section.cells[j] = cell;
					dataSource.WillDisplayCell(this, cell, indexPath);
				}
			}
			
			// sections must be filled before CalculateVirtualSize, which sums their heights.
			initialized = true;
			virtualSize = CalculateVirtualSize();
		}

		#endregion
		#region Public Methods

		public override Vec2 CalculateVirtualSize()
		{
			// Height is the header view's height plus each section's height; three untitled
			// sections of two 44-high cells with no header give 264.
			Vec2 ret = new Vec2(frame.Width, 0.0f);
			
			if (tableHeaderView != null) {
				ret.y += tableHeaderView.frame.Height;
			}
			for(int i=0; i<sections.Length; i++)
			{
				ret.y += sections[i].Height();
			}
			return ret;
		}
		
		public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
		{
			if (this.hidden) {
				return;
			}
			base.Draw(graphicsDevice, offset);
			
			// offset becomes this view's screen origin; sections are placed from it plus the
			// scroll position.
			offset += frame.origin;
			drawOffset = offset + scrollPosition;

			// Initialize sections and cells if not yet done
			if(!initialized)
			{
				Initialize();
			}

			if (tableHeaderView != null) {
				tableHeaderView.Draw(graphicsDevice, drawOffset);
				// Sections are pushed down by the header height, but drawOffset is not, so
				// TouchBegan skips the header itself.
				offset.y += tableHeaderView.frame.Height;
			}

			// Draw all sections with their cells
			for(int i = 0; i < sections.Length; i++)
			{
				sections[i].Draw(graphicsDevice, offset + scrollPosition, alpha);
				offset.y += sections[i].Height();
			}
			
			// Deferred selection handling
			if(selectedCell == null && toBeSelectedCell != null)
			{
				// The pending cell becomes highlighted once the delay has passed, and only if no
				// other cell is selected.
				if((DateTime.Now - selectionTime).TotalSeconds >= selectionDelay)
				{
					selectedCell = toBeSelectedCell;
					selectedCell.highlighted = true;
					toBeSelectedCell = null;
				}
			}
		}
		
		public void DeselectRowAtIndexPath(NSIndexPath indexPath, bool animated)
		{
			// The arguments are ignored; any selected or pending cell is cleared.
			UnselectCell();
		}
		
		public UITableViewCell DequeueReusableCellWithIdentifier(string identifier)
		{
			// Not implemented atm.
			return null;
		}

		public void ReloadData()
		{
			Initialize();
		}
		
		#endregion
		#region Input Handling
		
		private void UnselectCell()
		{
			if(selectedCell != null)
			{
				selectedCell.highlighted = false;
				selectedCell = null;
			}
			toBeSelectedCell = null;
		}

		public override void TouchBegan(SingleTouchEvent touchEvent)
		{
			base.TouchBegan(touchEvent);
			
			UnselectCell();
			
			// Determine what was touched
			Vec2 relativePos = touchEvent.m_pos - drawOffset;
			if (tableHeaderView != null) {
				relativePos.y -= tableHeaderView.frame.Height;
			}

			for(int i = 0; i < sections.Length; i++)
			{
				// A section returns null for points above or below it, so toBeSelectedCell ends
				// null if no cell was hit; taking away the section's height moves the point into
				// the next section's coordinates.
				toBeSelectedCell = sections[i].TouchBegan(relativePos);
				if(toBeSelectedCell != null)
				{
					selectedPos = touchEvent.m_pos;
					selectionTime = DateTime.Now;
					return;
				}
				relativePos.y -= sections[i].Height();
			}
		}

		public override void TouchMoved(SingleTouchEvent touchEvent)
		{
			if(selectedCell != null || toBeSelectedCell != null)
			{
				// A vertical move of more than 15 screen-scale units cancels the selection; while
				// a cell is selected or pending, moves are not passed on to scrolling.
				if(Math.Abs((touchEvent.m_pos - selectedPos).y) > DeviceParams.ScreenScaleY * 15)
				{
					UnselectCell();
				}
			}
			else
			{
				base.TouchMoved(touchEvent);
			}
		}

		public override void TouchEnded(SingleTouchEvent touchEvent)
		{
			// Select cell unless it has already been deselected by scrolling
			if(toBeSelectedCell != null && selectedCell == null)
			{
				// A tap that ends before the delay still selects the pending cell.
				selectedCell = toBeSelectedCell;
			}

			// Forward touch to UITableViewCell
			if(selectedCell != null)
			{
				dataSource.DidSelectRowAtIndexPath(this, selectedCell.indexPath);
			}
			else
			{
				base.TouchEnded(touchEvent);
			}
			
			// The highlight is cleared after the source has been told.
			UnselectCell();
		}
		
		#endregion
	}

	public class UITableViewCell : UIView
	{
		public UITableViewCellStyle style;
		public UIView contentView = new UIView("contentView");
		public UITableViewCellAccessoryType accessoryType;
		public bool highlighted = false;
		public NSIndexPath indexPath;

		public UITableViewCell(string name, UITableViewCellStyle style) : base(name)
		{
			this.style = style;
		}
		
		public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
		{
			// A cell that starts at or past the screen height, or ends at or before zero, is not
			// drawn.
			if(offset.y >= DeviceParams.ScreenHeight)
			{
				return;
			}
			else if(offset.y + frame.Height <= 0)
			{
				return;
			}
			
			base.Draw(graphicsDevice, offset);
			contentView.Draw(graphicsDevice, offset);
		}
	}
	
	public class UITableViewSection
	{
		#region Fields
		
		private const int headerHeight = 30;
		
		public readonly string title;
		public readonly UITableViewCell[] cells;

		private UILabel header;
		private float headerScale;
		private Color headerColor = new Color(0.5f, 0.5f, 0.5f);
		
		/// <summary>
		/// Shared by all sections; the first constructor creates them and later ones reuse them.
		/// </summary>
		private static Microsoft.Xna.Framework.Graphics.SpriteBatch batch = null;
		private static Microsoft.Xna.Framework.Graphics.SpriteFont font = null;
		#endregion
		#region Constructor
		
		public UITableViewSection(string title, int nbRows)
		{
			this.title = title;
			cells = new UITableViewCell[nbRows];
			header = new UILabel("header");
			header.text = title;
			header.frame = new Rect(headerHeight, 0, 0, DeviceParams.ScreenWidth);
			
			// This really shouldn't be static, it's not thread and program safe
			if(batch == null)
			{
				batch = Renderer.Instance.CreateSpriteBatch();
			}
			if(font == null)
			{
				font = Renderer.Instance.LoadFont("droid20bold");
			}
			// Scales the font so that a capital M is headerHeight tall.
			headerScale = headerHeight / font.MeasureString("M").Y;
		}
		
		#endregion
		#region Public Methods

		public float Height()
		{
			float ret = title != null ? header.frame.Height : 0;
			foreach(UITableViewCell cell in cells)
			{
				ret += cell.frame.Height;
			}
			return ret;
		}
		
		public void Draw(GraphicsDevice graphicsDevice, Vec2 offset, float alpha)
		{
			if(offset.y >= DeviceParams.ScreenHeight)
			{
				return;
			}
			else if(offset.y + Height() <= 0)
			{
				return;
			}
			
			// Header
			if(title != null)
			{
				Rect newFrame = header.frame + offset;
				
				// The header is skipped only when both its top and bottom are at or below zero;
				// offset still moves past it either way.
				if(newFrame.top > 0 || newFrame.bottom > 0)
				{
					ScreenSpaceRenderer.RenderUIImage(newFrame, new Rect(), null, graphicsDevice, 
						GraphicsState.BlendingType.None, headerColor);
					
					Renderer.Instance.SaveRenderStates();
					batch.Begin();
					Vector2 headerTextPos = new Vector2(offset.x, offset.y);
					batch.DrawString(font, title, headerTextPos, Microsoft.Xna.Framework.Color.White, 0f,
						Vector2.Zero, headerScale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
					batch.End();
					Renderer.Instance.RestoreRenderStates();
				}
				offset.y += header.frame.Height;
			}
			
			// Cells
			foreach(UITableViewCell cell in cells)
			{
				cell.alpha = alpha;
				cell.Draw(graphicsDevice, offset);
				offset.y += cell.frame.Height;
				// Stops once the next cell would start at or past the screen height.
				if(offset.y >= DeviceParams.ScreenHeight)
				{
					break;
				}
			}
		}

		public UITableViewCell TouchBegan(Vec2 relativePos)
		{
			if(relativePos.y < 0)
			{
				return null;
			}
			
			if(title != null)
			{
				relativePos.y -= headerHeight;
			}
			
			if(relativePos.y < 0)
			{
				return null;
			}
			
			foreach(UITableViewCell cell in cells)
			{
				// Example with a title and 44-high cells: y 100 becomes 70 after the header, then
				// 26, then -18, so the second cell is returned.
				relativePos.y -= cell.frame.Height;
				if(relativePos.y < 0)
				{
					return cell;
				}
			}
			
			return null;
		}
		
		#endregion
	}
}
