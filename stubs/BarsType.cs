// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. The part that bars types run through does real
// work: the lookup by BarsPeriodType, the order of calls, and adding and updating bars.
#region Using declarations
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using NinjaTrader.Data;
#endregion

namespace NinjaTrader.NinjaScript.BarsTypes
{
	public abstract class BarsType : NinjaScriptBase
	{
		public BarsPeriod BarsPeriod { get; set; }

		public BarsPeriodType BuiltFrom { get; set; }

		public int DaysToLoad { get; set; }

		public bool IsIntraday { get; set; }

		public PropertyDescriptorCollection Properties { get; private set; }

		public SessionIterator SessionIterator { get; set; }

		/// <summary>
		/// Finds the bars type that declares this BarsPeriodType in its SetDefaults among the scripts
		/// compiled with the stand-in, and returns a new one that has had SetDefaults.
		/// </summary>
		internal static BarsType CreateInstance(BarsPeriodType barsPeriodType)
		{
			Type[] types;
			try
			{
				types = typeof(BarsType).Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// Under Mono the WPF-bound scripts cannot load; the bars types can.
				types = e.Types.Where(t => t != null).ToArray();
			}
			foreach (Type type in types.Where(t => t.IsSubclassOf(typeof(BarsType)) && !t.IsAbstract))
			{
				BarsType barsType = (BarsType)Activator.CreateInstance(type);
				barsType.SetState(State.SetDefaults);
				if (barsType.BarsPeriod != null && barsType.BarsPeriod.BarsPeriodType == barsPeriodType)
					return barsType;
			}
			throw new ArgumentException("No bars type declares BarsPeriodType " + (int)barsPeriodType);
		}

		internal void Configure(BarsPeriod barsPeriod)
		{
			BarsPeriod = barsPeriod;
			Properties = new PropertyDescriptorCollection(TypeDescriptor.GetProperties(typeof(BarsPeriod)).Cast<PropertyDescriptor>().ToArray());
			SetState(State.Configure);
		}

		internal void AddDataPoint(Bars bars, double price, DateTime time, long volume)
		{
			OnDataPoint(bars, price, price, price, price, time, volume, false, price, price);
		}

		protected void SetPropertyName(string propertyName, string displayName)
		{
			PropertyDescriptor property = Properties.Find(propertyName, false);
			int index = Properties.IndexOf(property);
			Properties.RemoveAt(index);
			Properties.Insert(index, TypeDescriptor.CreateProperty(typeof(BarsPeriod), property, new DisplayNameAttribute(displayName)));
		}

		protected void AddBar(Bars bars, double open, double high, double low, double close, DateTime time, long volume)
		{
			bars.Add(open, high, low, close, time, volume);
		}

		protected void UpdateBar(Bars bars, double high, double low, double close, DateTime time, long volume)
		{
			bars.Update(high, low, close, time, volume);
		}

		protected abstract void OnDataPoint(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isBar, double bid, double ask);

		public abstract int GetInitialLookBackDays(BarsPeriod barsPeriod, TradingHours tradingHours, int barsBack);

		public abstract void ApplyDefaultBasePeriodValue(BarsPeriod period);

		public abstract void ApplyDefaultValue(BarsPeriod period);

		public abstract string ChartLabel(DateTime dateTime);

		public abstract double GetPercentComplete(Bars bars, DateTime now);
	}
}
