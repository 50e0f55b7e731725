// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. The factory methods that extend this partial
// class stand at the end of each indicator's own file.
#region Using declarations
using System.Collections.Generic;
using System.Windows.Media;
using NinjaTrader.Gui;
#endregion

namespace NinjaTrader.NinjaScript.Indicators
{
	public partial class Indicator : SeriesScriptBase, ISeries<double>
	{
		private readonly List<Series<double>> plots = new List<Series<double>>();

		public bool IsOverlay { get; set; }

		public bool IsSuspendedWhileInactive { get; set; }

		public int BarsRequiredToPlot { get; set; }

		/// <summary>
		/// The first plot's values.
		/// </summary>
		public Series<double> Value { get { return plots[0]; } }

		public double this[int barsAgo] { get { return Value[barsAgo]; } }

		public void AddPlot(Brush brush, string name)
		{
			plots.Add(new Series<double>(this, MaximumBarsLookBack.Infinite));
		}

		public void AddPlot(Stroke stroke, PlotStyle plotStyle, string name)
		{
			plots.Add(new Series<double>(this, MaximumBarsLookBack.Infinite));
		}
	}
}
