/*
 * Holds one process-wide palette of colors and two flags for painting the interface, chosen by a
 * VisualStyle from the Crownwood DotNetMagic library. The static constructor fills every field for
 * the default style. Setting Style to a different value refills them through CalculateColors and
 * then raises Changed, so listeners that repaint on that event read the new colors. Each read-only
 * property just returns its field, so values stay fixed between style changes. A private property
 * also turns Environment.OSVersion into a readable Windows name.
 */
using System;
using System.Drawing;
using Crownwood.DotNetMagic.Common;

namespace Vallerio.DataSlave.UI
{
	/// <summary>
	/// Contains common colors used when painting user interface elements.
	/// </summary>
	public static class Theme
	{
		/// <summary>
		/// Office2007Silver is the starting style; a static field initializer runs before the
		/// static constructor body, so CalculateColors already sees this value on first use of the
		/// class.
		/// </summary>
		private static VisualStyle _style = VisualStyle.Office2007Silver;

		#region Painting Colors

		/// <summary>
		/// Base palette for the current style; many data grid, window, designer and title fields
		/// are copied from these through the public properties, so each case sets these first.
		/// </summary>
		private static Color _background;
		private static Color _backgroundDark;
		private static Color _backgroundDarkDark;
		private static Color _backgroundLight;
		private static Color _backgroundLightLight;
		private static Color _foreground;

		/// <summary>
		/// In every style case the cell backgrounds come from BackgroundLightLight and
		/// BackgroundLight, and the grid lines from BackgroundDark.
		/// </summary>
		private static Color _dataGridBackground;
		private static Color _dataGridLines;
		private static Color _dataGridHeaderBackground;
		private static Color _dataGridHeaderForeground;
		private static Color _dataGridCellForeground;
		private static Color _dataGridCellBackground;
		private static Color _dataGridCellBackgroundAlternating;
		private static Color _dataGridBackgroundDark;
		/// <summary>
		/// True only for Plain and Office2003; the other four styles set it false.
		/// </summary>
		private static bool _dataGridFlat;

		private static Color _designerBackground;
		/// <summary>
		/// Every style case sets this true.
		/// </summary>
		private static bool _designerGridVisible;
		/// <summary>
		/// The two title colors are always the current BackgroundLight and BackgroundDark, in that
		/// order.
		/// </summary>
		private static Color _titleBackground1;
		private static Color _titleBackground2;
		private static Color _titleForeground;

		/// <summary>
		/// In Plain and IDE2005 all three highlight fields get one identical value, while the
		/// Office styles give HighlightLight and HighlightDark their own fixed values.
		/// </summary>
		private static Color _highlight;
		private static Color _highlightLight;
		private static Color _highlightDark;
		private static Color _highlightText;

		/// <summary>
		/// Equals Background in every style except Office2003, which uses the system Control color.
		/// </summary>
		private static Color _window;

