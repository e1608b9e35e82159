namespace FlowerGarden
{
	/// <summary>
	/// Source rectangles of the GUI sprites in the GuiElements@2x texture, read from its sprite
	/// definition file (GuiElementsDef@2x.txt, one "NAME x y w h" line per sprite in the order of
	/// SpriteId), plus the screen size the GUI is laid out for and the water meter colours.
	/// </summary>
	public class GuiElementsSrc
	{
		public static float ScreenWidth;
		public static float ScreenHeight;
		public static float TabBarHeight;

		public static Rect Fertilizer;
		public static Rect FertilizerShell;
		public static Rect GreenThumb;
		public static Rect IconGlow;
		public static Rect OverviewButton;
		public static Rect OverviewCurrent;
		public static Rect OverviewEmpty;
		public static Rect OverviewFull;
		public static Rect WaterButton;
		public static Rect WaterMeterIndicator;
		public static Rect WaterMeterScale;
		public static Rect WaterMeterShell;
		public static Rect Camera;

		/// <summary>
		/// The water meter's ten segments lie across the WaterMeterScale sprite, a start piece,
		/// eight middle pieces and an end piece, SegmentGap texels apart; the middle pieces follow
		/// one another, so only the first is given.
		/// </summary>
		public const int WaterMeterSegmentCount = 10;
		public const float WaterMeterSegmentGap = 2.0f;
		public static Rect WaterMeterSegmentStart;
		public static Rect WaterMeterSegmentMiddle;
		public static Rect WaterMeterSegmentEnd;

		/// <summary>
		/// Segment tints: below the dry level, between the levels, from the overwater level up.
		/// </summary>
		public static Color WaterMeterDry = ColorUtils.PackedToColor(0xFFD08A3A);
		public static Color WaterMeterNormal = ColorUtils.PackedToColor(0xFF3AA0E0);
		public static Color WaterMeterOverwatered = ColorUtils.PackedToColor(0xFF2A3AA0);

		/// <summary>
		/// The screen in points: the device size divided by its pixels per point.
		/// </summary>
		public static void SetScreenDimensions(float width, float height, float scale)
		{
			ScreenWidth = width / scale;
			ScreenHeight = height / scale;
		}

		public static void LoadGuiResourcesFromSpritePage(SpritePage page)
		{
			Fertilizer = Region(page, SpriteId.Fertilizer);
			FertilizerShell = Region(page, SpriteId.FertilizerShell);
			GreenThumb = Region(page, SpriteId.GreenThumb);
			IconGlow = Region(page, SpriteId.IconGlow);
			OverviewButton = Region(page, SpriteId.OverviewButton);
			OverviewCurrent = Region(page, SpriteId.OverviewCurrent);
			OverviewEmpty = Region(page, SpriteId.OverviewEmpty);
			OverviewFull = Region(page, SpriteId.OverviewFull);
			WaterButton = Region(page, SpriteId.WaterButton);
			WaterMeterIndicator = Region(page, SpriteId.WaterMeterIndicator);
			WaterMeterScale = Region(page, SpriteId.WaterMeterScale);
			WaterMeterShell = Region(page, SpriteId.WaterMeterShell);
			Camera = Region(page, SpriteId.Camera);

			float segmentWidth = (WaterMeterScale.Width - (WaterMeterSegmentCount - 1) * WaterMeterSegmentGap) / WaterMeterSegmentCount;
			WaterMeterSegmentStart = WaterMeterScale;
			WaterMeterSegmentStart.right = WaterMeterScale.left + segmentWidth;
			WaterMeterSegmentMiddle = WaterMeterSegmentStart;
			WaterMeterSegmentMiddle.left += segmentWidth + WaterMeterSegmentGap;
			WaterMeterSegmentMiddle.right += segmentWidth + WaterMeterSegmentGap;
			WaterMeterSegmentEnd = WaterMeterSegmentStart;
			WaterMeterSegmentEnd.left = WaterMeterScale.right - segmentWidth;
			WaterMeterSegmentEnd.right = WaterMeterScale.right;
		}

		private static Rect Region(SpritePage page, SpriteId id)
		{
			if ((int) id >= page.frames.GetCount())
			{
				return Rect.Zero;
			}
			return page.frames[(int) id].region;
		}
	}

	/// <summary>
	/// Where the plant care GUI sprites are drawn: lower-left corners in screen points with y up,
	/// each sprite drawn at its texel size times ScreenScaleMin / ScreenScale. The water meter sits
	/// in the top-left corner with the fertilizer bottle below it (the water button takes the
	/// top-right corner), the overview button is in the bottom-left corner, the green thumb in
	/// the bottom-right and the camera button between them.
	/// </summary>
	public class GuiElementsDest
	{
		private static float Scale
		{
			get { return DeviceParams.ScreenScaleMin / DeviceParams.ScreenScale; }
		}

		private static float Margin
		{
			get { return 5.0f * DeviceParams.ScreenScaleMin; }
		}

		public static Vec2 WaterMeterShell
		{
			get { return new Vec2(Margin, GuiElementsSrc.ScreenHeight - Margin - Scale * GuiElementsSrc.WaterMeterShell.Height); }
		}

		public static Vec2 WaterMeterScale
		{
			get
			{
				return WaterMeterShell + 0.5f * Scale * new Vec2(
					GuiElementsSrc.WaterMeterShell.Width - GuiElementsSrc.WaterMeterScale.Width,
					GuiElementsSrc.WaterMeterShell.Height - GuiElementsSrc.WaterMeterScale.Height);
			}
		}

		public static Vec2 WaterMeterSegmentsStart
		{
			get { return WaterMeterScale; }
		}

		/// <summary>
		/// The indicator's x from an empty meter (min) to a full one (max): its centre runs along
		/// the scale.
		/// </summary>
		public static Range WaterMeterIndicatorX
		{
			get
			{
				float min = WaterMeterScale.x - 0.5f * Scale * GuiElementsSrc.WaterMeterIndicator.Width;
				return new Range(min, min + Scale * GuiElementsSrc.WaterMeterScale.Width);
			}
		}

		public static float WaterMeterIndicatorY
		{
			get { return WaterMeterScale.y + 0.5f * Scale * (GuiElementsSrc.WaterMeterScale.Height - GuiElementsSrc.WaterMeterIndicator.Height); }
		}

		public static Vec2 FertilizerPos
		{
			get { return new Vec2(Margin, WaterMeterShell.y - Margin - Scale * GuiElementsSrc.FertilizerShell.Height); }
		}

		public static Vec2 Overview
		{
			get { return new Vec2(Margin, Margin); }
		}

		public static Vec2 GreenThumbPos
		{
			get { return new Vec2(GuiElementsSrc.ScreenWidth - Margin - Scale * GuiElementsSrc.GreenThumb.Width, Margin); }
		}

		public static Vec2 CameraPos
		{
			get { return new Vec2((GuiElementsSrc.ScreenWidth - Scale * GuiElementsSrc.Camera.Width) / 2.0f, Margin); }
		}
	}
}
