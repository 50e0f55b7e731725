// Builds Multimatic bars from a tick file through the stand-in for the host platform and prints
// them: dotnet run --project example -- TICKS.csv TICKSIZE [TREND REVERSAL OFFSET]
using System;
using System.Globalization;
using System.IO;
using NinjaTrader.Cbi;
using NinjaTrader.Data;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 2 && args.Length != 5)
		{
			Console.Error.WriteLine("usage: TICKS.csv TICKSIZE [TREND REVERSAL OFFSET]");
			return 2;
		}
		CultureInfo invariant = CultureInfo.InvariantCulture;
		Instrument instrument = new Instrument { FullName = Path.GetFileNameWithoutExtension(args[0]), MasterInstrument = new MasterInstrument { TickSize = double.Parse(args[1], invariant) } };
		BarsPeriod period = new BarsPeriod { BarsPeriodType = (BarsPeriodType)502 };
		if (args.Length == 5)
		{
			period.Value = int.Parse(args[2], invariant);
			period.Value2 = int.Parse(args[3], invariant);
			period.BaseBarsPeriodValue = double.Parse(args[4], invariant);
		}
		Bars bars = new Bars(instrument, period);

		int lineNumber = 0;
		foreach (string line in File.ReadLines(args[0]))
		{
			lineNumber++;
			string[] fields = line.Split(',');
			if (fields.Length != 3
				|| !DateTime.TryParseExact(fields[0], "yyyy-MM-dd HH:mm:ss", invariant, DateTimeStyles.None, out DateTime time)
				|| !double.TryParse(fields[1], NumberStyles.Float, invariant, out double price)
				|| !long.TryParse(fields[2], NumberStyles.Integer, invariant, out long volume))
			{
				Console.Error.WriteLine("line " + lineNumber + " skipped: " + line);
				continue;
			}
			bars.AddTick(time, price, volume);
		}

		Console.WriteLine(bars.BarsType.Name);
		for (int i = 0; i < bars.Count; i++)
			Console.WriteLine(string.Join(",", bars.BarsType.ChartLabel(bars.GetTime(i)),
				Price(bars.GetOpen(i)), Price(bars.GetHigh(i)), Price(bars.GetLow(i)), Price(bars.GetClose(i)), bars.GetVolume(i)));
		return 0;
	}

	// Rounded to clear the float noise of the offsets' sums; a tick size has far fewer digits.
	static string Price(double price)
	{
		return Math.Round(price, 10).ToString(CultureInfo.InvariantCulture);
	}
}
