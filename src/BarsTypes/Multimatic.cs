#region Using declarations
using System;
using System.ComponentModel;
using NinjaTrader.Cbi;
using NinjaTrader.Core;
using NinjaTrader.Data;
#endregion

/* NOTES:
 * - BarsPeriod.BaseBarsPeriodValue is repurposed as Open Offset (for use with User input)
 * - The Drawn Open may not always be exactly the Last Printed Open for restored Bars (often Min or Max)
 * - When eg trading at TickSize 0.01 with Offset 0.5, that means 0.005 internally, which is handled as 0.01, in other words 0.5 actually results in 1.0!
 */

namespace NinjaTrader.NinjaScript.BarsTypes
{
	public class Multimatic : BarsType
	{
		private	double	tickSize				= 0.01;
		private	double	barOpen					= 0;
		private	double	barMax					= 0;
		private	double	barMin					= 0;
		private	double	fakeOpen				= 0;
		private	int		barDirection			= 0;
		private	double	openOffset				= 0;
		private	double	trendOffset				= 0;
		private	double	reversalOffset			= 0;
		private	bool	maxExceeded				= false;
		private	bool	minExceeded				= false;

		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description									= "Multimatic for Trading Ralritor Quaritro";
				Name										= "Multimatic";
				
				BarsPeriod = new BarsPeriod
				{ 	
					BarsPeriodType							= (BarsPeriodType)502, //Note the precedence that BarsPeriodType takes over BarsType
					BarsPeriodTypeName						= "Multimatic(502)", //Need to define BarsPeriodTypeName here for BarsPeriodType 502 (problem only with .info files)
					Value									= 1, // Keep this as 1, else there will be problems after disconnects during live trading
				};
				
