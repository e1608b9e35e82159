/*
 * Table cell for one shop entry. The constructor builds a 120-pixel-high row, a content view
 * covering most of its width and a square product icon, and loads the checkmark, new-badge and
 * chevron images that Draw and ShopCellContentView use. Callers set name, price, purchased and
 * newProduct and call SetIcon. Draw paints the background, then the children, a right chevron and
 * top and bottom border lines.
 */
namespace FlowerGarden
{
using LanvaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


public class ShopCell : UITableViewCell
{
	private const int cellHeight = 120;
	public bool useDarkBackground = false;
	
	public bool purchased = false;
	public bool newProduct = false;
	
	public string name;
	public string price;
	
	public UIImage purchasedIcon;
	public UIImage badgeNewIcon;
	public UIImage chevronIcon;

	public UIView cellContentView;
	
	public UIImageView iconView;
	
	public ShopCell(UITableViewCellStyle style, string name) : base(name, style)
	{
		// The Rect arguments give the vertical extents (120, 0) and then the horizontal extents
		// (0, screen width), so the cell is cellHeight tall and as wide as the screen.
		this.frame = new Rect (cellHeight, 0, 0, DeviceParams.ScreenWidth);

		Rect contentViewFrame = this.frame;
		// The content view stops at 93% of the cell width, for example 446.4 of 480, which leaves
		// room on the right for the chevron.
		contentViewFrame.right *= 0.93f;
		
		cellContentView = new ShopCellContentView(contentViewFrame, "cellContentView", this);
		this.contentView.AddSubview(cellContentView);

		// A 10-pixel margin on every side gives a 100×100 icon at (10, 10).
		float cellSize = cellHeight - 10*2;
		iconView = new UIImageView( Rect.CGRectMake(10, 10, cellSize, cellSize), "iconView");
		cellContentView.AddSubview(iconView);

		purchasedIcon = UIImageUtils.CreateUIImageFromFile("CheckmarkGreen");
		badgeNewIcon = UIImageUtils.CreateUIImageFromFile("NewBadge");
		chevronIcon = UIImageUtils.CreateUIImageFromFile("ChevronRight");
	}
	
	private void Dealloc()
	{
		cellContentView = null;
	}

	public void SetIcon(string iconFilename)
	{
		this.iconView.image = UIImageUtils.CreateUIImageFromFile("FlowerShop/" + iconFilename);
	}

	public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
	{
		Rect rect = offset + frame;
		Rect uvs = new Rect();
		// A highlighted cell gets a fixed highlight color; otherwise it uses its own
		// backgroundColor.
		Color backgroundColor = this.highlighted ? new Color(0.16862746f, 0.58431375f, 1f) : this.backgroundColor;
		ScreenSpaceRenderer.RenderUIImage(rect, uvs, null, graphicsDevice, GraphicsState.BlendingType.None, backgroundColor );
		base.Draw(graphicsDevice, offset);

		// right chevron
		int width = this.chevronIcon.texture.Width;
		int height = this.chevronIcon.texture.Height;
		uvs = new Rect (0, height, 0, width);
		int h = (int) this.frame.Height;
		int w = (int) this.frame.Width;
		// Centers the chevron vertically. For h 120 and a 30-pixel image the vertical extents are
		// 75 and 45, and the image ends 8 pixels from the cell's right edge.
		Rect xnaRect = offset + new Rect((h + height) / 2, (h - height) / 2, w - width - 8, w - 8);
		ScreenSpaceRenderer.RenderUIImage(xnaRect, uvs, this.chevronIcon.texture, graphicsDevice, GraphicsState.BlendingType.Alpha, new Color(0.5f,0.5f,0.5f) );

		// Border top/bottom.
		int screenHeight = DeviceParams.ScreenHeight;
		// RenderQuad takes y flipped against the screen height, so this is a one-pixel strip along
		// the cell's bottom edge; the second quad is a one-pixel strip along the top edge, in a
		// different gray.
		Rect screenRect = new Rect(screenHeight - rect.bottom, screenHeight - (rect.bottom + 1.0f), rect.left, rect.right);
		GraphicsState graphicsState = new GraphicsState (0);
		// no alpha, we draw full-rect borders at discrete y-coordinats
		graphicsState.m_color = new Color(0.7294118f, 0.7372549f, 0.7254902f);
		graphicsDevice.SetDepthMask(false);
		ScreenSpaceRenderer.RenderQuad(screenRect, graphicsState, graphicsDevice);
		
		screenRect = new Rect(screenHeight - (rect.top - 1.0f), screenHeight - rect.top, rect.left, rect.right);
		graphicsState.m_color = new Color(0.5372549f, 0.5372549f, 0.5686275f);
		ScreenSpaceRenderer.RenderQuad(screenRect, graphicsState, graphicsDevice);
	}
}
}
