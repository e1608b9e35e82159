/*
 * Lays out a fixed row 70 units high in its constructor and then works through properties. Title
 * and description pass straight through to their labels, points keeps its own int and shows it as
 * text, and completed recolours all three labels. The constructor ends by setting completed to
 * false, so every new cell starts grey until the caller marks it done.
 */
using LanvaNor;

namespace FlowerGarden
{
	/// <summary>
	/// One row of the achievements table: the icon, the title and description, and the points at
	/// the right. Achievements not yet completed are drawn in grey.
	/// </summary>
	public class AchievementCell : UITableViewCell
	{
		private const int cellHeight = 70;

		public UITableViewCellSelectionStyle selectionStyle;

		private UIImageView m_iconView;
		private UILabel m_titleLabel;
		private UILabel m_descriptionLabel;
		private UILabel m_pointsLabel;
		private bool m_completed;
		private int m_points;

		public AchievementCell(UITableViewCellStyle style, string name) : base(name, style)
		{
			// As wide as the achievements table, which leaves a 5% margin on each side.
			int width = DeviceParams.ScreenWidth - 2 * (int) (DeviceParams.ScreenWidth * 0.05);
			this.frame = new Rect(cellHeight, 0, 0, width);

			// The icon is a 50 square, 70 minus a 10 inset at the top and bottom, placed at (10,
			// 10).
			float iconSize = cellHeight - 10 * 2;
			m_iconView = new UIImageView(Rect.CGRectMake(10, 10, iconSize, iconSize), "iconView");
			contentView.AddSubview(m_iconView);

			// On a 320-wide screen the cell is 320 - 2 * 16 = 288 wide, so the text runs from x 70
			// over 288 - 70 - 60 = 158 units.
			float textX = 10 * 2 + iconSize;
			float pointsWidth = 60;
			float textWidth = width - textX - pointsWidth;

			m_titleLabel = new UILabel("titleLabel");
			m_titleLabel.font = Renderer.Instance.LoadFont("droid20bold");
			m_titleLabel.scale = 0.7f;
			m_titleLabel.drawShadow = false;
			m_titleLabel.frame = Rect.CGRectMake(textX, 8, textWidth, 22);
			contentView.AddSubview(m_titleLabel);

			m_descriptionLabel = new UILabel("descriptionLabel");
			m_descriptionLabel.font = Renderer.Instance.LoadFont("droid14");
			m_descriptionLabel.scale = 0.78571427f;
			m_descriptionLabel.drawShadow = false;
			// The description starts at y 32 and is 36 high, ending 2 short of the cell's bottom.
			m_descriptionLabel.frame = Rect.CGRectMake(textX, 32, textWidth, cellHeight - 34);
			m_descriptionLabel.multiLine = true;
			contentView.AddSubview(m_descriptionLabel);

			m_pointsLabel = new UILabel("pointsLabel");
			m_pointsLabel.font = Renderer.Instance.LoadFont("droid20bold");
			m_pointsLabel.scale = 0.7f;
			m_pointsLabel.drawShadow = false;
			m_pointsLabel.alignRight = true;
			m_pointsLabel.centerVertical = true;
			// The points fill the last 60 units less a 10 inset on the right, centred over the
			// full height.
			m_pointsLabel.frame = Rect.CGRectMake(width - pointsWidth, 0, pointsWidth - 10, cellHeight);
			contentView.AddSubview(m_pointsLabel);

			completed = false;
		}

		public string title
		{
			get { return m_titleLabel.text; }
			set { m_titleLabel.text = value; }
		}

		public string description
		{
			get { return m_descriptionLabel.text; }
			set { m_descriptionLabel.text = value; }
		}

		public int points
		{
			get { return m_points; }
			set
			{
				// The number is kept so the getter returns it without parsing the label text.
				m_points = value;
				m_pointsLabel.text = value.ToString();
			}
		}

		public bool completed
		{
			get { return m_completed; }
			set
			{
				m_completed = value;
				// Completed rows show a black title and points with a dark grey description; other
				// rows show all three in grey.
				Color color = value ? Color.Black : Color.Grey;
				m_titleLabel.textColor = color;
				m_descriptionLabel.textColor = value ? Color.DarkGrey : Color.Grey;
				m_pointsLabel.textColor = color;
			}
		}

		public void SetIconImage(UIImage icon)
		{
			m_iconView.image = icon;
		}
	}
}