				BuiltFrom									= BarsPeriodType.Tick;
				DaysToLoad									= 3;
				IsIntraday									= true;
			}
			else if (State == State.Configure)
			{
				//To hide properties from the UI that cannot be supported by the underlying bar 
				Properties.Remove(Properties.Find("BaseBarsPeriodType", true)); // Make this non-visible as it is not evaluated by Multimatic
				Properties.Remove(Properties.Find("PointAndFigurePriceType", true)); // Make this non-visible as it is not evaluated by Multimatic
				Properties.Remove(Properties.Find("ReversalType", true)); // Make this non-visible as it is not evaluated by Multimatic
				// Change Value display names to something more Multimatic appropriate. Value2 is defined by NT as the "Reversal Offset", which is not ideal.
				SetPropertyName("Value", "Tick Trend");
				SetPropertyName("Value2", "Tick Reversal");
				SetPropertyName("BaseBarsPeriodValue", "Open Offset");
								
				// The chart label packs the three inputs, so the defaults give "T2R6O2".
				Name										= "T" + BarsPeriod.Value + "R" + BarsPeriod.Value2 + "O" + BarsPeriod.BaseBarsPeriodValue;
			}
		}
		public override int GetInitialLookBackDays(BarsPeriod barsPeriod, TradingHours tradingHours, int barsBack)
		{
			// Always three days, matching DaysToLoad, whatever the period inputs are.
			return 3;
		}
		protected override void OnDataPoint(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isBar, double bid, double ask)
		{
			// Created on the first data point, then reused for every later tick of these bars.
			if (SessionIterator == null) 
			       SessionIterator = new SessionIterator(bars);

			bool isNewSession = SessionIterator.IsNewSession(time, isBar);
			if (isNewSession) SessionIterator.CalculateTradingDay(time, isBar);

			// Offsets are read from the inputs only here, on the first point or on a session
			// reset, so changed inputs take effect at that point.
			if (bars.Count == 0 || (bars.IsResetOnNewTradingDay && isNewSession == true))
			{
				tickSize     = bars.Instrument.MasterInstrument.TickSize;
				
				trendOffset  = bars.BarsPeriod.Value * tickSize;
				reversalOffset = bars.BarsPeriod.Value2 * tickSize;
				// Open Offset in ticks becomes a price distance: 2 at a 0.25 tick size gives 0.5.
				openOffset = Math.Ceiling(bars.BarsPeriod.BaseBarsPeriodValue * 1.0) * tickSize;
				// 100 turns the open offset off, so new bars open at the break price.
				if (bars.BarsPeriod.BaseBarsPeriodValue == 100) // matches Max intraday move as set on the QDP in Quaritro
					openOffset = 0;
				barOpen      = close;
				// barDirection is still 0 before any break, so both bounds equal the open and the
				// first tick that moves closes this bar. After a break, a new trading day's bar needs
				// the trend ticks either way, whichever way the last break went.
				barMax       = barOpen + (trendOffset * Math.Abs(barDirection));
				barMin       = barOpen - (trendOffset * Math.Abs(barDirection));

				AddBar(bars, barOpen, barOpen, barOpen, barOpen, time, volume);
			}
			else // Continuation and Updates
			{
				// Compare goes through the instrument's tick rounding, so float noise below a tick
				// does not count as a break.
				maxExceeded = bars.Instrument.MasterInstrument.Compare(close, barMax) > 0;
				minExceeded = bars.Instrument.MasterInstrument.Compare(close, barMin) < 0;
				if (maxExceeded || minExceeded)
				{
					// The break price is capped at the bound; with barMax 100.50 and a jump to
					// 100.80, the bar closes at 100.50.
					double	actPrice		= maxExceeded ? Math.Min(close, barMax) : minExceeded ? Math.Max(close, barMin) : close;
					barDirection = maxExceeded ? 1 : minExceeded ? -1 : 0;
					// The drawn open sits openOffset behind the break: an up break at 100.50 with
					// 0.02 offset opens at 100.48.
					fakeOpen = actPrice - (openOffset * barDirection);
					
					// Visuals
					UpdateBar(bars, maxExceeded ? actPrice : bars.GetHigh(bars.Count - 1), minExceeded ? actPrice : bars.GetLow(bars.Count - 1), actPrice, time, volume);
					
					// The old bar was closed at actPrice just above; from here the fields describe
					// the new bar, while barOpen keeps the raw close.
					barOpen = close;
					// Continuing the trend needs trendOffset, turning needs reversalOffset: after
					// an up break at 100.50 with 2 and 6 ticks of 0.01, barMax is 100.52 and
					// barMin 100.44.
					barMax = actPrice + (barDirection > 0 ? trendOffset : reversalOffset);
					barMin = actPrice - (barDirection > 0 ? reversalOffset : trendOffset);

					// The break side of the new bar is at actPrice, the other side at the shifted
					// open.
					AddBar(bars, fakeOpen, maxExceeded ? actPrice : fakeOpen, minExceeded ? actPrice : fakeOpen, actPrice, time, volume);
										
				}
				else
				{
					// No break: widen the high or low if needed and move the close.
					UpdateBar(bars, close > bars.GetHigh(bars.Count - 1) ? close : bars.GetHigh(bars.Count - 1), close < bars.GetLow(bars.Count - 1) ? close : bars.GetLow(bars.Count - 1), close, time, volume);
				}
			}
			bars.LastPrice = close;
		}
		// required override
		public override void ApplyDefaultBasePeriodValue(BarsPeriod period)	{ }

		// required override
		public override void ApplyDefaultValue(BarsPeriod period)
		{
			period.Value					= 2; // Tick Trend: Initial Tick Bar trend interval always defaults to 2
			period.Value2					= 6; // Tick Reversal: Standard settings for reversals are at 6 in Xtick and QDP
			period.BaseBarsPeriodValue		= 2; // Open Offset
		}

		// required override
		public override string ChartLabel(DateTime dateTime)
		{
			// "T" is the long time pattern of the user's culture.
			return dateTime.ToString("T", Globals.GeneralOptions.CurrentCulture);
		}

		// required override
		public override double GetPercentComplete(Bars bars, DateTime now)
		{
			// Bars end on price, not time, so no progress is reported.
			return 0;
		}
	}
}
