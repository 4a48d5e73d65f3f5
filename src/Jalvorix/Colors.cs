/*
 * Static colour helpers for Unity UI: fixed Color32 palettes (a top-level set plus the nested
 * Filter set), variants that take an alpha byte, hex-string parsing, a black-or-white contrast
 * pick, and a helper that rewrites one state colour of a Button. Every member is static, and the
 * palette fields are public mutable statics, so assigning one changes it for every caller.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix
{
	public static class Colors
	{
		/// <summary>
		/// Selects which ColorBlock entry ChangeButtonColor overwrites; the values run 0 to 3 in
		/// declaration order.
		/// </summary>
		public enum ColorBlockValue : int
		{
			Normal,
			Highlighted,
			Pressed,
			Disabled
		}

		#region Smartsuits

		public static UnityEngine.Color GreenA(byte a)
		{
			return new Color32(77, 227, 163, a);
		}


		public static UnityEngine.Color WhiteA(byte a)
		{
			return new Color32(255, 255, 255, a);
		}


		public static UnityEngine.Color LightGreyA(byte a)
		{
			return new Color32(188, 188, 188, a);
		}

		/// <summary>
		/// ColorBlock is a struct, so the button's block is copied, one entry is changed, and the
		/// whole copy is assigned back; without the final assignment the button would not change.
		/// An undefined enum value takes the default branch and returns without touching the
		/// button.
		/// </summary>
		public static void ChangeButtonColor(UnityEngine.UI.Button button, ColorBlockValue change, Color setcolor)
		{
			ColorBlock cb = button.colors;

			switch (change)
			{
				case ColorBlockValue.Normal:
					cb.normalColor = setcolor;
					break;
				case ColorBlockValue.Highlighted:
					cb.highlightedColor = setcolor;
					break;
				case ColorBlockValue.Pressed:
					cb.pressedColor = setcolor;
					break;
				case ColorBlockValue.Disabled:
					cb.disabledColor = setcolor;
					break;
				default:
					return;
			}

			button.colors = cb;
		}

		/// <summary>
		/// Delegates to ColorUtility.TryParseHtmlString and falls back to opaque white when the
		/// string cannot be parsed, so callers never see a failure.
		/// </summary>
		public static Color WebColor(string hex)
		{
			if (ColorUtility.TryParseHtmlString(hex, out Color newcol))
			{
				return newcol;
			}

			return Color.white;
		}


		/// <summary>
		/// hexstring in the format of "ffffff" "#ffffff" "0xffffff"
		/// </summary>
		public static Color Parse(string hexstring)
		{
			// Strips one leading "#" and then one "0x" before the length check. For example,
			// "#4DE3A3" becomes "4DE3A3", which parses to r 77, g 227, b 163 with alpha fixed at
			// 255. Any other length throws, and non-hex digits make byte.Parse throw.
			if (hexstring.StartsWith("#")) hexstring = hexstring.Substring(1);
			if (hexstring.StartsWith("0x")) hexstring = hexstring.Substring(2);

			if (hexstring.Length != 6)
				throw new System.Exception(string.Format("{0} is not a valid color string.", hexstring));

			byte r = byte.Parse(hexstring.Substring(0, 2), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowHexSpecifier);
			byte g = byte.Parse(hexstring.Substring(2, 2), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowHexSpecifier);
			byte b = byte.Parse(hexstring.Substring(4, 2), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowHexSpecifier);

			return new Color32(r, g, b, 255);
		}


		/// <summary>
		/// Alpha here is a float on the Color scale, not a byte as in the Color32 helpers above.
		/// </summary>
		public static Color AlphaChange(Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}

		/// <summary>
		///
		/// Changes alpha value of <paramref name="color" />
		/// </summary>
		/// <param name="color">Color that needs alpha change</param>
		/// <param name="alpha">alpha Value that will be assigned</param>
		public static Color Alpha(this Color color, float alpha)
		{
			// Color is a struct passed by value, so this changes only the local copy; the caller's
			// variable is untouched unless it stores the result.
			color.a = alpha;
			return color;
		}

		/// <summary>
		///
		/// Returns a contrasting color
		/// </summary>
		/// <returns>
		/// Contrasting color. if color is too light returns black, or else returns white
		/// </returns>
		public static Color ContrastingColor(this Color color)
		{
			// All three channels must exceed 0.7 to get black; (0.8, 0.8, 0.6) fails on blue and
			// gets white. Alpha is ignored.
			if (color.r > 0.7f && color.g > 0.7f && color.b > 0.7f)
			{
				return Color.black;
			}

			return Color.white;
		}


		public static Color Red = new Color32(253, 81, 90, 255);
		public static Color Green = new Color32(77, 227, 163, 255);
		public static Color White = new Color32(255, 255, 255, 255);
		public static Color Black = new Color32(0, 0, 0, 255);

		public static Color Yellow = new Color32(253, 253, 90, 255);

		public static Color LightGrey = new Color32(188, 188, 188, 255);

		public static Color LightGreyTrans = new Color32(77, 77, 77, 255);

		public static Color AlmostWhite = new Color32(216, 216, 216, 255);

		public static Color StudioGrey = new Color32(40, 40, 40, 255);

		public static Color Transparent = new Color32(0, 0, 0, 0);
		public static Color textNormal = new Color32(144, 144, 144, 255);

		public static Color Orange = new Color32(255, 165, 0, 255); //FFA500

		#endregion

		#region Filters

		public static class Filter
		{
			public static Color Walk_LeftFootTrack = new Color32(192, 100, 227, 255);
			public static Color Walk_RightFootTrack = new Color32(84, 204, 114, 255);
			public static Color ToeColor = new Color32(211, 202, 82, 255);
			public static Color DriftFix = new Color32(184, 74, 134, 255);
			public static Color TreadmillColor = new Color32(101, 166, 188, 255);
			public static Color MonkeyColor = new Color32(101, 166, 188, 255);
			public static Color Generic_Smooth = new Color32(52, 221, 214, 255);
			public static Color TestGreen = new Color32(0, 255, 0, 255);
			public static Color JointLimitColor = new Color32(47, 199, 185, 255);
			/// <summary>
			/// The three-float Color constructor sets alpha to 1.
			/// </summary>
			public static Color IKBodySmoothColor = new Color(1f, 0.5f, 0.2f);
		}

		#endregion
	}
}
