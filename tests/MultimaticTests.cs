/*
 * Tests the Multimatic bars type through the platform's Bars on an instrument with a 0.01 tick
 * size. NewBars sets the trend, reversal and offset values. Feed adds ticks one second apart, each
 * with volume 1, and Bar reads a bar's open, high, low and close. The tests check bar counts and
 * prices as ticks pass the bounds, across trading days, and with the offset turned off. They also
 * cover property display, the name, look-back days, percent complete and chart labels.
 */
using System;
using System.Globalization;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Core;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.BarsTypes;
using Xunit;

namespace NinjaTrader.Custom.Tests
{
	public class MultimaticTests
	{
		/// <summary>
		/// Every tick time derives from this start, so AddDays gives a later trading day.
		/// </summary>
		private static readonly DateTime Day = new DateTime(2026, 3, 2, 9, 30, 0);

		// Multimatic bars at a 0.01 tick size, as the platform builds them for BarsPeriodType 502;
		// no values means the bars type's defaults (2, 6, 2).
		private static Bars NewBars(int trend = 0, int reversal = 0, double offset = 0)
		{
			Instrument instrument = new Instrument { MasterInstrument = new MasterInstrument { TickSize = 0.01 } };
			return new Bars(instrument, new BarsPeriod { BarsPeriodType = (BarsPeriodType)502, Value = trend, Value2 = reversal, BaseBarsPeriodValue = offset });
		}

		private static Bars Feed(Bars bars, params double[] prices)
		{
			for (int i = 0; i < prices.Length; i++)
				bars.AddTick(Day.AddSeconds(i), prices[i], 1);
			return bars;
		}

		/// <summary>
		/// Rounding to ten places lets computed prices such as 100.00 + 2 × 0.01 compare equal to
		/// the literal 100.02.
		/// </summary>
		private static double[] Bar(Bars bars, int index)
		{
			return new[] { bars.GetOpen(index), bars.GetHigh(index), bars.GetLow(index), bars.GetClose(index) }.Select(p => Math.Round(p, 10)).ToArray();
		}

		[Fact]
		public void BuildsBarsFromTicksWithTheDefaults()
		{
			// Bar 0 stays at the first tick, 100.00.
			Bars bars = Feed(NewBars(), 100.00, 100.01, 100.03, 100.06, 99.99);

			Assert.IsType<Multimatic>(bars.BarsType);
			Assert.Equal("T2R6O2", bars.BarsType.Name);
			Assert.Equal(4, bars.Count);
			Assert.Equal(new[] { 100.00, 100.00, 100.00, 100.00 }, Bar(bars, 0));
			Assert.Equal(new[] { 99.98, 100.02, 99.98, 100.02 }, Bar(bars, 1));
			// Bar 2 opens at 100.00, two ticks (the default offset) behind bar 1's close of
			// 100.02.
			Assert.Equal(new[] { 100.00, 100.04, 100.00, 100.04 }, Bar(bars, 2));
			// Bar 3 opens at 100.02, two ticks behind 100.04, and the drop to 99.99 ends it as a
			// down bar.
			Assert.Equal(new[] { 100.02, 100.04, 99.99, 99.99 }, Bar(bars, 3));
			Assert.Equal(99.99, bars.LastPrice);
		}

		[Fact]
		public void TheFirstTickOpensABarAtItsPrice()
		{
			Bars bars = NewBars();
			bars.AddTick(Day, 100.25, 7);

			Assert.Equal(1, bars.Count);
			Assert.Equal(new[] { 100.25, 100.25, 100.25, 100.25 }, Bar(bars, 0));
			Assert.Equal(7, bars.GetVolume(0));
			Assert.Equal(Day, bars.GetTime(0));
		}

		[Fact]
		public void AnUpBreakIsCappedAtTheBoundAndTheNewBarOpensBehindItByTheOffset()
		{
			// After the first break the bound is 100.02; a jump to 100.10 still closes at 100.02.
			Bars bars = Feed(NewBars(2, 6, 3), 100.00, 100.01, 100.10);

			Assert.Equal(3, bars.Count);
			// With an offset of 3, bar 1 opens at 99.97, three ticks below its capped close of
			// 100.02.
			Assert.Equal(new[] { 99.97, 100.02, 99.97, 100.02 }, Bar(bars, 1));
			Assert.Equal(new[] { 99.99, 100.02, 99.99, 100.02 }, Bar(bars, 2));
			Assert.Equal(2, bars.GetVolume(1));
		}

