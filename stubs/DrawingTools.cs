// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. Drawing records the tag on its owner; nothing is
// drawn.
#region Using declarations
using System.Windows;
using System.Windows.Media;
using NinjaTrader.Gui.Tools;
#endregion

namespace NinjaTrader.NinjaScript.DrawingTools
{
	public class PriceLevel
	{
	}

	public static class Draw
	{
		public static void Text(SeriesScriptBase owner, string tag, bool isAutoScale, string text, int barsAgo, double y, int yPixelOffset, Brush textBrush, SimpleFont font, TextAlignment alignment, Brush outlineBrush, Brush areaBrush, int areaOpacity)
		{
			owner.DrawObjects.Add(tag);
		}

		public static void Rectangle(SeriesScriptBase owner, string tag, bool isAutoScale, int startBarsAgo, double startY, int endBarsAgo, double endY, Brush brush, Brush areaBrush, int areaOpacity, bool drawOnPricePanel)
		{
			owner.DrawObjects.Add(tag);
		}
	}
}
