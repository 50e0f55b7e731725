#region Using Directives
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
#endregion

namespace NinjaTrader.NinjaScript.Indicators.ETP
{
	/// <summary>
	/// Numeric up/down whose layout is read from a XAML file when it is built, not from compiled
	/// markup.
	/// </summary>
	public class EtpUpDown : System.Windows.Controls.UserControl
	{
		#region Variables
		private bool _contentLoaded;
		public  double minvalue = Int32.MinValue;
		public  double maxvalue = Int32.MaxValue;
		public  double startvalue = 10;
		public  double increment = 0.1;
		public  double number  = 0;
		public  double height  = 20;
		public  double width = 50;
		public  string name = string.Empty;
		public  System.Windows.Controls.Grid g = null;
		public  System.Windows.Controls.TextBox tb = null;
		RepeatButton up = null;
		RepeatButton dn = null;
		#endregion
	
		// Constructor
		public EtpUpDown()
		{
			// Size comes from the field defaults, 20 high and 50 wide.
			InitializeComponent();
			// Centering the text in the textbox
			tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
			tb.Text = startvalue.ToString();			
		}
		
		public EtpUpDown(string n, double min, double max, double sv, double inc, double h, double w)
		{
			name	= n;
			minvalue = min;
			maxvalue = max;
			startvalue = sv;
			increment = inc;
			height = h;
			width = w;
			
			// Fields must be set first: loading reads height, width, startvalue, minvalue and
			// maxvalue.
			InitializeComponent();
			 
			tb.Name = n;
			
			// Centering the text in the textbox
			tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			tb.HorizontalAlignment		= System.Windows.HorizontalAlignment.Right;
			tb.Text						= startvalue.ToString();			
		}
		
		public EtpUpDown(string n, double min, double max, double sv, double inc, double h, double w, Thickness margin)
		{
			name	= n;
			minvalue = min;
			maxvalue = max;
			startvalue = sv;
			increment = inc;
			height = h;
			width = w;
			
			InitializeComponent();
			// g exists only once the XAML has loaded.
			g.Margin = margin;
			 
			tb.Name = n;
			
			// Centering the text in the textbox
			tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			tb.HorizontalAlignment		= System.Windows.HorizontalAlignment.Right;
			tb.Text						= startvalue.ToString();			
		}
		
		/// <summary>
		/// Height and width stay at the defaults of 20 and 50.
		/// </summary>
		public EtpUpDown(string n, double min, double max, double sv, double inc)
		{
			name	= n;
			minvalue = min;
			maxvalue = max;
			startvalue = sv;
			increment = inc;
			
			InitializeComponent();
			 
			tb.Name = n;
			
			// Centering the text in the textbox
			tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
			tb.Text						= startvalue.ToString();			
		}

		/// <summary>
		/// Expects an outer Grid whose first child is a Grid holding the TextBox, up button and
		/// down button at indexes 0, 1 and 2. The inner grid is detached so it can be placed
		/// elsewhere, since a WPF element has one parent. An exception goes on to the caller, as the
		/// constructors cannot do without the layout.
		/// </summary>
		private void InitializeComponent()
		{
		   try
			{
				using (System.IO.FileStream fs = new System.IO.FileStream(Path.Combine(NinjaTrader.Core.Globals.UserDataDir, "bin\\Custom\\Indicators\\ETP\\xaml\\EtpUpDown.xaml"), System.IO.FileMode.Open))
				{
				Grid g1 = (Grid)XamlReader.Load(fs);
				if(g1 != null)
				{
					g = g1.Children[0] as Grid;
					g1.Children.Remove(g);
					g.Height = height;
					g.Width = width;
					
					tb = g.Children[0] as TextBox;
					if(tb != null)
					{
						tb.PreviewKeyDown += new KeyEventHandler(this.NUDTextBox_PreviewKeyDown);
						tb.PreviewKeyUp   += new KeyEventHandler(this.NUDTextBox_PreviewKeyUp);
						tb.TextChanged    += new TextChangedEventHandler(this.NUDTextBox_TextChanged);
					}
					up = g.Children[1] as RepeatButton;
					if(up != null)
						up.Click		 += new System.Windows.RoutedEventHandler(this.NUDButtonUP_Click);
					dn = g.Children[2] as RepeatButton;
					if(dn != null)
						dn.Click	     += new System.Windows.RoutedEventHandler(this.NUDButtonDown_Click);
					// disable the desired button
					if(startvalue == minvalue)
						dn.IsEnabled = false;
					
					if(startvalue == maxvalue)
						up.IsEnabled = false;
				}
				}
			} // end try
			catch (Exception) 
			{
				throw;
			}

		} // end function InitializeComponent
		
