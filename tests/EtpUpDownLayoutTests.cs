/*
 * Loads EtpUpDown.xaml as plain XML and checks that a Grid root has no Class attribute and that
 * its first child, also a Grid, holds a TextBox and two RepeatButtons in that order.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace NinjaTrader.Custom.Tests
{
	public class EtpUpDownLayoutTests
	{
		[Fact]
		public void TheLayoutHoldsTheTextBoxAndTheTwoButtonsInItsFirstGrid()
		{
			XElement root = XElement.Load("EtpUpDown.xaml");
			XElement inner = root.Elements().First();
			// Dotted names are property elements, which are dropped so only the controls are
			// compared.
			string[] children = inner.Elements().Select(e => e.Name.LocalName).Where(n => !n.Contains(".")).ToArray();

			Assert.Equal("Grid", root.Name.LocalName);
			Assert.Equal("Grid", inner.Name.LocalName);
			Assert.Equal(new[] { "TextBox", "RepeatButton", "RepeatButton" }, children);
			Assert.Null(root.Attributes().FirstOrDefault(a => a.Name.LocalName == "Class"));
		}
	}
}