		[Fact]
		public void ContinuingNeedsTheTrendTicksAndTurningTheReversalTicks()
		{
			// After an up break at 100.00 with 2 and 6 ticks, the bounds are 100.02 and 99.94; a
			// price must pass a bound, not touch it.
			Bars bars = Feed(NewBars(2, 6, 2), 100.00, 100.01, 100.02);
			Assert.Equal(2, bars.Count);
			Feed(bars, 100.03);
			Assert.Equal(3, bars.Count);

			// After the up break at 100.02, turning needs six ticks: 99.96.
			Feed(bars, 99.97, 99.96);
			Assert.Equal(3, bars.Count);
			// 99.95 passes the 99.96 bound, so bar 2 closes at 99.96 and a new bar opens.
			Feed(bars, 99.95);
			Assert.Equal(4, bars.Count);
			Assert.Equal(new[] { 100.00, 100.02, 99.96, 99.96 }, Bar(bars, 2));
			// Bar 3 opens two ticks back above the down close, 99.98.
			Assert.Equal(new[] { 99.98, 99.98, 99.96, 99.96 }, Bar(bars, 3));
		}

		[Fact]
		public void NoiseBelowATickIsNoBreak()
		{
			// Moves of 0.004 are under one 0.01 tick, so they only widen the first bar's high and
			// low.
			Bars bars = Feed(NewBars(), 100.00, 100.004, 99.996);

			Assert.Equal(1, bars.Count);
			Assert.Equal(100.004, bars.GetHigh(0));
			Assert.Equal(99.996, bars.GetLow(0));
		}

		[Fact]
		public void AnOpenOffsetOf100TurnsTheOffsetOff()
		{
			Bars bars = Feed(NewBars(2, 6, 100), 100.00, 100.01);

			// With the offset off, bar 1 opens at 100.00 with no shift.
			Assert.Equal(new[] { 100.00, 100.00, 100.00, 100.00 }, Bar(bars, 1));
			Assert.Equal("T2R6O100", bars.BarsType.Name);
		}

		[Fact]
		public void ANewTradingDayStartsANewBarWithTheTrendTicksEitherWay()
		{
			// The last break of the first day is down.
			Bars bars = Feed(NewBars(), 100.00, 99.99, 99.97);
			Assert.Equal(3, bars.Count);

			bars.AddTick(Day.AddDays(1), 99.95, 1);
			bars.AddTick(Day.AddDays(1).AddSeconds(1), 99.95, 1);
			bars.AddTick(Day.AddDays(1).AddSeconds(2), 99.97, 1);
			// 99.97 is two ticks above the new day's open of 99.95. It touches the bound without
			// passing it, so it stays in bar 3 even though the last break was down.
			Assert.Equal(4, bars.Count);
			Assert.Equal(new[] { 99.95, 99.97, 99.95, 99.97 }, Bar(bars, 3));

			bars.IsResetOnNewTradingDay = false;
			// With the reset off, a tick on a later day stays in the current bar.
			bars.AddTick(Day.AddDays(2), 99.96, 1);
			Assert.Equal(4, bars.Count);
		}

		[Fact]
		public void ConfigureHidesThePropertiesItDoesNotEvaluateAndRenamesTheValues()
		{
			BarsType barsType = NewBars().BarsType;

			// A hidden property can't be found, so Find returns null.
			Assert.Null(barsType.Properties.Find("BaseBarsPeriodType", true));
			Assert.Null(barsType.Properties.Find("PointAndFigurePriceType", true));
			Assert.Null(barsType.Properties.Find("ReversalType", true));
			Assert.Equal("Tick Trend", barsType.Properties.Find("Value", true).DisplayName);
			Assert.Equal("Tick Reversal", barsType.Properties.Find("Value2", true).DisplayName);
			Assert.Equal("Open Offset", barsType.Properties.Find("BaseBarsPeriodValue", true).DisplayName);
			Assert.Equal("MarketDataType", barsType.Properties.Find("MarketDataType", true).DisplayName);
		}

		[Fact]
		public void LabelLookBackChartLabelAndPercentComplete()
		{
			Bars bars = NewBars(4, 8, 1);
			BarsType barsType = bars.BarsType;

			Assert.Equal("T4R8O1", barsType.Name);
			Assert.Equal(3, barsType.GetInitialLookBackDays(bars.BarsPeriod, new TradingHours(), 500));
			Assert.Equal(0, barsType.GetPercentComplete(bars, Day));

			// The culture is a shared global, so it is saved here and restored in finally for
			// other tests.
			CultureInfo culture = Globals.GeneralOptions.CurrentCulture;
			try
			{
				Globals.GeneralOptions.CurrentCulture = new CultureInfo("en-US");
				Assert.Equal("2:05:09 PM", barsType.ChartLabel(new DateTime(2026, 3, 2, 14, 5, 9)));
			}
			finally
			{
				Globals.GeneralOptions.CurrentCulture = culture;
			}
		}
	}
}
