// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. Bars, their period and sessions do real work here,
// as the bars types run through them; there is no data feed, ticks are handed in by AddTick.
#region Using declarations
using System;
using System.Collections.Generic;
using NinjaTrader.Cbi;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.BarsTypes;
#endregion

namespace NinjaTrader.Data
{
	public enum BarsPeriodType { Tick }

	public enum MarketDataType { Last }

	public class TradingHours
	{
	}

	public class BarsPeriod
	{
		public BarsPeriodType BarsPeriodType { get; set; }

		public string BarsPeriodTypeName { get; set; }

		public int Value { get; set; }

		public int Value2 { get; set; }

		public double BaseBarsPeriodValue { get; set; }

		public BarsPeriodType BaseBarsPeriodType { get; set; }

		public MarketDataType MarketDataType { get; set; }

		// The stand-in keeps these two as plain numbers; no bars type here reads them.
		public int PointAndFigurePriceType { get; set; }

		public int ReversalType { get; set; }
	}

	/// <summary>
	/// Bars of one instrument and period, built by the bars type that declares the period's
	/// BarsPeriodType. A period with none of Value, Value2 and BaseBarsPeriodValue given gets the
	/// bars type's defaults.
	/// </summary>
	public class Bars
	{
		private readonly List<double> opens = new List<double>();
		private readonly List<double> highs = new List<double>();
		private readonly List<double> lows = new List<double>();
		private readonly List<double> closes = new List<double>();
		private readonly List<DateTime> times = new List<DateTime>();
		private readonly List<long> volumes = new List<long>();

		public Bars(Instrument instrument, BarsPeriod barsPeriod)
		{
			Instrument = instrument;
			BarsPeriod = barsPeriod;
			BarsType = BarsType.CreateInstance(barsPeriod.BarsPeriodType);
			if (barsPeriod.Value == 0 && barsPeriod.Value2 == 0 && barsPeriod.BaseBarsPeriodValue == 0)
			{
				BarsType.ApplyDefaultBasePeriodValue(barsPeriod);
				BarsType.ApplyDefaultValue(barsPeriod);
			}
			BarsType.Configure(barsPeriod);
		}

		public BarsType BarsType { get; }

		public Instrument Instrument { get; }

		public BarsPeriod BarsPeriod { get; }

		public bool IsResetOnNewTradingDay { get; set; } = true;

		public bool IsFirstBarOfSession { get; set; }

		public double LastPrice { get; set; }

		public int Count { get { return closes.Count; } }

		public double GetOpen(int index) { return opens[index]; }

		public double GetHigh(int index) { return highs[index]; }

		public double GetLow(int index) { return lows[index]; }

		public double GetClose(int index) { return closes[index]; }

		public DateTime GetTime(int index) { return times[index]; }

		public long GetVolume(int index) { return volumes[index]; }

		/// <summary>
		/// One trade: its price is the data point's open, high, low and close.
		/// </summary>
		public void AddTick(DateTime time, double price, long volume)
		{
			BarsType.AddDataPoint(this, price, time, volume);
		}

		internal void Add(double open, double high, double low, double close, DateTime time, long volume)
		{
			opens.Add(open);
			highs.Add(high);
			lows.Add(low);
			closes.Add(close);
			times.Add(time);
			volumes.Add(volume);
		}

		internal void Update(double high, double low, double close, DateTime time, long volume)
		{
			int last = Count - 1;
			highs[last] = high;
			lows[last] = low;
			closes[last] = close;
			times[last] = time;
			volumes[last] += volume;
		}
	}

	/// <summary>
	/// Sessions of the stand-in are calendar days: a trading day runs from midnight to midnight.
	/// </summary>
	public class SessionIterator
	{
		private DateTime tradingDay = DateTime.MinValue;

		public SessionIterator(Bars bars)
		{
		}

		public DateTime ActualSessionBegin { get; private set; }

		public bool IsNewSession(DateTime time, bool includesEndTimeStamp)
		{
			return time.Date != tradingDay;
		}

		public void CalculateTradingDay(DateTime time, bool includesEndTimeStamp)
		{
			tradingDay = time.Date;
			ActualSessionBegin = tradingDay;
		}

		public void GetNextSession(DateTime time, bool includesEndTimeStamp)
		{
			CalculateTradingDay(time, includesEndTimeStamp);
		}
	}
}
