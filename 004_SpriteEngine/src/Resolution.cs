/*
 * Picks a display mode and fits a viewport for a 960 by 544 virtual screen. FindBestResolution
 * takes the largest-area mode. FindOverlapForResolution fits whole multiples of the virtual screen
 * and centres them, while CreateStretchResolution fits a centred 16:9 viewport instead.
 */
using System.Collections.Generic;

namespace SpriteEngine
{
	public class Resolution
	{
		public static int ScreenResWidth = 960;
		public static int ScreenResHeight = 544;

		/// <summary>
		/// Strict greater-than keeps the first mode on area ties; an empty mode list makes
		/// resolutions[0] throw.
		/// </summary>
		public static void FindBestResolution(Platform platform, out ResolutionInfo info)
		{
			List<ResolutionInfo> resolutions = platform.GetAllResolutions();
			int largest = 0;
			double largest_area = 0;
			for (int i = 0; i < resolutions.Count; ++i)
			{
				double area = (double)(resolutions[i].Width * resolutions[i].Height);
				if (area > largest_area)
				{
					largest = i;
					largest_area = area;
				}
			}
			info = resolutions[largest];
		}

		public static void FindOverlapForResolution(ref ResolutionInfo info)
		{
			// Fits the largest multiple of the screen resolution into the display and gets overlap
			int avp_width = ScreenResWidth;
			int avp_height = ScreenResHeight;
			int avp_multiplyer = 1;
			// For example, 1920x1080 stops at multiplier 1 because 1088 exceeds 1080, giving a
			// 960x544 viewport at (480, 268) and an Overlap of about 0.25 of the display.
			while (avp_width + ScreenResWidth <= info.Width && avp_height + ScreenResHeight <= info.Height)
			{
				avp_width += ScreenResWidth;
				avp_height += ScreenResHeight;
				++avp_multiplyer;
			}
			info.Multiplyer = avp_multiplyer;
			info.Overlap = ((double)(avp_width * avp_height) / (double)(info.Width * info.Height));
			info.VpX = (info.Width - avp_width) / 2;
			info.VpY = (info.Height - avp_height) / 2;
			info.VpWidth = avp_width;
			info.VpHeight = avp_height;
			info.ResWidth = info.VpWidth;
			info.ResHeight = info.VpHeight;
		}

		public static void CreateStretchResolution(Platform platform, ref ResolutionInfo info)
		{
			// Integer width times 9 over height: 1920x1080 gives 16 and fills the display;
			// 1280x1024 gives 11 and a 720-high band at y 152; 2560x1080 gives 21 and a 1920-wide
			// band at x 320.
			int aspect = (info.Width * 9) / info.Height;
			if (aspect == 16)
			{
				info.VpX = 0;
				info.VpY = 0;
				info.VpWidth = info.Width;
				info.VpHeight = info.Height;
			}
			else if (aspect < 16)
			{
				info.VpX = 0;
				info.VpWidth = info.Width;
				int height_16e = ((info.Width / 16) * 9);
				info.VpY = info.Height / 2 - height_16e / 2;
				info.VpHeight = height_16e;
			}
			else
			{
				info.VpY = 0;
				info.VpHeight = info.Height;
				int width_16e = ((info.Height / 9) * 16);
				info.VpX = info.Width / 2 - width_16e / 2;
				info.VpWidth = width_16e;
			}
		}
	}
}
