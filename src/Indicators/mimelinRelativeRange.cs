/*
 * Marks bars whose range is narrow compared with recent bars, writing four 0/1 flag series and a
 * weighted sum series, and can label each flagged bar on the chart. On each bar one loop over
 * pIP3_Lookback bars runs the four tests against the Range indicator and against 3-bar high-to-low
 * spans. Each set flag then writes its series, adds its constant to the sum and draws a text label
 * stacked above the bar's high. The series are created in Configure, and the label offsets and
 * font are fixed in DataLoaded, both before the first OnBarUpdate.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion

namespace NinjaTrader.NinjaScript.Indicators
{
	public class mimelinRelativeRange : Indicator
	{
		/// <summary>
		/// Each weight sits in its own decimal digit, so a sum printed with four decimals shows
		/// which flags were set: NR7, NR4 and IP3 together give 0.7 + 0.04 + 0.0003 = 0.7403.
		/// </summary>
		private const double	StatusNR7_Value			=	0.7;
		private const double	StatusNR4_Value			=	0.04;
		private const double	StatusENG_Value			=	0.001;
		private const double	StatusIP3_Value			=	0.0003;
		
		private double			StatusSum_Value;
		
		/// <summary>
		/// Vertical pixel offsets for the labels, as multiples of pBarLabel_OffsetTicks so the four
		/// labels stack with NR7 highest; with the default 30 they are 120, 90, 60 and 30.
		/// </summary>
		private int				StatusNR7_PixelOffset;
		private int				StatusNR4_PixelOffset;
		private int				StatusENG_PixelOffset;
		private int				StatusIP3_PixelOffset;
		
		private Series<double>	StatusNR7_Series,
								StatusNR4_Series,
								StatusENG_Series,
								StatusIP3_Series,
								StatusSum_Series;
		
		private SimpleFont		labelFont;
		
		
		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description = "Trading Supra Data";
				Name										= "Supra Data";
				IsSuspendedWhileInactive					= true;
				
				IsOverlay									= true;
				
				pIP3_Lookback								= 20;
				
				pBarLabel_On								= true;
				pBarLabel_FontSize							= 12;
				pBarLabel_OffsetTicks						= 30;
				pBarLabel_Color								= Brushes.Green;
			}
			else if (State == State.Configure)
			{
				// Infinite lookback keeps every bar's value, so callers can read the flags at any
				// barsAgo.
				StatusNR7_Series							= new Series<double>(this, MaximumBarsLookBack.Infinite);
				StatusNR4_Series							= new Series<double>(this, MaximumBarsLookBack.Infinite);
				StatusENG_Series							= new Series<double>(this, MaximumBarsLookBack.Infinite);
				StatusIP3_Series							= new Series<double>(this, MaximumBarsLookBack.Infinite);
				StatusSum_Series							= new Series<double>(this, MaximumBarsLookBack.Infinite);
			}
			else if (State == State.DataLoaded)
			{
				StatusNR7_PixelOffset						= 4 * pBarLabel_OffsetTicks;
				StatusNR4_PixelOffset						= 3 * pBarLabel_OffsetTicks;
				StatusENG_PixelOffset						= 2 * pBarLabel_OffsetTicks;
				StatusIP3_PixelOffset						= 1 * pBarLabel_OffsetTicks;
				
				// Built once here, after the properties are final, and shared by every label.
				labelFont									= new SimpleFont(@"Arial", pBarLabel_FontSize);
			}
		}

		protected override void OnBarUpdate()
		{
			// At least twenty bars of history, and enough for a longer lookback, which reads back
			// to pIP3_Lookback - 1 bars ago.
			if (this.CurrentBar < Math.Max(20, pIP3_Lookback)) 
				return;
			
			var isNR7 = false;
			var isNR4 = false;
			var isENG = false;
			var isIP3 = false;
			
			// minVol starts at MaxValue so index 0 always records the first 3-bar span; curVol,
			// the current 3-bar span, is only printed.
			var minRangeBar = 0;
			var minVol = double.MaxValue;
			var curVol = MAX(High, 3)[0] - MIN(Low, 3)[0];
			var val = double.MaxValue;
			var minRangePrevBar = -1;
											
			
			// A flag can only be set if the loop reaches its index. NR4 needs a lookback of at
			// least 4, NR7 at least 7 and ENG at least 2.
			for (int x = 0; x < this.pIP3_Lookback; x++)
			{	
				// Index 0 always sets minRangeBar to 0. Because of <=, a tie with any later index
				// moves it off 0, so the NR flags need a range strictly narrower than every bar
				// checked.
				if (Range()[x] <= Range()[0])
					minRangeBar = x;
				
				// True only when bars 1 through 3 were all wider than this bar.
				if (x == 3 && minRangeBar == 0)
					isNR4 = true;
				
				// Once a later index takes minRangeBar it never returns to 0, so NR7 implies NR4.
				if (x == 6 && minRangeBar == 0)
					isNR7 = true;
				
				// Checked once, at x == 1: the current bar's high is below the previous bar's high
				// and its low is above the previous bar's low.
				if (x == 1 && (High[0] < High[1]) && (Low[0] > Low[1]))
					isENG = true;
				
				//IP-N//////////////////////////////////////////////				
				val = MAX(High, 3)[x] - MIN(Low, 3)[x];
				// Strict < keeps the newest index on a tie, so IP3 holds when the current 3-bar
				// span is no wider than any span up to pIP3_Lookback - 1 bars ago; spans of 2.0 at
				// x = 0 and x = 5 still leave minRangePrevBar at 0.
				if (val < minVol)
				{
					minVol = val;
					minRangePrevBar = x;
				}
				
				if (x == pIP3_Lookback - 1)
					if ( minRangePrevBar == 0 )
						isIP3 = true;
			}
			
			// Reset on each bar, because the field outlives the call and each flag only adds to
			// it.
			StatusSum_Value = 0;
			
			if ( isNR4 )
			{
				StatusNR4_Series[0] = 1;
				StatusSum_Value += StatusNR4_Value;
				
				// The tag includes CurrentBar, so each bar keeps its own label and updates of the
				// same bar redraw it instead of adding another; the outline and fill are
				// transparent.
				if (pBarLabel_On)
					Draw.Text(this, 
						"NR4" + CurrentBar.ToString(), 
						true, 
						"NR4",
						0,
						High[0],
						StatusNR4_PixelOffset,
						pBarLabel_Color,
						labelFont,
						TextAlignment.Center,
						Brushes.Transparent,
						Brushes.Transparent,
						0
					);
			}
			else
				StatusNR4_Series[0] = 0;
			
			if ( isNR7 )
			{
				StatusNR7_Series[0] = 1;
				StatusSum_Value += StatusNR7_Value;
				
				if (pBarLabel_On)
					Draw.Text(this, 
						"NR7" + CurrentBar.ToString(), 
						true, 
						"NR7",
						0,
						High[0],
						StatusNR7_PixelOffset,
						pBarLabel_Color,
						labelFont,
						TextAlignment.Center,
						Brushes.Transparent,
						Brushes.Transparent,
						0
					);
			}
			else
				StatusNR7_Series[0] = 0;
			
			if ( isENG )
			{
				StatusENG_Series[0] = 1;
				StatusSum_Value += StatusENG_Value;
				
				if (pBarLabel_On)
					Draw.Text(this, 
						"ENG" + CurrentBar.ToString(), 
						true, 
						"ENG",
						0,
						High[0],
						StatusENG_PixelOffset,
						pBarLabel_Color,
						labelFont,
						TextAlignment.Center,
						Brushes.Transparent,
						Brushes.Transparent,
						0
					);
			}
			else
				StatusENG_Series[0] = 0;
			
			if ( isIP3 )
			{
				StatusIP3_Series[0] = 1;
				StatusSum_Value += StatusIP3_Value;
				
				if (pBarLabel_On)
					Draw.Text(this, 
						"IP3" + CurrentBar.ToString(), 
						true, 
						"IP3",
						0,
						High[0],
						StatusIP3_PixelOffset,
						pBarLabel_Color,
						labelFont,
						TextAlignment.Center,
						Brushes.Transparent,
						Brushes.Transparent,
						0
					);
			}
			else
				StatusIP3_Series[0] = 0;

			// Written on every bar past the guard, and 0 when no flag is set.
			StatusSum_Series[0] = StatusSum_Value;
			
			// pOutputValues_On gets no value in SetDefaults, so it stays false unless set; each
			// bar update prints one comma-separated line.
			if (pOutputValues_On)
				Print("mimelin: " + Time[0] + ",Range1=," + Range()[0] + ",Range3=," + curVol + 
					",NR7_NR4_ENG_IP3=," + StatusNR7[0] + "," + StatusNR4[0] + "," + StatusENG[0] + "," + StatusIP3[0] + ",SUM=," +
					StatusSum[0].ToString("F4"));
		}

		#region Properties
		
		[Browsable(false)]
		[XmlIgnore]
		public Series<double> StatusNR7
		{
			get { return StatusNR7_Series; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public Series<double> StatusNR4
		{
			get { return StatusNR4_Series; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public Series<double> StatusENG
		{
			get { return StatusENG_Series; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public Series<double> StatusIP3
		{
			get { return StatusIP3_Series; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public Series<double> StatusSum
		{
			get { return StatusSum_Series; }
		}

		[NinjaScriptProperty]
		[Range(1, int.MaxValue)]
		[Display(Name="IP3_Lookback", Description="IP3_Lookback", Order=1, GroupName="NinjaScriptParameters")]
		[Browsable(false)]
		public int pIP3_Lookback
		{ get; set; }
		
		[NinjaScriptProperty]
		[Display(Name="BarLabel_On", Description="BarLabel_On", Order=2, GroupName="NinjaScriptParameters")]
		[Browsable(false)]
		public bool pBarLabel_On
		{ get; set; }
		
		[Range(1, int.MaxValue)]
		[Display(Name="BarLabel_FontSize", Description="BarLabel_FontSize", Order=3, GroupName="NinjaScriptParameters")]
		[Browsable(false)]
		public int pBarLabel_FontSize
		{ get; set; }
		
		[Range(1, int.MaxValue)]
		[Display(Name="BarLabel_OffsetTicks", Description="BarLabel_OffsetTicks", Order=4, GroupName="NinjaScriptParameters")]
		[Browsable(false)]
		public int pBarLabel_OffsetTicks
		{ get; set; }
		
		[XmlIgnore]
		[Browsable(false)]
		[Display(Name="BarLabel_Color", Description="BarLabel_Color", Order=5, GroupName="NinjaScriptParameters")]
		public Brush pBarLabel_Color
		{ get; set; }

		/// <summary>
		/// The brush property is XmlIgnore, so the color is saved through this string form and
		/// restored by the setter.
		/// </summary>
		[Browsable(false)]
		public string pBarLabel_ColorSerialize
		{
			get { return Serialize.BrushToString(pBarLabel_Color); }
			set { pBarLabel_Color = Serialize.StringToBrush(value); }
		}

		[Display(Name="OutputValues_On", Description="OutputValues_On", Order=6, GroupName="NinjaScriptParameters")]
		[Browsable(false)]
		public bool pOutputValues_On
		{ get; set; }
		#endregion

	}
}

public enum mimelinRelativeRange_CompareType { BarRange, BarVolume, Input }

#region Factory methods
namespace NinjaTrader.NinjaScript.Strategies
{
	public partial class Strategy
	{
		/// <summary>
		/// Uses the strategy's own Input as the data series.
		/// </summary>
		public Indicators.mimelinRelativeRange mimelinRelativeRange(int pIP3_Lookback, bool pBarLabel_On)
		{
			return mimelinRelativeRange(Input, pIP3_Lookback, pBarLabel_On);
		}

		/// <summary>
		/// Only pIP3_Lookback and pBarLabel_On are compared and set here; the font size, offset,
		/// color and output flag are not passed.
		/// </summary>
		public Indicators.mimelinRelativeRange mimelinRelativeRange(ISeries<double> input, int pIP3_Lookback, bool pBarLabel_On)
		{
			return MakeIndicator<Indicators.mimelinRelativeRange>(input,
				indicator => indicator.pIP3_Lookback == pIP3_Lookback && indicator.pBarLabel_On == pBarLabel_On,
				indicator => { indicator.pIP3_Lookback = pIP3_Lookback; indicator.pBarLabel_On = pBarLabel_On; });
		}
	}
}
#endregion
