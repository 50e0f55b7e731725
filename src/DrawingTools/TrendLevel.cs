/*
 * Declares TrendLevel, a PriceLevel subclass that adds no behavior of its own.
 */
namespace NinjaTrader.NinjaScript.DrawingTools
{
	public class TrendLevel : PriceLevel
	{
		public TrendLevel()	{ }
	}
}
