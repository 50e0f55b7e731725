#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion

//This namespace holds Indicators in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.Indicators
{
	/// <summary>
	/// Rolling maximum of the last Period inputs, kept incrementally. The window is rescanned only
	/// when the bar holding the maximum drops out.
	/// </summary>
	public class MAX : Indicator
	{
		private int lastBar;
		private double lastMax;
		
		private int thisBar;
		private double runningMax;
		private int runningBar;
		
		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description		= NinjaTrader.Custom.Resource.NinjaScriptIndicatorDescriptionMAX;
				Name			= NinjaTrader.Custom.Resource.NinjaScriptIndicatorNameMAX;
				IsOverlay		= true;
				IsSuspendedWhileInactive		= true;
				Period			= 14;
				AddPlot(Brushes.DarkCyan, NinjaTrader.Custom.Resource.NinjaScriptIndicatorNameMAX);
			}
			else if (State == State.Configure)
			{
				lastBar = 0;
				lastMax = 0;
				
				runningMax = 0;
				runningBar = 0;
				thisBar = 0;
			}
		}

		protected override void OnBarUpdate()
		{
			if (CurrentBar == 0)
			{
				runningMax = Input[0];
				lastMax = Input[0];
				runningBar = 0;
				lastBar = 0;
				thisBar = 0;
				Value[0] = Input[0];
				return;
			}
			
			// Rescan when the maximum's bar has left the window or the bars were reloaded. Only
			// past bars are scanned; the current input is compared afterwards. For example, with
			// Period 3 and inputs 5,8,4,3,2, at bar 4 the 8 expires and the rescan of bars 2 and 3
			// gives 4.
			if (CurrentBar - runningBar >= Period || CurrentBar < thisBar)
			{
				runningMax = double.MinValue;
				for (int barsAgo = Math.Min(CurrentBar, Period - 1); barsAgo > 0; barsAgo--)
				{
					// >= moves to the newest equal value, so it stays in the window longer.
					if (Input[barsAgo] >= runningMax)
					{
						runningMax = Input[barsAgo];
						runningBar = CurrentBar - barsAgo;
					}
				}
			}

			// Snapshot once per bar, so later ticks compare against the prior bars' maximum, not
			// one including an earlier tick.
			if (thisBar != CurrentBar)
			{
				lastMax = runningMax;
				lastBar = runningBar;
				thisBar = CurrentBar;
			}

			if (Input[0] >= lastMax)
			{
				runningMax = Input[0];
				runningBar = CurrentBar;
			}
			else
			{
				runningMax = lastMax;
				runningBar = lastBar;
			}
			
			Value[0] = runningMax;

		}

		#region Properties

		[NinjaScriptProperty]
		[Range(1, int.MaxValue)]
		[Display(ResourceType = typeof(NinjaTrader.Custom.Resource), Name = "Period", GroupName = "NinjaScriptParameters", Order = 0)]
		public int Period
		{ get; set; }
		#endregion

	}
}

#region Factory methods
namespace NinjaTrader.NinjaScript.Indicators
{
	public partial class Indicator
	{
		public MAX MAX(ISeries<double> input, int period)
		{
			return MakeIndicator<MAX>(input, indicator => indicator.Period == period, indicator => indicator.Period = period);
		}
	}
}
#endregion