		#endregion
		/// <summary>
		/// Runs once before the first use of Theme, so every property already holds the default
		/// style's colors, and Changed is not raised for them.
		/// </summary>
		static Theme()
		{
			CalculateColors();
		}
		/// <summary>
		/// Assigns all 25 fields from the current _style. A derived field reads its source through
		/// the property, such as Theme.Background, which returns the field assigned earlier in the
		/// same case; moving a derived line above its source would copy the previous style's value
		/// instead.
		/// </summary>
		private static void CalculateColors()
		{
			// Each listed case assigns every field; a style value with no case here leaves all
			// fields holding the previous style's colors.
			switch(_style)
			{
				// Plain takes its base colors from system KnownColor entries instead of fixed ARGB
				// values, so it follows the system color scheme rather than a built-in palette.
				case VisualStyle.Plain:
					_foreground = Color.FromKnownColor(KnownColor.WindowText);
					_background = Color.FromKnownColor(KnownColor.Control);
					_backgroundDark = Color.FromKnownColor(KnownColor.ControlDark);
					_backgroundDarkDark = Color.FromKnownColor(KnownColor.ControlDarkDark);
					_backgroundLight = Color.FromKnownColor(KnownColor.ControlLight);
					_backgroundLightLight = Color.FromKnownColor(KnownColor.ControlLightLight);
					_titleForeground = Color.FromKnownColor(KnownColor.ActiveCaptionText);
					// All three highlight fields use the same system Highlight color, while
					// highlight text is fixed to white.
					_highlightLight = Color.FromKnownColor(KnownColor.Highlight);
					_highlightDark = Color.FromKnownColor(KnownColor.Highlight);
					_highlight = Color.FromKnownColor(KnownColor.Highlight);
					_highlightText = Color.White;
					// Reads _background set a few lines above; for example Window,
					// DataGridBackground and DesignerBackground all end up as the system Control
					// color in this style.
					_window = Theme.Background;
					_dataGridBackgroundDark = Theme.BackgroundDarkDark;
					_dataGridBackground = Theme.Background;
					_dataGridLines = Theme.BackgroundDark;
					_dataGridHeaderBackground = Theme.BackgroundDark;
					_dataGridHeaderForeground = Color.Black;
					_dataGridCellForeground = Color.Black;
					_dataGridCellBackground = Theme.BackgroundLightLight;
					_dataGridCellBackgroundAlternating = Theme.BackgroundLight;
					_dataGridFlat = true;
					_designerBackground = Theme.Background;
					_designerGridVisible = true;
					_titleBackground1 = Theme.BackgroundLight;
					_titleBackground2 = Theme.BackgroundDark;
					break;
				// Office2003 shares Background, BackgroundDark and BackgroundLight with
				// Office2007Blue but has its own BackgroundDarkDark.
				case VisualStyle.Office2003:
					_foreground = Color.Black;
					_background = Color.FromArgb(0xff, 0xc3, 0xda, 0xf9);
					_backgroundDark = Color.FromArgb(0xff, 0x93, 0xb5, 0xe7);
					_backgroundDarkDark = Color.FromArgb(0xff, 0x18, 0x3c, 0x70);
					_backgroundLight = Color.FromArgb(0xff, 0xe3, 0xee, 0xff);
					_backgroundLightLight = Color.White;
					_titleForeground = Color.Black;
					_highlightDark = Color.FromArgb(0xff, 0xff, 0xf2, 0xc9);
					_highlightLight = Color.FromArgb(0xff, 0xff, 0xd2, 0x94);
					// Highlight stays the system color while its light and dark variants are fixed
					// values.
					_highlight = Color.FromKnownColor(KnownColor.Highlight);
					_highlightText = Color.White;
					// Unlike every other case, the window color is the system Control color rather
					// than Background.
					_window = Color.FromKnownColor(KnownColor.Control);
					// The dark grid background is BackgroundLightLight, white here, where every
					// other case uses BackgroundDarkDark.
					_dataGridBackgroundDark = Theme.BackgroundLightLight;
					_dataGridBackground = Theme.Background;
					_dataGridLines = Theme.BackgroundDark;
					// Grid headers use the system highlight pair, so header text and background
					// follow the system selection colors.
					_dataGridHeaderBackground = Color.FromKnownColor(KnownColor.Highlight);
					_dataGridHeaderForeground = Color.FromKnownColor(KnownColor.HighlightText);
					_dataGridCellForeground = Color.Black;
					_dataGridCellBackground = Theme.BackgroundLightLight;
					_dataGridCellBackgroundAlternating = Theme.BackgroundLight;
					_dataGridFlat = true;
					// The designer background is a fixed named color instead of a palette entry.
					_designerBackground = Color.LightGray;
					_designerGridVisible = true;
					_titleBackground1 = Theme.BackgroundLight;
					_titleBackground2 = Theme.BackgroundDark;
					break;
				// IDE2005 assigns BackgroundDarkDark first and Background after it; order among
				// base colors does not matter, only that they precede the derived lines.
				case VisualStyle.IDE2005:
					_foreground = Color.Black;
					_backgroundDarkDark = Color.FromArgb(0xff, 0x7a, 0x74, 0x58);
					_backgroundDark = Color.FromArgb(0xff, 0xd9, 0xd7, 0xca);
					_background = Color.FromArgb(0xff, 0xf5, 0xf3, 0xea);
					_backgroundLight = Color.FromArgb(0xff, 0xfa, 0xf9, 0xf4);
					_backgroundLightLight = Color.White;
					_titleForeground = Color.Black;
					// One fixed value fills all three highlight fields, and highlight text is
					// black.
					_highlightLight = Color.FromArgb(0xff, 0xc3, 0xd3, 0xed);
					_highlightDark = Color.FromArgb(0xff, 0xc3, 0xd3, 0xed);
					_highlight = Color.FromArgb(0xff, 0xc3, 0xd3, 0xed);
					_highlightText = Color.Black;
					_window = Theme.Background;
					_dataGridBackgroundDark = Theme.BackgroundDarkDark;
					_dataGridBackground = Theme.Background;
					_dataGridLines = Theme.BackgroundDark;
					_dataGridHeaderBackground = Theme.BackgroundDark;
					_dataGridHeaderForeground = Color.Black;
					_dataGridCellForeground = Color.Black;
					_dataGridCellBackground = Theme.BackgroundLightLight;
					_dataGridCellBackgroundAlternating = Theme.BackgroundLight;
					_dataGridFlat = false;
					// Only this case gives the designer background its own fixed ARGB value.
					_designerBackground = Color.FromArgb(0xff, 0xf8, 0xf4, 0xe7);
					_designerGridVisible = true;
					_titleBackground1 = Theme.BackgroundLight;
					_titleBackground2 = Theme.BackgroundDark;
					break;
				// Office2007Black assigns exactly the same values as Office2007Silver, so
				// switching between the two recalculates and raises Changed without any color
				// changing.
				case VisualStyle.Office2007Black:
					_foreground = Color.Black;
					_backgroundDarkDark = Color.FromArgb(0xff, 0x53, 0x53, 0x53);
					_backgroundDark = Color.FromArgb(0xff, 0xc3, 0xc7, 0xcd);
					_background = Color.FromArgb(0xff, 0xd7, 0xdb, 0xe1);
					_backgroundLight = Color.FromArgb(0xff, 0xee, 0xef, 0xf0);
					_backgroundLightLight = Color.White;
					_titleForeground = Color.Black;
					_highlightLight = Color.FromArgb(0xff, 0xff, 0xd6, 0x6b);
					_highlightDark = Color.FromArgb(0xff, 0xff, 0xf9, 0xd9);
					_highlight = Color.FromArgb(0xff, 0xff, 0xd6, 0x6b);
					_highlightText = Color.Black;
					_window = Theme.Background;
					_dataGridBackgroundDark = Theme.BackgroundDarkDark;
					_dataGridBackground = Theme.Background;
					_dataGridLines = Theme.BackgroundDark;
					// In the Office2007 styles the grid header background equals Background and
					// its text is black.
					_dataGridHeaderBackground = Theme.Background;
					_dataGridHeaderForeground = Color.Black;
					_dataGridCellForeground = Color.Black;
					_dataGridCellBackground = Theme.BackgroundLightLight;
					_dataGridCellBackgroundAlternating = Theme.BackgroundLight;
					_dataGridFlat = false;
					_designerBackground = Theme.Background;
					_designerGridVisible = true;
					_titleBackground1 = Theme.BackgroundLight;
					_titleBackground2 = Theme.BackgroundDark;
					break;
				// Office2007Blue shares three base colors with Office2003 and differs from it in
				// BackgroundDarkDark, every highlight field, the window, the dark grid background,
				// the grid header, the flat flag and the designer background.
				case VisualStyle.Office2007Blue:
					_foreground = Color.Black;
					_background = Color.FromArgb(0xff, 0xc3, 0xda, 0xf9);
					_backgroundDark = Color.FromArgb(0xff, 0x93, 0xb5, 0xe7);
					_backgroundDarkDark = Color.FromArgb(0xff, 0x36, 0x75, 0xd2);
					_backgroundLight = Color.FromArgb(0xff, 0xe3, 0xee, 0xff);
					_backgroundLightLight = Color.White;
					_titleForeground = Color.Black;
					_highlightLight = Color.FromArgb(0xff, 0xff, 0xd6, 0x6b);
					_highlightDark = Color.FromArgb(0xff, 0xff, 0xf9, 0xd9);
					_highlight = Color.FromArgb(0xff, 0xff, 0xd6, 0x6b);
					_highlightText = Color.Black;
					_window = Theme.Background;
					_dataGridBackgroundDark = Theme.BackgroundDarkDark;
					_dataGridBackground = Theme.Background;
					_dataGridLines = Theme.BackgroundDark;
					_dataGridHeaderBackground = Theme.Background;
					_dataGridHeaderForeground = Color.Black;
					_dataGridCellForeground = Color.Black;
					_dataGridCellBackground = Theme.BackgroundLightLight;
					_dataGridCellBackgroundAlternating = Theme.BackgroundLight;
					_dataGridFlat = false;
					// The only case whose designer background is BackgroundLight.
					_designerBackground = Theme.BackgroundLight;
					_designerGridVisible = true;
					_titleBackground1 = Theme.BackgroundLight;
					_titleBackground2 = Theme.BackgroundDark;
					break;
				// Silver is the default, so these are the values every property returns until
				// Style is first changed.
				case VisualStyle.Office2007Silver:
					_foreground = Color.Black;
					_backgroundDarkDark = Color.FromArgb(0xff, 0x53, 0x53, 0x53);
					_backgroundDark = Color.FromArgb(0xff, 0xc3, 0xc7, 0xcd);
					_background = Color.FromArgb(0xff, 0xd7, 0xdb, 0xe1);
					_backgroundLight = Color.FromArgb(0xff, 0xee, 0xef, 0xf0);
					_backgroundLightLight = Color.White;
					_titleForeground = Color.Black;
					_highlightLight = Color.FromArgb(0xff, 0xff, 0xd6, 0x6b);
					_highlightDark = Color.FromArgb(0xff, 0xff, 0xf9, 0xd9);
					_highlight = Color.FromArgb(0xff, 0xff, 0xd6, 0x6b);
					_highlightText = Color.Black;
					_window = Theme.Background;
					_dataGridBackgroundDark = Theme.BackgroundDarkDark;
					_dataGridBackground = Theme.Background;
					_dataGridLines = Theme.BackgroundDark;
					_dataGridHeaderBackground = Theme.Background;
					_dataGridHeaderForeground = Color.Black;
					_dataGridCellForeground = Color.Black;
					_dataGridCellBackground = Theme.BackgroundLightLight;
					_dataGridCellBackgroundAlternating = Theme.BackgroundLight;
					_dataGridFlat = false;
					_designerBackground = Theme.Background;
					_designerGridVisible = true;
					_titleBackground1 = Theme.BackgroundLight;
					_titleBackground2 = Theme.BackgroundDark;
					break;
			}
		}
		/// <summary>
		/// Occurs when the theme style changes
		/// </summary>
		public static event EventHandler Changed;
		/// <summary>
		/// Theme is static, so listeners receive a null sender and must read the new colors from
		/// Theme itself.
		/// </summary>
		private static void OnChanged()
		{
			if(Changed != null)
				Changed(null, new EventArgs());
		}
		/// <summary>
		/// The style to use when providing colors.
		/// </summary>
		public static VisualStyle Style
		{
			get { return _style; }
			set 
			{ 
				// Assigning the current style does nothing: no recalculation and no Changed event.
				if(_style != value)
				{
					_style = value;
					// Colors are recalculated before Changed is raised, so handlers that repaint
					// already see the new palette.
					CalculateColors();
					OnChanged();
				}
			}
		}		
		/// <summary>
		/// Gets the window color
		/// </summary>
		public static Color Window { get { return _window; } }
		/// <summary>
		/// Gets the general background color.
		/// </summary>
		public static Color Background { get { return _background; } }
		/// <summary>
		/// Gets a lighter background color.
		/// </summary>
		public static Color BackgroundLight { get { return _backgroundLight; } }
		/// <summary>
		/// Gets an even lighter background color.
		/// </summary>
		public static Color BackgroundLightLight { get { return _backgroundLightLight; } }
		/// <summary>
		/// Gets a darker background color.
		/// </summary>
		public static Color BackgroundDark { get { return _backgroundDark; } }
		/// <summary>
		/// Gets a darker world background color.
		/// </summary>
		public static Color BackgroundDarkDark { get { return _backgroundDarkDark; } }		
		/// <summary>
		/// Gets the foreground color.
		/// </summary>
		public static Color Foreground { get { return _foreground; } }
		/// <summary>
		/// Gets the alternating cell background color.
		/// </summary>
		public static Color DataGridBackgroundDark { get { return _dataGridBackgroundDark; } }
		/// <summary>
		/// Gets the grid background color.
		/// </summary>
		public static Color DataGridBackground { get { return _dataGridBackground; } }
		/// <summary>
		/// Gets the grid lines color.
		/// </summary>
		public static Color DataGridLines { get { return _dataGridLines; } }
		/// <summary>
		/// Gets the grid header background color.
		/// </summary>
		public static Color DataGridHeaderBackground { get { return _dataGridHeaderBackground; } }
		/// <summary>
		/// Gets the grid header foreground color.
		/// </summary>
		public static Color DataGridHeaderForeground { get { return _dataGridHeaderForeground; } }
		/// <summary>
		/// Gets the cell background color.
		/// </summary>
		public static Color DataGridCellBackground { get { return _dataGridCellBackground; } }
		/// <summary>
		/// Gets the cell alternate background color.
		/// </summary>
		public static Color DataGridCellBackgroundAlternating { get { return _dataGridCellBackgroundAlternating; } }
		/// <summary>
		/// Gets the cell foreground color.
		/// </summary>
		public static Color DataGridCellForeground { get { return _dataGridCellForeground; } }
		/// <summary>
		/// Gets whether the grid is flat or raised.
		/// </summary>
		public static bool DataGridFlat { get { return _dataGridFlat; } }
		/// <summary>
		/// Gets the background color of the designer.
		/// </summary>
		public static Color DesignerBackground { get { return _designerBackground; } }		
		/// <summary>
		/// Gets the highlight color.
		/// </summary>
		public static Color Highlight { get { return _highlight; } }
		/// <summary>
		/// Gets the highlight text color.
		/// </summary>
		public static Color HighlightText { get { return _highlightText; } }
		/// <summary>
		/// Gets whether the grid on the designer visible.
		/// </summary>
		public static bool DesignerGridVisible { get { return _designerGridVisible; } }		
		/// <summary>
		/// Gets the title bar background color.
		/// </summary>
		public static Color TitleBackground1 { get { return _titleBackground1; } }
		/// <summary>
		/// Gets the title bar background color.
		/// </summary>
		public static Color TitleBackground2 { get { return _titleBackground2; } }
		/// <summary>
		/// Gets the title bar foreground color.
		/// </summary>
		public static Color TitleForeground { get { return _titleForeground; } }
		/// <summary>
		/// Gets the foreground highlight light color.
		/// </summary>
		public static Color HighlightLight { get { return _highlightLight; } }
		/// <summary>
		/// Gets the foreground highlight dark color.
		/// </summary>
		public static Color HighlightDark { get { return _highlightDark; } }

