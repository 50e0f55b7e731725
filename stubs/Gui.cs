// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code. There is no chart, drawing or rendering engine here:
// these types keep what the scripts set and hand on to WPF and SharpDX, which are the real ones.
#region Using declarations
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NinjaTrader.Core;
#endregion

namespace NinjaTrader.Gui
{
	public enum DashStyleHelper { DashDot }

	public enum PlotStyle { Bar }

	/// <summary>
	/// A line's look; the stand-in draws nothing, so it keeps only the brush that the scripts read.
	/// </summary>
	public class Stroke
	{
		public Stroke(Brush brush, float width)
		{
			Brush = brush;
		}

		public Stroke(Brush brush, DashStyleHelper dashStyleHelper, float width)
		{
			Brush = brush;
		}

		public Brush Brush { get; set; }
	}

	public static class Serialize
	{
		public static string BrushToString(Brush brush)
		{
			return new BrushConverter().ConvertToInvariantString(brush);
		}

		public static Brush StringToBrush(string value)
		{
			return (Brush)new BrushConverter().ConvertFromInvariantString(value);
		}
	}

	/// <summary>
	/// Orders a category in the property grid, which the stand-in does not have.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class CategoryOrderAttribute : Attribute
	{
		public CategoryOrderAttribute(string category, int order)
		{
		}
	}
}

namespace NinjaTrader.Gui.Tools
{
	public class SimpleFont
	{
		private readonly string family;
		private readonly double size;

		public SimpleFont(string family, double size)
		{
			this.family = family;
			this.size = size;
		}

		public bool Bold { get; set; }

		public SharpDX.DirectWrite.TextFormat ToDirectWriteTextFormat()
		{
			return new SharpDX.DirectWrite.TextFormat(Globals.DirectWriteFactory, family, Bold ? SharpDX.DirectWrite.FontWeight.Bold : SharpDX.DirectWrite.FontWeight.Normal, SharpDX.DirectWrite.FontStyle.Normal, (float)size);
		}
	}

	public static class RenderExtensions
	{
		public static SharpDX.Direct2D1.Brush ToDxBrush(this Brush brush, SharpDX.Direct2D1.RenderTarget renderTarget)
		{
			Color color = ((SolidColorBrush)brush).Color;
			return new SharpDX.Direct2D1.SolidColorBrush(renderTarget, new SharpDX.Mathematics.Interop.RawColor4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f * (float)brush.Opacity));
		}

		public static float ConvertToVerticalPixels(this double value, PresentationSource presentationSource)
		{
			return (float)(value * presentationSource.CompositionTarget.TransformToDevice.M22);
		}
	}
}

namespace NinjaTrader.Gui.Chart
{
	public class ChartControl : UserControl
	{
		public PresentationSource PresentationSource { get; set; }

		public int LastSlotPainted { get; set; }

		/// <summary>
		/// The stand-in lays no bars out, so every time is at the left edge.
		/// </summary>
		public int GetXByTime(DateTime time)
		{
			return 0;
		}
	}

	/// <summary>
	/// The stand-in's scale maps one pixel to one price unit, from zero at the top.
	/// </summary>
	public class ChartScale
	{
		public double GetValueByY(float y)
		{
			return y;
		}

		public float GetYByValue(double value)
		{
			return (float)value;
		}
	}

	public class ChartPanel : FrameworkElement
	{
	}

	public class Chart : Window
	{
		public TabControl MainTabControl { get; set; }

		public List<object> MainMenu { get; } = new List<object>();
	}

	public class ChartTab
	{
		public ChartControl ChartControl { get; set; }
	}
}
