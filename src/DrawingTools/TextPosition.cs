using System.ComponentModel;

namespace NinjaTrader.NinjaScript.DrawingTools
{
	/// <summary>
	/// Defined the different text position options for draw object text
	/// </summary>
	[TypeConverter("NinjaTrader.Custom.ResourceEnumConverter")]
	public enum TextPosition
	{ BottomLeft, BottomRight, Center, TopLeft, TopRight }
}