		/// <summary>
		/// Gets the string describing the operating system   
		/// </summary>
		private static string OperatingSystem {
			// Maps Environment.OSVersion to a display name, falling back to Unknown when the
			// platform or version has no case below.
			get {
				string osoutput = "Unknown";

				System.OperatingSystem os = Environment.OSVersion;
				switch(os.Platform) {

				case PlatformID.Win32Windows:
					// The 9x family is told apart by minor version: 0, 10 and 90 give 95, 98 and
					// Me; any other minor keeps Unknown.
					switch(os.Version.Minor) {
					case 0:
						osoutput = "Windows 95";
						break;

					case 10:
						osoutput = "Windows 98";
						break;

					case 90:
						osoutput = "Windows Me";
						break;
					}
					break;

				case PlatformID.Win32NT:
					// The NT family is told apart by major version; major 3 is always reported as
					// NT 3.51, and majors above 5 keep Unknown.
					switch(os.Version.Major) {

					case 3:
						osoutput = "Windows NT 3.51";
						break;
		
					case 4:
						osoutput = "Windows NT 4.0";
						break;

					case 5:
						// Version 5.0 gives Windows 2000 and any other 5.x minor gives Windows XP,
						// so for example 5.2 is also named XP.
						if(os.Version.Minor == 0) {
							osoutput = "Windows 2000";
						}
						else {
							osoutput = "Windows XP";
						}
						break;
					}
					break;
				}
				return(osoutput);
			}
		}
	}	
}
