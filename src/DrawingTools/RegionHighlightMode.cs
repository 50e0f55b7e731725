namespace NinjaTrader.NinjaScript.DrawingTools
{
	/// <summary>
	/// Options for the shaded region display 
	/// </summary>
	internal enum RegionHighlightMode
	{ Time, Price }
}
