// Stand-in for the host platform that loads these scripts: a plain replacement written from the
// callers in src/, not the platform's own code.
#region Using declarations
using System;
using System.Globalization;
#endregion

namespace NinjaTrader.Core
{
	public class GeneralOptions
	{
		public CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentCulture;
	}

	public static class Globals
	{
		/// <summary>
		/// The platform's user data folder; bin\Custom under it holds the scripts (src/ here).
		/// </summary>
		public static string UserDataDir { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

		public static GeneralOptions GeneralOptions { get; } = new GeneralOptions();

		public static SharpDX.DirectWrite.Factory DirectWriteFactory
		{
			get { return DirectWrite.Factory; }
		}

		// Made when first asked for, as it is native.
		private static class DirectWrite
		{
			internal static readonly SharpDX.DirectWrite.Factory Factory = new SharpDX.DirectWrite.Factory();
		}
	}
}
