// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. It keeps what is set and records what it is asked.
#region Using declarations
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Data;
#endregion

namespace NinjaTrader.NinjaScript
{
	public enum State { SetDefaults, Configure, DataLoaded, Historical, Realtime, Terminated }

	public enum Calculate { OnBarClose }

	public enum EntryHandling { UniqueEntries }

	public enum OrderFillResolution { High }

	public enum StartBehavior { WaitUntilFlat }

	public enum RealtimeErrorHandling { StopCancelClose }

	public enum StopTargetHandling { PerEntryExecution }

	public enum MaximumBarsLookBack { TwoHundredFiftySix, Infinite }

	[AttributeUsage(AttributeTargets.Property)]
	public class NinjaScriptPropertyAttribute : Attribute
	{
	}

	/// <summary>
	/// The common base of scripts. The host takes a script from state to state; a script that its
	/// licence check refused goes no further than SetDefaults.
	/// </summary>
	public abstract class NinjaScriptBase
	{
		internal bool IsUnlicensed;

		public State State { get; private set; }

		public string Name { get; set; }

		public string Description { get; set; }

		protected virtual void OnStateChange()
		{
		}

		public void Print(string value)
		{
			Console.WriteLine(value);
		}

		public void Print(object value)
		{
			Console.WriteLine(value);
		}

		internal virtual void SetState(State state)
		{
			if (IsUnlicensed && state > State.SetDefaults)
			{
				if (State == State.Terminated)
					return;
				Print(Name + ": no licence for this script; it is terminated.");
				state = State.Terminated;
			}
			State = state;
			OnStateChange();
		}
	}

	public interface ISeries<T>
	{
		T this[int barsAgo] { get; }
	}

	/// <summary>
	/// Values by bar, indexed by bars ago from the owner's current bar on one of its bars series.
	/// A series made by a script stores what is set; the script's price and time series read its
	/// bars.
	/// </summary>
	public class Series<T> : ISeries<T>
	{
		private readonly List<T> values = new List<T>();
		private readonly Func<int, T> source;

		public Series(SeriesScriptBase owner, MaximumBarsLookBack maximumBarsLookBack)
		{
			Owner = owner;
		}

		internal Series(SeriesScriptBase owner, int barsIndex, Func<int, T> source)
		{
			Owner = owner;
			BarsIndex = barsIndex;
			this.source = source;
		}

		internal SeriesScriptBase Owner { get; }

		internal int BarsIndex { get; }

		internal Bars Bars { get { return Owner.BarsList[BarsIndex]; } }

		internal int CurrentBar { get { return Owner.CurrentBars[BarsIndex]; } }

		public T this[int barsAgo]
		{
			get { return GetValueAt(CurrentBar - barsAgo); }
			set
			{
				int index = CurrentBar - barsAgo;
				while (values.Count <= index)
					values.Add(default(T));
				values[index] = value;
			}
		}

		internal T GetValueAt(int index)
		{
			return source != null ? source(index) : values[index];
		}
	}

	/// <summary>
	/// The part that indicators and strategies share: their bars series, the price and time series
	/// over them, bar updates, and the indicators that a script makes and takes along.
	/// </summary>
	public abstract class SeriesScriptBase : NinjaScriptBase
	{
		internal readonly List<Bars> BarsList = new List<Bars>();
		internal readonly List<int> CurrentBars = new List<int>();
		internal readonly HashSet<string> DrawObjects = new HashSet<string>();
		private readonly List<Series<double>> highs = new List<Series<double>>();
		private readonly List<Series<double>> lows = new List<Series<double>>();
		private readonly List<Series<double>> closes = new List<Series<double>>();
		private readonly List<Series<DateTime>> times = new List<Series<DateTime>>();
		private readonly List<SeriesScriptBase> made = new List<SeriesScriptBase>();
		private Series<double> handedInput;
		private Series<double> input;
		private Func<int> lastBar;

		public Bars[] BarsArray { get { return BarsList.ToArray(); } }

		public int BarsInProgress { get; internal set; }

		public Bars Bars { get { return BarsList[BarsInProgress]; } }

		public int CurrentBar { get { return CurrentBars[BarsInProgress]; } }

		public Series<double>[] Highs { get { return highs.ToArray(); } }

		public Series<double>[] Lows { get { return lows.ToArray(); } }

		public Series<double>[] Closes { get { return closes.ToArray(); } }

		public Series<DateTime>[] Times { get { return times.ToArray(); } }

		public ISeries<double>[] Inputs { get { return Closes; } }

		public Series<double> High { get { return highs[BarsInProgress]; } }

		public Series<double> Low { get { return lows[BarsInProgress]; } }

		public Series<DateTime> Time { get { return times[BarsInProgress]; } }

		public ISeries<double> Input { get { return input ?? Inputs[BarsInProgress]; } }

		protected virtual void OnBarUpdate()
		{
		}

		/// <summary>
		/// Brings the script up to the last bar it may see: its maker's current bar for an indicator
		/// that another script made, else the last bar of its bars.
		/// </summary>
		public void Update()
		{
			while (CurrentBars[0] < lastBar())
			{
				CurrentBars[0]++;
				OnBarUpdate();
			}
		}

		internal void AddBars(Bars bars)
		{
			int index = BarsList.Count;
			BarsList.Add(bars);
			CurrentBars.Add(-1);
			highs.Add(new Series<double>(this, index, bars.GetHigh));
			lows.Add(new Series<double>(this, index, bars.GetLow));
			closes.Add(new Series<double>(this, index, bars.GetClose));
			times.Add(new Series<DateTime>(this, index, bars.GetTime));
			if (lastBar == null)
				lastBar = () => bars.Count - 1;
		}

		internal override void SetState(State state)
		{
			base.SetState(state);
			foreach (SeriesScriptBase indicator in made)
				indicator.CatchUp(State);
		}

		private void CatchUp(State state)
		{
			if (state == State.Terminated)
			{
				if (State != State.Terminated)
					SetState(State.Terminated);
				return;
			}
			while (State < state)
				SetState(State + 1);
		}

		/// <summary>
		/// The factory methods' part: returns the indicator that an earlier call with the same input
		/// and parameters made, else makes one (SetDefaults, then the parameters and the input) and
		/// takes it through this script's states. Either way it is brought up to this script's
		/// current bar before its values are read.
		/// </summary>
		internal T MakeIndicator<T>(ISeries<double> input, Func<T, bool> hasParameters, Action<T> setParameters) where T : SeriesScriptBase, new()
		{
			Series<double> source = (Series<double>)input;
			T indicator = made.OfType<T>().FirstOrDefault(m => m.handedInput == source && hasParameters(m));
			if (indicator == null)
			{
				indicator = new T();
				indicator.SetState(State.SetDefaults);
				setParameters(indicator);
				indicator.handedInput = source;
				indicator.input = new Series<double>(indicator, 0, source.GetValueAt);
				indicator.AddBars(source.Bars);
				indicator.lastBar = () => source.CurrentBar;
				made.Add(indicator);
				indicator.CatchUp(State);
			}
			indicator.Update();
			return indicator;
		}
	}
}
