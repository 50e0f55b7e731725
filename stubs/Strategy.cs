// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. Orders are recorded, never routed or filled; the
// licence check always refuses.
#region Using declarations
using System;
using System.Collections.Generic;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
#endregion

namespace NinjaTrader.NinjaScript.Strategies
{
	public partial class Strategy : SeriesScriptBase
	{
		private readonly List<Order> orders = new List<Order>();

		public Calculate Calculate { get; set; }

		public int EntriesPerDirection { get; set; }

		public EntryHandling EntryHandling { get; set; }

		public bool IsExitOnSessionCloseStrategy { get; set; }

		public int ExitOnSessionCloseSeconds { get; set; }

		public bool IsFillLimitOnTouch { get; set; }

		public bool IsUnmanaged { get; set; }

		public MaximumBarsLookBack MaximumBarsLookBack { get; set; }

		public OrderFillResolution OrderFillResolution { get; set; }

		public int Slippage { get; set; }

		public StartBehavior StartBehavior { get; set; }

		public TimeInForce TimeInForce { get; set; }

		public bool TraceOrders { get; set; }

		public RealtimeErrorHandling RealtimeErrorHandling { get; set; }

		public StopTargetHandling StopTargetHandling { get; set; }

		public int BarsRequiredToTrade { get; set; }

		public bool IsInstantiatedOnEachOptimizationIteration { get; set; }

		public Instrument Instrument { get; set; }

		public Position Position { get; } = new Position();

		public int Count { get { return Bars.Count; } }

		public double TickSize { get { return Instrument.MasterInstrument.TickSize; } }

		public ChartControl ChartControl { get; set; }

		public ChartPanel ChartPanel { get; set; }

		public SharpDX.Direct2D1.RenderTarget RenderTarget { get; set; }

		public virtual string DisplayName { get { return Name; } }

		/// <summary>
		/// The vendor's licence check. The stand-in has no licence server: it always refuses, and
		/// the script goes no further than SetDefaults.
		/// </summary>
		public void VendorLicense(string vendor, string product, string url, string email, Func<bool> check)
		{
			IsUnlicensed = true;
		}

		public void AddDataSeries(BarsPeriod barsPeriod)
		{
			AddBars(new Bars(Instrument, barsPeriod));
		}

		public double GetCurrentBid()
		{
			return Bars.LastPrice;
		}

		public double GetCurrentAsk()
		{
			return Bars.LastPrice;
		}

		public Order SubmitOrderUnmanaged(int barsInProgressIndex, OrderAction orderAction, OrderType orderType, int quantity, double limitPrice, double stopPrice, string oco, string signalName)
		{
			// This stub ignores limitPrice and oco, while the platform prices limit orders with
			// the one and links orders through the other.
			Order order = new Order { Name = signalName, Id = orders.Count + 1, OrderState = OrderState.Accepted, OrderAction = orderAction, OrderType = orderType, Quantity = quantity, StopPrice = stopPrice };
			orders.Add(order);
			return order;
		}

		public void CancelOrder(Order order)
		{
			// The state changes at once, and no OnOrderUpdate is raised, unlike the platform,
			// which reports a cancel through order updates.
			order.OrderState = OrderState.Cancelled;
		}

		public void ChangeOrder(Order order, int quantity, double limitPrice, double stopPrice)
		{
			// This stub ignores limitPrice, while the platform's ChangeOrder changes it too.
			order.Quantity = quantity;
			order.StopPrice = stopPrice;
		}

		public Order GetRealtimeOrder(Order order)
		{
			return order;
		}

		public void RemoveDrawObject(string tag)
		{
			DrawObjects.Remove(tag);
		}

		protected virtual void OnOrderUpdate(Order order, double limitPrice, double stopPrice, int quantity, int filled, double averageFillPrice, OrderState orderState, DateTime time, ErrorCode error, string nativeError)
		{
		}

		protected virtual void OnExecutionUpdate(Execution execution, string executionId, double price, int quantity, MarketPosition marketPosition, string orderId, DateTime time)
		{
		}

		protected virtual void OnPositionUpdate(Position position, double averagePrice, int quantity, MarketPosition marketPosition)
		{
		}

		protected virtual void OnRender(ChartControl chartControl, ChartScale chartScale)
		{
		}
	}
}