		// Click Event handler when the user press the up button
		private void NUDButtonUP_Click(object sender, RoutedEventArgs e)
		{
			// set number
			if(tb.Text != "")
				number = Convert.ToDouble(tb.Text);
			else
				number = 0;
			
			// set the text out of max and min
			if(number < maxvalue)
			{
				// Up is disabled only when a step lands exactly on maxvalue; a step past it is
				// written and then clamped in TextChanged.
				if(number + increment == maxvalue)
				{
					up.IsEnabled = false;
				}
				if(dn.IsEnabled == false)
					dn.IsEnabled = true;

				// Setting Text raises TextChanged, which does the clamping.
				tb.Text = Convert.ToString(number + increment);
			}
		}
		// Click Event handler when the user press the down button
		private void NUDButtonDown_Click(object sender, RoutedEventArgs e)
		{
			// set number
			if(tb.Text != "")
				number = Convert.ToDouble(tb.Text);
			else
				number = 0;
				
			// set the text out of max and min
			if(number > minvalue)
			{
				if(number - increment == minvalue)
				{
					dn.IsEnabled = false;
				}
				if(up.IsEnabled == false)
					up.IsEnabled = true;

				tb.Text = Convert.ToString(number - increment);
			}
		}
		// PreviewKeyDown event handler
		// This event make the increase or deacrese the value using UP and DOWN key on the keyboard
		private void NUDTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Up)
			{
				up.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
				// IsPressed has no public setter, so reflection shows the button held down until
				// PreviewKeyUp releases it.
				typeof(Button).GetMethod("set_IsPressed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(up, new object[] { true });
			}
			if (e.Key == Key.Down)
			{
				dn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
				typeof(Button).GetMethod("set_IsPressed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dn, new object[] { true });
			}
		}
		// PreviewKeyUp event handler
		// This event make the increase or deacrese the value using UP and DOWN key on the keyboard
		private void NUDTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Up)
			{
				typeof(Button).GetMethod("set_IsPressed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(up, new object[] { false });
			}
			if (e.Key == Key.Down)
			{
				typeof(Button).GetMethod("set_IsPressed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dn, new object[] { false });
			}
		}
		// Event handler to control what was put on the textbox
		private void NUDTextBox_TextChanged(object sender, EventArgs e)
		{
			if(tb.Text != "")
			{
				// Unparsable text falls back to startvalue; empty text leaves number at its last
				// value.
				if(double.TryParse(tb.Text, out number) == false)
					tb.Text = startvalue.ToString(); // set the text to be the initial value when the number isn't recognized
			}
			
			// Writing the clamped text raises TextChanged again with an in-range value.
			if(number > maxvalue)
				tb.Text = maxvalue.ToString();
			if(number < minvalue)
				tb.Text = minvalue.ToString();
					
			tb.SelectionStart = tb.Text.Length;	//always set focus last of the textbox the text change is not on the end

		}

		/// <summary>
		/// Each Text assignment raises TextChanged, so the value is clamped there as well.
		/// </summary>
		public void setNumber(double value)
		{
					tb.Text = value.ToString();	
					
					if(value>maxvalue)
						tb.Text = maxvalue.ToString();
					if(value<minvalue)
						tb.Text = minvalue.ToString();
					
		}
		
	} // end class EtpUpDown
} // end namespace
