#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion

//This namespace holds Indicators in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.Indicators
{
	/// <summary>
	/// The Range indicator displays the current range (high - low) of each bar.
	/// </summary>
	public class Range : Indicator
	{

		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description		= NinjaTrader.Custom.Resource.NinjaScriptIndicatorDescriptionRange;
				Name			= NinjaTrader.Custom.Resource.NinjaScriptIndicatorNameRange;
				// Each value uses only its own bar, so plotting starts at bar 0.
				BarsRequiredToPlot = 0;
				IsSuspendedWhileInactive = true;
				AddPlot(new Stroke(Brushes.Goldenrod, 2), PlotStyle.Bar, NinjaTrader.Custom.Resource.RangeValue);
			}
		}

		protected override void OnBarUpdate()
		{
			// Zero on a bar whose high equals its low. mimelinRelativeRange reads this as its
			// per-bar range.
			Value[0] = High[0] - Low[0];
		}

	}
}

#region Factory methods
namespace NinjaTrader.NinjaScript.Indicators
{
	public partial class Indicator
	{
		public Range Range()
		{
			return MakeIndicator<Range>(Input, indicator => true, indicator => { });
		}
	}
}
#endregion
