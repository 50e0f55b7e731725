// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code.
#region Using declarations
using System;
using System.ComponentModel;
#endregion

namespace NinjaTrader.Custom
{
	/// <summary>
	/// The platform's display strings that the scripts read.
	/// </summary>
	public static class Resource
	{
		public static string NinjaScriptIndicatorNameMIN { get { return "MIN"; } }

		public static string NinjaScriptIndicatorDescriptionMIN { get { return "The lowest value over the last Period bars."; } }

		public static string NinjaScriptIndicatorNameMAX { get { return "MAX"; } }

		public static string NinjaScriptIndicatorDescriptionMAX { get { return "The highest value over the last Period bars."; } }

		public static string NinjaScriptIndicatorNameRange { get { return "Range"; } }

		public static string NinjaScriptIndicatorDescriptionRange { get { return "The range (high - low) of each bar."; } }

		public static string RangeValue { get { return "Range value"; } }

		public static string Period { get { return "Period"; } }

		public static string NinjaScriptParameters { get { return "Parameters"; } }
	}

	/// <summary>
	/// Shows an enum's values in the property grid; the stand-in shows their names.
	/// </summary>
	public class ResourceEnumConverter : EnumConverter
	{
		public ResourceEnumConverter(Type type) : base(type)
		{
		}
	}
}
