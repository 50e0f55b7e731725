// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. Orders are recorded, never routed or filled.
#region Using declarations
using System;
#endregion

namespace NinjaTrader.Cbi
{
	public enum InstrumentType { Forex }

	public enum MarketPosition { Flat, Long, Short }

	public enum TimeInForce { Gtc }

	public enum ErrorCode { }

	public enum OrderAction { Buy, Sell, SellShort, BuyToCover }

	public enum OrderType { Market, Limit, StopMarket, StopLimit, MIT }

	public enum OrderState { Accepted, Filled, PartFilled, Cancelled, CancelPending, CancelSubmitted }

	public class Instrument
	{
		public string FullName { get; set; }

		public MasterInstrument MasterInstrument { get; set; }
	}

	public class MasterInstrument
	{
		public double TickSize { get; set; }

		public InstrumentType InstrumentType { get; set; }

		public double RoundToTickSize(double price)
		{
			return Ticks(price) * TickSize;
		}

		/// <summary>
		/// Compares two prices in whole ticks, so a difference below half a tick compares equal.
		/// </summary>
		public int Compare(double price1, double price2)
		{
			return Ticks(price1).CompareTo(Ticks(price2));
		}

		private double Ticks(double price)
		{
			return Math.Round(price / TickSize, MidpointRounding.AwayFromZero);
		}
	}

	public class Order
	{
		public string Name { get; set; }

		public long Id { get; set; }

		public OrderState OrderState { get; set; }

		public OrderAction OrderAction { get; set; }

		public OrderType OrderType { get; set; }

		public int Quantity { get; set; }

		public int Filled { get; set; }

		public double StopPrice { get; set; }

		public double AverageFillPrice { get; set; }

		public bool IsLimit { get { return OrderType == OrderType.Limit; } }

		public bool IsStopMarket { get { return OrderType == OrderType.StopMarket; } }

		public bool IsStopLimit { get { return OrderType == OrderType.StopLimit; } }

		public bool IsMarketIfTouched { get { return OrderType == OrderType.MIT; } }
	}

	public class Execution
	{
		public Order Order { get; set; }

		public long Id { get; set; }

		public bool IsEntryStrategy { get; set; }
	}

	public class Position
	{
		public MarketPosition MarketPosition { get; set; }

		public int Quantity { get; set; }
	}
}
