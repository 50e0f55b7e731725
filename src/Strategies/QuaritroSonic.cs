/*
 * Runs an unmanaged-order strategy that trades off two price lines the user places by clicking the
 * chart. A toolbar added to the chart window sets the Buy Line and Sell Line, arms long or short
 * trading, and holds the quantity, stop ticks and target ticks for two order groups, 1 and 2. On
 * each closed bar in realtime, inside the allowed time windows, a bar trading through a line while
 * the relative range indicator shows a flag submits entries for both groups. OnExecutionUpdate
 * then attaches a stop and a target per filled entry, tracked by name in ord, and OnOrderUpdate
 * prunes them as they end. When target 1 fills, the group 2 stop moves toward breakeven, and
 * OnBarUpdate later trails it to target 1's fill price. UI work is marshalled through the chart
 * dispatcher, while order callbacks run on the strategy side.
 */
#region Using declarations  
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript;
using Button = System.Windows.Controls.Button;
using System.Windows.Input;
using ButtonBorder = System.Windows.Controls.Border;
using SharpDX;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.Indicators.ETP;

#endregion

namespace NinjaTrader.NinjaScript.Strategies
{
    /// <summary>
    /// Sets the order of the named property groups in the strategy's settings grid, lowest index
    /// first.
    /// </summary>
    [CategoryOrder("Trade Management", 4)]
    [CategoryOrder("Indicator Settings", 0)]
    [CategoryOrder("Position Options", 3)]
    [CategoryOrder("Optimisers", 5)]
    [CategoryOrder("Display", 1)]
    [CategoryOrder("Button Colors", 2)]
    public class QuaritroSonic : Strategy, ICustomTypeDescriptor
    {
        /// <summary>
        /// Record kept in ordTrack under the name of a group 1 take-profit. It holds that target's
        /// fill price, the quantity filled so far, and whether OnBarUpdate has already trailed the
        /// group 2 stop. OnOrderUpdate creates or refreshes it when the target fills, and
        /// OnBarUpdate reads it so the trail happens at most once per fill.
        /// </summary>
        public class OrderTrack
        {
            /// <summary>
            /// Fill price of the group 1 target; the trailing step in OnBarUpdate moves the group 2
            /// stop to this price.
            /// </summary>
            public double currentTargetAPrice { get; set; } = 0;
            /// <summary>
            /// Running quantity; a later fill of the same target adds to it instead of replacing
            /// it.
            /// </summary>
            public int currentTargetAQty { get; set; } = 0;
            /// <summary>
            /// Set once the group 2 stop has been trailed, so later bars leave that stop alone
            /// until the target fills again and resets this to false.
            /// </summary>
            public bool trailingStopMoved { get; set; } = false;

            public OrderTrack(double cTargetAPrice, int cTargetAQty, bool tStopMoved)
            {
                this.currentTargetAPrice = cTargetAPrice;
                this.currentTargetAQty = cTargetAQty;
                this.trailingStopMoved = tStopMoved;
            }
        }

        #region variables
        // User defined variables (add any user defined variables below)
        string thisName;

        /// <summary>
        /// Serialises OnExecutionUpdate calls. It is a separate object from lockObjOrderUpdate, so
        /// an execution update and an order update are not kept apart by these locks.
        /// </summary>
        object lockObj = new object();
        /// <summary>
        /// Serialises OnOrderUpdate calls.
        /// </summary>
        object lockObjOrderUpdate = new object();

        // Buy and Sell buttons for drawing lines
        bool waitBuy, waitSell;

        // Button states (on, off).
        bool bOnL, bOnS;

        // Buy and Sell line prices for drawing lines
        double buyPrc, sellPrc;

        // Last bar a signal was drawn on.
        int ldb;

        // On/Off
        bool working;

        // Order Dictionary
        Dictionary<string, List<Order>> ord;

        // Entry order List.
        List<Order> entryOrd;

        // Relative range indicator
        NinjaTrader.NinjaScript.Indicators.mimelinRelativeRange relativeRange;

        // Ammo
        int ammo;

        // The toolbar has been added
        bool toolbarAdded;

        // Order one canceller
        int oco;

        // Chart panel exists.
        bool panA;

        // Chart Part Variables
        //Chart Window, Canvas and Chart Controller
        NinjaTrader.Gui.Chart.Chart chW;
        /// <summary>
        /// Chart scale captured on every OnRender. checkLine needs it to turn a click's Y pixel
        /// into a price, so a click that arrives before the first render throws, and
        /// chart_MouseDown catches and prints the error.
        /// </summary>
        ChartScale cS;
        /// <summary>
        /// Chart control captured on every OnRender, alongside cS.
        /// </summary>
        ChartControl cC;
        /// <summary>
        /// Grid that hosts the chart's main tab control; insertControl and removeControl add and
        /// remove a row in it for the toolbar.
        /// </summary>
        Grid chG;
        /// <summary>
        /// Chart tab slot, declared for the toolbar code.
        /// </summary>
        ChartTab chT;

        //StackPanels
        Grid iG;
        /// <summary>
        /// Menu that holds every toolbar control; it is the single element added to and removed
        /// from chG.
        /// </summary>
        Menu tpM;

        //Seperator
        Dictionary<string, Separator> sep;

        // Button
        Dictionary<string, Button> but;

        // Label
        Dictionary<string, Label> lab;

        // Number Box
        Dictionary<string, EtpUpDown> ud;

        // Exit Limit
        bool exit;

        // Has it been just less than lookback since the multimatic algorithm has kicked off
        int alertBar;

        // Buy and Sell click point for a confirmation window.
        System.Windows.Point sellClickPoint, buyClickPoint;

        /// <summary>
        /// Turns the log helpers on. It is set in SetDefaults, and when true addToToolbar also adds
        /// the Debug Vars button.
        /// </summary>
        bool Debug;

        // Offsets
        int TickTrend, TickReversal, OpenOffset;

        /// <summary>
        /// Index of the series used for prices and signals: 1 when the extra bars series added in
        /// Configure is in use, and 0 otherwise. Highs, Lows, Closes, Times and BarsArray are all
        /// read through it.
        /// </summary>
        private int DataIndex;

        /// <summary>
        /// Execution ids checked in OnExecutionUpdate before a bracket is attached.
        /// </summary>
        private List<long> execId;

        // Order tracking
        private Dictionary<string, OrderTrack> ordTrack;

        /// <summary>
        /// Average fill of the last long entry handled by SetTgtStp. It is the base for the long
        /// stops and targets, the breakeven move in OnOrderUpdate and the trailing trigger in
        /// OnBarUpdate.
        /// </summary>
        private double long_avg_fill;
        /// <summary>
        /// Short counterpart of long_avg_fill, set in SetTgtStp and read by the same three steps.
        /// </summary>
        private double short_avg_fill;
        /// <summary>
        /// Set once groupOrders has run; only the Debug Vars button reports it.
        /// </summary>
        private bool grouped_orders;

        //Current Bar
        int curB;

        // Bar safety condition
        int sTrade;

        // Entry bar for cancel on new bar
        int setBar;

        /// <summary>
        /// Tracks the trading session of the current bar. getAutoStop only scans bars after
        /// ActualSessionBegin, and OnBarUpdate advances the iterator on each session's first bar.
        /// </summary>
        private SessionIterator sessionIterator;

        #endregion
        /// <summary>
        /// This method is used to configure the strategy and is called once before any strategy method is called.
        /// </summary>
        public QuaritroSonic()
        {
            // Used as both Name in SetDefaults and DisplayName.
            thisName = "ZennoLor Quaritro Sonic";

            VendorLicense("ZennoLor", "QuaritroSonic", "www.zennolor.example", "sonic@zennolor.example", () =>
            {
                if (Instrument.MasterInstrument.InstrumentType == InstrumentType.Forex)
                {
                    Print("No license");
                    return false;
                }

                Print("License found");
                return false;
            });

            // ord maps an order name, such as Stop Loss Long 1, to every live order filed under
            // that name. Partial entry fills put several stops or targets under one name, which is
            // why each value is a list.
            ord = new Dictionary<string, List<Order>>();
            // Entry orders submitted by setEntry. OnBarUpdate uses them to cancel unfilled entries
            // on a later bar, and the Close Trade button uses them while flat.
            entryOrd = new List<Order>();

            // Entries are only taken while CurrentBar is within sTrade bars of the end of the
            // series being processed.
            sTrade = 4;
            working = true;

            // exit starts true, so ExitAll does nothing until enterLong or enterShort clears it.
            exit = true;

            // Overwritten in Configure with 0 or 1, following the final value of UseMultimatic.
            DataIndex = 1;

            execId = new List<long>();

            sep = new Dictionary<string, Separator>();
            but = new Dictionary<string, Button>();
            lab = new Dictionary<string, Label>();
            ud = new Dictionary<string, EtpUpDown>();

            // Trailing records keyed by Take Profit Long 1 or Take Profit Short 1.
            ordTrack = new Dictionary<string, OrderTrack>();
        }
        /// <summary>
        /// Drives the lifecycle in order. Configure picks tick settings for the extra bars series
        /// and adds it, DataLoaded builds the toolbar and the indicator on that series, and
        /// Historical sets up the session iterator and the click handler. Realtime swaps stored
        /// orders for their live versions, and Terminated removes the UI.
        /// </summary>
        protected override void OnStateChange()
        {
            if (State == State.SetDefaults)
            {
                Description = @"ZennoLor, Quaritro, Strategy";
                Name = thisName;
                // With OnBarClose, each OnBarUpdate sees only finished bars, so signals,
                // stale-entry cancels and trailing all react to the bar that just closed.
                Calculate = Calculate.OnBarClose;
                EntriesPerDirection = 2;
                EntryHandling = EntryHandling.UniqueEntries;
                IsExitOnSessionCloseStrategy = false;
                ExitOnSessionCloseSeconds = 30;
                IsFillLimitOnTouch = false;
                // Unmanaged mode: this class submits, changes and cancels every entry, stop,
                // target and exit itself through SubmitOrderUnmanaged, ChangeOrder and
                // CancelOrder.
                IsUnmanaged = true;
                MaximumBarsLookBack = MaximumBarsLookBack.TwoHundredFiftySix;
                OrderFillResolution = OrderFillResolution.High;
                Slippage = 0;
                // With WaitUntilFlat, the platform holds off live orders until the strategy's
                // historical position is flat.
                StartBehavior = StartBehavior.WaitUntilFlat;
                TimeInForce = TimeInForce.Gtc;
                TraceOrders = false;
                RealtimeErrorHandling = RealtimeErrorHandling.StopCancelClose;
                StopTargetHandling = StopTargetHandling.PerEntryExecution;
                BarsRequiredToTrade = 20;
                IsInstantiatedOnEachOptimizationIteration = true;
                // Look back options range from > 1. 
                lookBack = 20;

                buyS = new Stroke(Brushes.Lime, DashStyleHelper.DashDot, 2);
                sellS = new Stroke(Brushes.Red, DashStyleHelper.DashDot, 2);

                fnt = new SimpleFont("Century gothic", 15) { Bold = true };

                onBc = Brushes.Lime;
                ofBc = Brushes.DeepPink;
                ofBt = Brushes.White;
                labelC = Brushes.White;

                // ammo counts how many entries the armed button allows before it turns itself off.
                // It starts at the default and is reset to it by checkAmmo.
                defaultAmmo = 5;
                ammo = defaultAmmo;

                // Group 1 defaults: quantity 1, stop 10 ticks, target 20 ticks.
                sQ = 1;
                sS = 10;
                sT = 20;

                // Group 2 defaults: quantity 1, stop 10 ticks, target 40 ticks. A quantity of 0
                // makes setEntry skip that group.
                tQ = 1;
                tS = 10;
                tT = 40;

                // Equal start and end times switch a window off; with both windows off, CheckTime
                // allows trading at any time.
                stT = new TimeSpan(0, 0, 0);
                enT = new TimeSpan(0, 0, 0);
                stT1 = new TimeSpan(0, 0, 0);
                enT1 = new TimeSpan(0, 0, 0);

                StopoutToBreakEven = true;
                TrailingStop = true;
                AutoSetStop = false;
                MaxBackLows = 10;
                // With a target of 20 ticks and a multiplier of 3, the trailing step in
                // OnBarUpdate fires once price is 60 ticks past the average fill.
                TrailingStopMultiplier = 3;

                AdvancedFeatures = false;

                ShowSignals = false;
                UseMultimatic = true;

                // Extra ticks added to the one-tick threshold that chooses between a stop-market
                // entry and a market entry in OnBarUpdate.
                VolatilityTicks = 0;

                Debug = true;
            }
            else if (State == State.Configure)
            {
                // Picks trend, reversal and open-offset tick settings for the extra bars series by
                // testing the instrument's full name. The tests run in this order and the first
                // match wins, so a name containing several of the codes takes the settings of the
                // earliest one.
                if (UseMultimatic)
                {
                    Print(string.Format("Instrument.FullName: {0}", Instrument.FullName));
                    if (Instrument.FullName.Contains("NQ") || Instrument.FullName.Contains("MNQ"))
                    {
                        TickTrend = 11;
                        TickReversal = 11;
                        OpenOffset = 11;
                    }
                    else if (Instrument.FullName.Contains("ES") || Instrument.FullName.Contains("MES"))
                    {
                        TickTrend = 6;
                        TickReversal = 6;
                        OpenOffset = 6;
                    }
                    else if (Instrument.FullName.Contains("YM") || Instrument.FullName.Contains("MYM"))
                    {
                        TickTrend = 8;
                        TickReversal = 8;
                        OpenOffset = 8;
                    }
                    else if (Instrument.FullName.Contains("RTY"))
                    {
                        TickTrend = 6;
                        TickReversal = 6;
                        OpenOffset = 6;
                    }
                    else if (Instrument.FullName.Contains("EMD"))
                    {
                        TickTrend = 4;
                        TickReversal = 4;
                        OpenOffset = 4;
                    }
                    else if (Instrument.FullName.Contains("QM"))
                    {
                        TickTrend = 3;
                        TickReversal = 3;
                        OpenOffset = 3;
                    }
                    else if (Instrument.FullName.Contains("CL"))
                    {
                        TickTrend = 4;
                        TickReversal = 4;
                        OpenOffset = 4;
                    }
                    else if (Instrument.FullName.Contains("RB"))
                    {
                        TickTrend = 4;
                        TickReversal = 4;
                        OpenOffset = 4;
                    }
                    else if (Instrument.FullName.Contains("HO"))
                    {
                        TickTrend = 4;
                        TickReversal = 4;
                        OpenOffset = 4;
                    }
                    else if (Instrument.FullName.Contains("NG"))
                    {
                        TickTrend = 2;
                        TickReversal = 2;
                        OpenOffset = 2;
                    }
                    else if (Instrument.FullName.Contains("GC"))
                    {
                        TickTrend = 4;
                        TickReversal = 4;
                        OpenOffset = 4;
                    }
                    else if (Instrument.FullName.Contains("SI"))
                    {
                        TickTrend = 3;
                        TickReversal = 3;
                        OpenOffset = 3;
                    }
                    else if (Instrument.FullName.Contains("HG"))
                    {
                        TickTrend = 3;
                        TickReversal = 3;
                        OpenOffset = 3;
                    }
                    else if (Instrument.FullName.Contains("ZC"))
                    {
                        TickTrend = 1;
                        TickReversal = 1;
                        OpenOffset = 1;
                    }
                    else if (Instrument.FullName.Contains("ZS"))
                    {
                        TickTrend = 1;
                        TickReversal = 1;
                        OpenOffset = 1;
                    }
                    else if (Instrument.FullName.Contains("ZM"))
                    {
                        TickTrend = 1;
                        TickReversal = 1;
                        OpenOffset = 1;
                    }
                    else if (Instrument.FullName.Contains("ZL"))
                    {
                        TickTrend = 1;
                        TickReversal = 1;
                        OpenOffset = 1;
                    }
                    else if (Instrument.FullName.Contains("ZN"))
                    {
                        TickTrend = 1;
                        TickReversal = 1;
                        OpenOffset = 1;
                    }
                    else if (Instrument.FullName.Contains("ZB"))
                    {
                        TickTrend = 1;
                        TickReversal = 1;
                        OpenOffset = 1;
                    }
                    else if (Instrument.FullName.Contains("ZF"))
                    {
                        TickTrend = 1;
                        TickReversal = 1;
                        OpenOffset = 1;
                    }
                    else if (Instrument.FullName.Contains("EURUSD"))
                    {
                        TickTrend = 2;
                        TickReversal = 2;
                        OpenOffset = 2;
                    }

                    // Adds the extra series only when a name matched. Its bar type is cast from a
                    // number, and Value, Value2 and BaseBarsPeriodValue carry the three tick
                    // settings picked above.
                    if (TickTrend > 0 && TickReversal > 0 && OpenOffset > 0)
                    {
                        AddDataSeries(new BarsPeriod
                        {
                            BarsPeriodType = (BarsPeriodType)502,
                            Value = TickTrend,
                            Value2 = TickReversal,
                            MarketDataType = MarketDataType.Last,
                            BaseBarsPeriodValue = OpenOffset,
                        });
                    }
                    else
                    {
                        // No match leaves all three settings at zero, so the strategy falls back
                        // to the primary series.
                        UseMultimatic = false;
                    }
                }

                // With no tick settings, the indicator is built on the primary series here.
                // Otherwise it is built on the extra series in DataLoaded, once Inputs[1] exists.
                if (TickTrend == 0 && TickReversal == 0 && OpenOffset == 0)
                {
                    relativeRange = mimelinRelativeRange(lookBack, false);
                }

                // DataIndex follows the final UseMultimatic value, so the fallback above also
                // moves every price lookup to series 0.
                if (UseMultimatic)
                {
                    DataIndex = 1;
                }
                else
                {
                    DataIndex = 0;
                }

            }
            else if (State == State.DataLoaded)
            {
                try
                {
                    // addToToolbar queues its UI work on the chart dispatcher and returns at once;
                    // toolbarAdded is set only when that queued work has finished.
                    if (!toolbarAdded)
                        addToToolbar();
                }
                catch (Exception ex)
                {
                    Print(ex);
                }

                // Inputs[1] is the extra series added in Configure, so the indicator's status
                // values follow that series.
                if (UseMultimatic && TickTrend > 0 && TickReversal > 0 && OpenOffset > 0)
                {
                    relativeRange = mimelinRelativeRange(Inputs[1], lookBack, false);
                }
            }
            else if (State == State.Realtime)
            {
                // Order objects kept during the historical run stay in ord after the switch to
                // realtime. GetRealtimeOrder returns the live counterpart of each, so later
                // ChangeOrder and CancelOrder calls act on working orders. The keys are copied to
                // a list before the loop.
                if (ord.Count > 0)
                {
                    var keys = ord.Keys.ToList();
                    for (int i = 0; i < keys.Count; i++)
                    {
                        for (int j = 0; j < ord[keys[i]].Count; j++)
                        {
                            Order realTimeOrder = GetRealtimeOrder(ord[keys[i]][j]);
                            ord[keys[i]][j] = realTimeOrder;
                        }
                    }
                }
            }
            else if (State == State.Historical)
            {
                // Created before historical bars run, because OnBarUpdate and getAutoStop use it
                // from the first processed bar on.
                sessionIterator = new SessionIterator(Bars);

                // The click handler sets the buy and sell line prices; cleaner unhooks it.
                if (ChartPanel != null)
                    ChartPanel.MouseDown += new MouseButtonEventHandler(chart_MouseDown);
            }
            else if (State == State.Terminated)
            {
                try
                {
                    // cleaner queues its UI work on the dispatcher; this catch only covers errors
                    // raised before that work is queued.
                    cleaner();
                }
                catch (Exception ex)
                {
                    Print(ex);
                }
            }
        }
        /// <summary>
        /// Prints a formatted message stamped with the current bar time when Debug is on. The text
        /// goes through String.Format, so literal braces in msg must be doubled when args are
        /// passed.
        /// </summary>
        protected void log(string msg, params object[] args)
        {
            if (Debug)
            {
                Print(Time[0] + " Quaritro: " + String.Format(msg, args));
            }
        }
        /// <summary>
        /// Plain-text overload for messages that already carry their values; the text is printed as
        /// is.
        /// </summary>
        protected void log(string msg)
        {
            if (Debug)
            {
                Print(Time[0] + " Quaritro: " + msg);
            }
        }
        /// <summary>
        /// Runs on the chart dispatcher from OnBarUpdate and makes the arm flags agree with the
        /// buttons. A flag that is on while its button shows the off color ofBc is cleared. The
        /// test compares brush references, so it matches buttons painted with the ofBc object
        /// itself, as checkAmmo and OnOffB do.
        /// </summary>
        private void DoubleCheckButtons()
        {
            try
            {
                if (but.ContainsKey("bOnOffL") && bOnL && (but["bOnOffL"].Background == ofBc))
                {
                    log("Long button was on, and it should be off");
                    bOnL = false;
                }
                if (but.ContainsKey("bOnOffS") && bOnS && (but["bOnOffS"].Background == ofBc))
                {
                    log("Short button was on, and it should be off");
                    bOnS = false;
                }
            }
            catch (Exception ex)
            {
                Print(ex);
            }
        }
        /// <summary>
        /// Moves a stop order to the requested price, but pulls it back when it would sit too close
        /// to the market. The tick distance comes from sS for names containing 1 and tS otherwise.
        /// For a long with bid 4500, tick 0.25 and sS 10, a stop of 4499.5 is within five ticks of
        /// the bid and becomes the lower of 4497.5 and 4499.5, so 4497.5. A stop of 4498 is more
        /// than five ticks away and goes through unchanged.
        /// </summary>
        private void ChangeStp(Order ord, int quant, double limit, double stop)
        {
            double newStop = stop;
            double ticks = ord.Name.Contains("1") ? sS : tS;

            // Don't allow changing the stop price for a limit order.
            if (limit != 0)
                return;

            if (Position.MarketPosition == MarketPosition.Long)
            {
                if (stop < GetCurrentBid() - 5 * TickSize)
                {
                    newStop = stop;
                }
                else
                {
                    newStop = Math.Min(GetCurrentBid() - ticks * TickSize, stop);
                }
            }
            else if (Position.MarketPosition == MarketPosition.Short)
            {
                // Short mirror: a stop more than five ticks above the ask is kept, otherwise it is
                // raised to at least the ask plus the tick distance.
                if (stop > GetCurrentAsk() + 5 * TickSize)
                {
                    newStop = stop;
                }
                else
                {
                    newStop = Math.Max(GetCurrentAsk() + ticks * TickSize, stop);
                }
            }
            else // If we're flat, don't change the stop for any reason.
            {
                // While flat nothing is protected, so no change is sent.
                return;
            }

            log("\t\t\t{0}: Changed stop from: {1} to: {2}", ord.Name, stop, newStop);

            ChangeOrder(ord, quant, limit, newStop);
        }
        /// <summary>
        /// Adjusts a target from the other side. For a long with ask 4500, tick 0.25 and sT 20, a
        /// target of 4502 lies more than five ticks above the ask and is kept, while 4501 is
        /// replaced by 4500 + 5.0 = 4505. Unlike ChangeStp, the replacement is always the full tick
        /// distance from the market. The price goes in the stop argument, which is the trigger of
        /// the MIT targets placed in SetTgtStp.
        /// </summary>
        private void ChangeTgt(Order ord, int quant, double limit, double target)
        {
            double newTarget = target;
            double ticks = ord.Name.Contains("1") ? sT : tT;

            if (limit != 0)
                return;

            if (Position.MarketPosition == MarketPosition.Long)
            {
                if (target > GetCurrentAsk() + 5 * TickSize)
                {
                    newTarget = target;
                }
                else
                {
                    newTarget = GetCurrentAsk() + ticks * TickSize;
                }
            }
            else if (Position.MarketPosition == MarketPosition.Short)
            {
                if (target < GetCurrentBid() - 5 * TickSize)
                {
                    newTarget = target;
                }
                else
                {
                    newTarget = GetCurrentBid() - ticks * TickSize;
                }
            }
            else
            {
                return;
            }

            ChangeOrder(ord, quant, limit, newTarget);
        }
        /// <summary>
        /// Decides whether an entry may go out and spends ammo for it. It returns true only when
        /// flat, the button for that direction is armed and ammo is above zero. Example with
        /// defaultAmmo 5: five entries take ammo 5→4→3→2→1→0. On the fifth, the button turns off
        /// and ammo resets to 5, but that fifth entry is still allowed.
        /// </summary>
        private bool checkAmmo(int direction)
        {
            // Entries are only allowed from flat, so a false here also blocks the
            // reverse-and-enter path in OnBarUpdate.
            if (Position.MarketPosition != MarketPosition.Flat)
            {
                return false;
            }

            if (bOnL && direction == 1)
            {
                // Reached when the ammo box was set to 0 while armed: the button is switched off,
                // ammo goes back to the default, and no entry is taken.
                if (ammo <= 0)
                {
                    bOnL = false;
                    ammo = defaultAmmo;

                    // Button and box changes go through the chart dispatcher because this method
                    // runs on the strategy side.
                    if (but.ContainsKey("bOnOffL"))
                        ChartControl.Dispatcher.InvokeAsync((() =>
                        {
                            but["bOnOffL"].Background = ofBc;
                        }));

                    if (ud.ContainsKey("nudAmmo"))
                        ChartControl.Dispatcher.InvokeAsync((() =>
                        {
                            changeUD("nudAmmo", ammo);
                        }));
                }
                else
                {
                    // Spending happens before the caller tests its other conditions, so ammo drops
                    // by one as soon as this returns true.
                    ammo--;
                    if (ammo == 0)
                    {
                        bOnL = false;

                        if (but.ContainsKey("bOnOffL"))
                            ChartControl.Dispatcher.InvokeAsync((() =>
                            {
                                but["bOnOffL"].Background = ofBc;
                            }));

                        ammo = defaultAmmo;
                    }

                    if (ud.ContainsKey("nudAmmo"))
                        ChartControl.Dispatcher.InvokeAsync((() =>
                        {
                            changeUD("nudAmmo", ammo);
                        }));
                    return true;
                }

            }
            else if (bOnS && direction == -1)
            {
                // Same handling as the long side, applied to the Short button.
                if (ammo <= 0)
                {
                    bOnS = false;
                    ammo = defaultAmmo;

                    if (but.ContainsKey("bOnOffS"))
                        ChartControl.Dispatcher.InvokeAsync((() =>
                        {
                            but["bOnOffS"].Background = ofBc;
                        }));

                    if (ud.ContainsKey("nudAmmo"))
                        ChartControl.Dispatcher.InvokeAsync((() =>
                        {
                            changeUD("nudAmmo", ammo);
                        }));
                }
                else
                {
                    ammo--;
                    if (ammo == 0)
                    {
                        bOnS = false;

                        if (but.ContainsKey("bOnOffS"))
                            ChartControl.Dispatcher.InvokeAsync((() =>
                            {
                                but["bOnOffS"].Background = ofBc;
                            }));

                        ammo = defaultAmmo;
                    }

                    if (ud.ContainsKey("nudAmmo"))
                        ChartControl.Dispatcher.InvokeAsync((() =>
                        {
                            changeUD("nudAmmo", ammo);
                        }));
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Handles each closed bar. It cancels stale entries, takes new entries in realtime when a
        /// line is hit, and trails the group 2 stop after target 1 has filled.
        /// </summary>
        protected override void OnBarUpdate()
        {
            // With the extra series in use, only its updates are processed. Every signal, cancel
            // and trail is therefore timed by that series, and updates from the primary series
            // return here.
            if (BarsInProgress != 1 && UseMultimatic)
            {
                return;
            }

            // The indicator built on the extra series is advanced explicitly before checkLevel
            // reads its status values.
            if (UseMultimatic)
                relativeRange.Update();

            // Keeps sessionIterator on the current bar's session, so the ActualSessionBegin used
            // by getAutoStop matches it.
            if (Bars.IsFirstBarOfSession)
            {
                sessionIterator.GetNextSession(Time[0], true);
            }

            try
            {
                if (CurrentBar <= 33)
                    return;

                // Remembers the bar being processed.
                curB = CurrentBar;

                // Queued on the dispatcher, so it can run after the rest of this bar's logic has
                // finished.
                ChartControl.Dispatcher.InvokeAsync((() =>
                {
                    DoubleCheckButtons();
                }));

                // Trailing records belong to one position; once flat they are dropped so the next
                // position starts without any.
                if (Position.MarketPosition == MarketPosition.Flat && ordTrack.Count > 0)
                    ordTrack.Clear();

                // -- Create Entry orders with stops and targets attached --

                // While flat, cancel unfilled entry orders left from an earlier bar.
                try
                {
                    // setBar is the bar an entry was submitted on. On any later bar while still
                    // flat, stop, limit and stop-limit entries that have not filled are cancelled,
                    // and every entry is removed from the list, filled or not. Looping backward
                    // keeps indexes valid while items are removed.
                    if (setBar != 0 && setBar < CurrentBar && entryOrd.Count > 0 && Position.MarketPosition == MarketPosition.Flat)
                    {
                        for (int i = entryOrd.Count - 1; i >= 0; i--)
                        {
                            if (entryOrd[i] != null && entryOrd[i].OrderState != OrderState.Filled)
                            {
                                if (entryOrd[i].IsStopMarket || entryOrd[i].IsLimit || entryOrd[i].IsStopLimit)
                                {
                                    CancelOrder(entryOrd[i]);
                                    log("Cancelling out {0}, state: {1}", entryOrd[i].Name, entryOrd[i].OrderState);
                                }
                            }
                            entryOrd.RemoveAt(i);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Print(ex);
                }

                // Entries are only taken live, never on historical bars, and only inside the
                // windows that CheckTime allows.
                if (CheckTime() && State == State.Realtime)
                {
                    if (checkLevel(buyPrc, true)) // Check if within working times and whether we hit the image line.
                    {
                        // checkAmmo runs first and spends one unit when it passes. CurrentBar >=
                        // Count - sTrade then keeps entries to the last few bars of the series.
                        if (checkAmmo(1) && Position.MarketPosition != MarketPosition.Short && CurrentBar >= Count - sTrade)
                        {
                            // If we are short, get out.
                            if (Position.MarketPosition == MarketPosition.Short)
                                ExitAll(-1);

                            // Chooses the entry type. If the latest high exceeds the high read
                            // through GetHigh by more than one tick plus VolatilityTicks, a
                            // stop-market buy goes one tick above the latest high; otherwise a
                            // market buy is sent. enterLong takes the stop price first. Example
                            // with tick 0.25 and VolatilityTicks 2: highs of 100.00 and 99.00
                            // differ by 1.00, above 0.75, so a buy stop at 100.25 is sent.
                            double realTimeHigh = Highs[DataIndex][0];

                            double realTimeHigh2 = BarsArray[DataIndex].GetHigh(Bars.Count - 1);
                            log(string.Format("Time[0]: {0}, Bars.GetTime(Bars.Count-1): {1}, realTimeHigh: {2}, High[0]: {3}, Bars.GetHigh(Bars.Count-1): {4}", Time[0], BarsArray[DataIndex].GetTime(Bars.Count - 1), realTimeHigh, Highs[DataIndex][0], BarsArray[DataIndex].GetHigh(Bars.Count - 1)));

                            if (realTimeHigh > realTimeHigh2 + TickSize + VolatilityTicks * TickSize)
                            {
                                enterLong(realTimeHigh + TickSize, 0, false);
                                log("Entering limit order as we're below prev high + 1 tick + volatility ticks");

                            }
                            else
                            {
                                enterLong(0, 0, false);
                                log("Entering market order because realtime high is higher than prev closed high + 1 tick + volatility ticks");
                            }

                            // Marks the entry bar, so entries still unfilled are cancelled on a
                            // later bar while flat.
                            setBar = CurrentBar;
                        }
                    }
                    else if (checkLevel(sellPrc, false)) // Check if within working times and whether we hit the short line.
                    {
                        if (checkAmmo(-1) && Position.MarketPosition != MarketPosition.Long && CurrentBar >= Count - sTrade)
                        {
                            // If we are long, get out.
                            if (Position.MarketPosition == MarketPosition.Long)
                                ExitAll(1);

                            // Short mirror: a stop-market sell one tick below the latest low when
                            // that low is more than one tick plus VolatilityTicks under the other
                            // low, otherwise a market sell.
                            double realTimeLow = Lows[DataIndex][0];
                            double realTimeLow2 = BarsArray[DataIndex].GetLow(Bars.Count - 1);

                            log(string.Format("Time[0]: {0}, Bars.GetTime(Bars.Count-1): {1}, realTimeLow: {2}, Low[0]: {3}, Bars.GetLow(Bars.Count-1): {4}", Time[0], BarsArray[DataIndex].GetTime(Bars.Count - 1), realTimeLow, Lows[DataIndex][0], BarsArray[DataIndex].GetLow(Bars.Count - 1)));
                            if (realTimeLow < realTimeLow2 - TickSize - VolatilityTicks * TickSize)
                            {
                                enterShort(realTimeLow - TickSize, 0, false);
                            }
                            else
                            {
                                enterShort(0, 0, false);
                            }

                            setBar = CurrentBar;
                        }
                    }
                }

                ///
                /// Here be the main target tracking stuff
                /// 
                if (State == State.Realtime)
                {
                    try
                    {
                        Order ot = null;
                        // Close of the bar that just finished on the traded series; a zero close
                        // skips trailing.
                        double currentPrice = Closes[this.DataIndex][0];
                        if (Position.MarketPosition == MarketPosition.Long && currentPrice > 0)
                        {
                            // Trailing needs the group 2 stop and target lists in ord and a record
                            // of a filled group 1 target. Once price reaches the long average fill
                            // plus sT ticks times TrailingStopMultiplier, every Stop Loss Long 2
                            // order goes to target 1's fill price through ChangeStp. Example: fill
                            // 4500, sT 20, tick 0.25, multiplier 3 trigger at 4515. The stop then
                            // goes to about 4505, or lower if ChangeStp finds that too close to
                            // the bid.
                            if (ord.ContainsKey("Stop Loss Long 2") && ord.ContainsKey("Take Profit Long 2") && ordTrack.ContainsKey("Take Profit Long 1"))
                            {
                                log("We're in");
                                string stopOrder = "Stop Loss Long 2";
                                string targetOrder = "Take Profit Long 1";

                                bool trailingStopMovedOrder = false;
                                OrderTrack ot2 = ordTrack[targetOrder];

                                for (int i = 0; i < ord[stopOrder].Count; i++)
                                {
                                    ot = ord[stopOrder][i];

                                    if (ot2.trailingStopMoved == false)
                                    {
                                        log("currentPrice: {0}, ot.currentTargetAPrice: {1}, {3}x price check: {2}", currentPrice, long_avg_fill, long_avg_fill + (sT * TickSize * TrailingStopMultiplier), TrailingStopMultiplier);
                                        if (TrailingStop && currentPrice >= long_avg_fill + (sT * TickSize * TrailingStopMultiplier))
                                        {
                                            ChangeStp(ot, ot.Quantity, 0, ot2.currentTargetAPrice);
                                            trailingStopMovedOrder = true;
                                            log("LONG: {0} - change stop 3x stp.StopPrice {1} ==> {2}, quantity: {3} id: {4}",
                                                    ot.Name,
                                                    ot.StopPrice,
                                                    long_avg_fill,
                                                    ot.Quantity,
                                                    ot.Id);
                                        }
                                        else
                                        {
                                            log("Stop Loss Long 2 - Not changing stop");
                                        }
                                    }
                                }
                                // Set after the loop, so every stop order in the list is moved on
                                // the same bar. The flag then blocks further moves until the
                                // target fills again.
                                if (trailingStopMovedOrder)
                                    ot2.trailingStopMoved = true;
                            }
                            else
                            {
                                log("LONG: we have: ord: {0}, ordTrack: {1}", ord.ContainsKey("Stop Loss Long 2"), ordTrack.ContainsKey("Take Profit Long 1"));
                            }

                        }
                        else if (Position.MarketPosition == MarketPosition.Short && currentPrice > 0)
                        {
                            // Short mirror: the trigger is the short average fill minus sT ticks
                            // times the multiplier, and the Stop Loss Short 2 orders move to the
                            // short target's fill price.
                            if (ord.ContainsKey("Stop Loss Short 2") && ord.ContainsKey("Take Profit Short 2") && ordTrack.ContainsKey("Take Profit Short 1"))
                            {
                                string stopOrder = "Stop Loss Short 2";
                                string targetOrder = "Take Profit Short 1";

                                bool trailingStopMovedOrder = false;
                                OrderTrack ot2 = ordTrack[targetOrder];
                                for (int i = 0; i < ord[stopOrder].Count; i++)
                                {
                                    ot = ord[stopOrder][i];

                                    if (ot2.trailingStopMoved == false)
                                    {
                                        log("currentPrice: {0}, ot.currentTargetAPrice: {1}, {3}x price check: {2}", currentPrice, short_avg_fill, short_avg_fill - (sT * TickSize * TrailingStopMultiplier), TrailingStopMultiplier);
                                        if (TrailingStop && currentPrice <= short_avg_fill - (sT * TickSize * TrailingStopMultiplier))
                                        {
                                            ChangeStp(ot, ot.Quantity, 0, ot2.currentTargetAPrice);
                                            trailingStopMovedOrder = true;
                                            log("SHORT: {0} - change stop 3x stp.StopPrice {1} ==> {2}", ot.Name, ot.StopPrice, short_avg_fill);
                                        }
                                        else
                                        {
                                            log("Stop Loss Short 2 - Not changing stop");
                                        }
                                    }
                                }
                                if (trailingStopMovedOrder)
                                    ot2.trailingStopMoved = true;
                            }
                            else
                            {
                                log("SHORT: we have: ord: {0}, ordTrack: {1}", ord.ContainsKey("Stop Loss Short 2"), ordTrack.ContainsKey("Take Profit Short 1"));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Print(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Print("On Bar Update  " + ex);
            }
        }

        #region Chart Functions
        /// <summary>
        /// Builds the toolbar on the chart dispatcher. It finds the chart window and the grid
        /// around its tab control, then creates a Menu and fills it with buttons, labels and number
        /// boxes. The toolbar is shown only when this strategy's chart tab is selected, and
        /// tabChanged handles later tab switches.
        /// </summary>
        private void addToToolbar()
        {
            ChartControl.Dispatcher.InvokeAsync((() =>
            {
                // Without a chart window nothing is built, and toolbarAdded stays false.
                chW = Window.GetWindow(ChartControl.Parent) as NinjaTrader.Gui.Chart.Chart;

                if (chW == null)
                {
                    Print("no chart window");
                    return;
                }
                chG = chW.MainTabControl.Parent as Grid;


                tpM = new Menu()
                {
                    Background = chW.MainTabControl.Background,
                    BorderBrush = chW.MainTabControl.BorderBrush,
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                };

                // Line and arm buttons take their first color from the current flags, so a rebuilt
                // toolbar shows the existing state.
                addButton("bBuyLine", "Buy Line", 11, waitBuy ? onBc : ofBc, ofBt, "Arial", OnOffB);
                addButton("bSellLine", "Sell Line", 11, waitSell ? onBc : ofBc, ofBt, "Arial", OnOffB);
                addButton("bOnOffL", "Long", 11, bOnL ? onBc : ofBc, ofBt, "Arial", OnOffB);
                addButton("bOnOffS", "Short", 11, bOnS ? onBc : ofBc, ofBt, "Arial", OnOffB);
                // Action buttons get a fixed purple color; resetButtons restores that color for
                // them.
                addButton("bClose", "Close Trade", 11, Brushes.Purple, Brushes.White, "Arial", OnOffB);

                // The manual entry buttons only appear when Show Advanced Features is on.
                if (AdvancedFeatures)
                {
                    addButton("bManualLong", "Enter Long", 11, Brushes.Purple, Brushes.White, "Arial", OnOffB);
                    addButton("bManualShort", "Enter Short", 11, Brushes.Purple, Brushes.White, "Arial", OnOffB);
                }

                if (Debug)
                    addButton("bDebug", "Debug Vars", 11, Brushes.Purple, Brushes.White, "Arial", OnOffB);

                addLabel("lAmmo", "Ammo: ", 10, Brushes.Transparent, labelC, "Arial");
                // Each box has a minimum of 0, a step of 1, and a size of 20 by 45. nudVC copies
                // typed values back into ammo and the group settings.
                addUD("nudAmmo", ammo, 20, 45, 0, 1, nudVC);

                addLabel("lC1", "Pos A: ", 10, Brushes.Transparent, labelC, "Arial");
                addUD("nudC1", sQ, 20, 45, 0, 1, nudVC);

                addLabel("lS1", "Stop A: ", 10, Brushes.Transparent, labelC, "Arial");
                addUD("nudS1", sS, 20, 45, 0, 1, nudVC);

                addLabel("lT1", "Taget A: ", 10, Brushes.Transparent, labelC, "Arial");
                addUD("nudT1", sT, 20, 45, 0, 1, nudVC);

                addLabel("lC2", "Pos B: ", 10, Brushes.Transparent, labelC, "Arial");
                addUD("nudC2", tQ, 20, 45, 0, 1, nudVC);

                addLabel("lS2", "Stop B: ", 10, Brushes.Transparent, labelC, "Arial");
                addUD("nudS2", tS, 20, 45, 0, 1, nudVC);

                addLabel("lT2", "Target B: ", 10, Brushes.Transparent, labelC, "Arial");
                addUD("nudT2", tT, 20, 45, 0, 1, nudVC);

                // Every control was created collapsed. insertControl makes the controls visible
                // and adds the row, while removeControl takes the row out.
                if (tabSelected())
                {
                    insertControl();
                }
                else
                {
                    removeControl();
                }

                // cleaner detaches this handler when the strategy terminates.
                chW.MainTabControl.SelectionChanged += tabChanged;

                toolbarAdded = true;
            }));
        }
        /// <summary>
        /// Creates a styled button, adds it collapsed to tpM and records it in but, replacing any
        /// earlier button of the same name. OnOffB switches on the button's Name, so the name
        /// passed here must match a case label there.
        /// </summary>
        private void addButton(string name, string text, double fontSize, Brush background, Brush textColor, string fontFamily, RoutedEventHandler reh)
        {
            try
            {
                Style s = new Style();

                s.TargetType = typeof(Button);
                s.Setters.Add(new Setter(Button.FontSizeProperty, fontSize));
                s.Setters.Add(new Setter(Button.BackgroundProperty, background));
                s.Setters.Add(new Setter(Button.ForegroundProperty, textColor));
                s.Setters.Add(new Setter(Button.FontFamilyProperty, new FontFamily(fontFamily)));
                s.Setters.Add(new Setter(Button.FontWeightProperty, FontWeights.Bold));

                Button b = new Button();
                b.Style = s;

                b.Name = name;
                b.Content = text;

                b.IsEnabled = true;
                b.HorizontalAlignment = HorizontalAlignment.Left;
                b.Click += reh;

                // Added hidden; insertControl makes it visible when this chart's tab is selected.
                tpM.Items.Add(b);
                b.Visibility = Visibility.Collapsed;

                if (but.ContainsKey(name))
                {
                    but[name] = b;
                }
                else
                {
                    but.Add(name, b);
                }
            }
            catch (Exception ex)
            {
                Print(ex);
            }
        }
        /// <summary>
        /// Same pattern as addButton, for labels kept in lab; insertControl and nudVC look them up
        /// by name to hide a group's stop and target labels.
        /// </summary>
        private void addLabel(string name, string text, double fontSize, Brush background, Brush textColor, string fontFamily)
        {
            try
            {
                Style s = new Style();

                s.TargetType = typeof(Label);
                s.Setters.Add(new Setter(Label.FontSizeProperty, fontSize));
                s.Setters.Add(new Setter(Label.BackgroundProperty, background));
                s.Setters.Add(new Setter(Label.ForegroundProperty, textColor));
                s.Setters.Add(new Setter(Label.FontFamilyProperty, new FontFamily(fontFamily)));
                s.Setters.Add(new Setter(Label.FontWeightProperty, FontWeights.Bold));

                Label l = new Label();
                l.Style = s;

                l.Name = name;
                l.Content = text;

                l.IsEnabled = true;
                l.HorizontalAlignment = HorizontalAlignment.Left;

                tpM.Items.Add(l);
                l.Visibility = Visibility.Collapsed;

                if (lab.ContainsKey(name))
                {
                    lab[name] = l;
                }
                else
                {
                    lab.Add(name, l);
                }
            }
            catch (Exception ex)
            {
                Print(ex);
            }
        }
        /// <summary>
        /// Wraps an up-down control ranging from min to Double.MaxValue. Its text box raises reh on
        /// every text change, and its grid g is what goes into the menu and is shown or hidden.
        /// nudVC tells the boxes apart by the sender text box's Name.
        /// </summary>
        private void addUD(string name, double startQuant, double height, double width, double min, double inc, TextChangedEventHandler reh)
        {
            try
            {
                EtpUpDown ud1 = new EtpUpDown(name, min, Double.MaxValue, startQuant, inc, height, width);

                ud1.tb.TextChanged += reh;

                ud1.tb.Foreground = Brushes.Black;
                ud1.tb.Background = Brushes.White;

                tpM.Items.Add(ud1.g);
                ud1.g.Visibility = Visibility.Collapsed;

                if (ud.ContainsKey(name))
                {
                    ud[name] = ud1;
                }
                else
                {
                    ud.Add(name, ud1);
                }
            }
            catch (Exception ex)
            {
                Print("insert up down error:  " + ex);
            }
        }
        /// <summary>
        /// Sets the number shown in a box. An unknown name throws, and the catch prints the error.
        /// </summary>
        private void changeUD(string name, double value)
        {
            try
            {
                ud[name].setNumber(value);
            }
            catch (Exception ex)
            {
                Print("change up down error:  " + ex);
            }
        }
        /// <summary>
        /// Returns true only when the window's selected tab is the one whose ChartTab hosts this
        /// strategy's ChartControl.
        /// </summary>
        private bool tabSelected()
        {
            bool retValue = false;

            foreach (TabItem item in chW.MainTabControl.Items)
            {
                if ((item.Content as ChartTab).ChartControl == ChartControl)
                {
                    if (item == chW.MainTabControl.SelectedItem)
                    {
                        retValue = true;
                    }
                }
            }

            return retValue;
        }
        /// <summary>
        /// Shows the controls, keeping the stop and target boxes and labels of any group with
        /// quantity 0 hidden. Then, only once, it inserts a 24-pixel row in chG at the tab
        /// control's row, shifts every child at or below that row down one, and puts tpM in the
        /// freed row. Example: with the tab control in row 1, a new row 1 is inserted, the tab
        /// control moves to row 2 and the menu takes row 1.
        /// </summary>
        protected void insertControl()
        {
            if (sep.Count > 0)
            {
                foreach (KeyValuePair<string, Separator> item in sep)
                {
                    item.Value.Visibility = Visibility.Visible;
                }
            }

            if (but.Count > 0)
            {
                foreach (KeyValuePair<string, Button> item in but)
                {
                    item.Value.Visibility = Visibility.Visible;
                }
            }

            if (ud.Count > 0)
            {
                foreach (KeyValuePair<string, EtpUpDown> item in ud)
                {
                    item.Value.g.Visibility = Visibility.Visible;
                    // Quantity 0 disables group 1, so its stop and target boxes are hidden; nudVC
                    // applies the same rule when the quantity changes.
                    if (sQ == 0)
                    {
                        if (item.Key.Contains("nudS1") || item.Key.Contains("nudT1"))
                        {
                            item.Value.g.Visibility = Visibility.Collapsed;
                        }
                    }

                    if (tQ == 0)
                    {
                        if (item.Key.Contains("nudS2") || item.Key.Contains("nudT2"))
                        {
                            item.Value.g.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

            if (lab.Count > 0)
            {
                foreach (KeyValuePair<string, Label> item in lab)
                {
                    item.Value.Visibility = Visibility.Visible;
                    if (sQ == 0)
                    {
                        if (item.Key.Contains("lS1") || item.Key.Contains("lT1"))
                        {
                            item.Value.Visibility = Visibility.Collapsed;
                        }
                    }

                    if (tQ == 0)
                    {
                        if (item.Key.Contains("lS2") || item.Key.Contains("lT2"))
                        {
                            item.Value.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

            // panA records that the row already exists, so repeated calls only refresh visibility.
            if (panA) // Panel already in chart.
                return;

            // A grid without row definitions has one implicit row; adding an explicit star row
            // first gives the insert below a row to push down.
            if (chG.RowDefinitions.Count == 0)
            {
                chG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }

            int slotRow = Grid.GetRow(chW.MainTabControl);

            chG.RowDefinitions.Insert(slotRow, new RowDefinition { Height = new GridLength(24) });

            // Runs before tpM is added, so the menu is not shifted along with the other children.
            for (int i = 0; i < chG.Children.Count; i++)
                if (Grid.GetRow(chG.Children[i]) >= slotRow)
                    Grid.SetRow(chG.Children[i], Grid.GetRow(chG.Children[i]) + 1);

            // The menu takes the tab control's column so it lines up above the tabs.
            Grid.SetColumn(tpM, Grid.GetColumn(chW.MainTabControl));
            Grid.SetRow(tpM, slotRow);

            chG.Children.Add(tpM);

            panA = true;
        }
        /// <summary>
        /// Reverses insertControl. It deletes the row holding tpM, removes the menu and moves the
        /// children below it up one row; nothing happens if the row was never inserted.
        /// </summary>
        protected void removeControl()
        {
            if (!panA)
                return;

            if (tpM != null)
            {
                // The row definition is removed by tpM's row index before the menu leaves the
                // grid.
                chG.RowDefinitions.RemoveAt(Grid.GetRow(tpM));
                chG.Children.Remove(tpM);
            }

            // Grid.GetRow still reads tpM's attached row after its removal, so the children below
            // that row move up into the freed slot.
            for (int i = 0; i < chG.Children.Count; i++)
                if (Grid.GetRow(chG.Children[i]) > 0 && Grid.GetRow(chG.Children[i]) > Grid.GetRow(tpM))
                    Grid.SetRow(chG.Children[i], Grid.GetRow(chG.Children[i]) - 1);

            panA = false;
        }
        /// <summary>
        /// Tear-down on Terminated. It finds the chart window if needed, then on the dispatcher
        /// removes the toolbar row and unhooks the click, button, text and tab handlers. It also
        /// removes every control and clears the four control dictionaries. Nothing is queued when
        /// no chart window can be found.
        /// </summary>
        private void cleaner()
        {
            try
            {
                if (chW == null && ChartControl != null)
                {
                    chW = Window.GetWindow(ChartControl.Parent) as NinjaTrader.Gui.Chart.Chart;
                }

                if (chW != null)
                {
                    chG = chW.MainTabControl.Parent as Grid;
                    // Removal runs on the dispatcher because the controls belong to the chart's UI
                    // thread.
                    ChartControl.Dispatcher.InvokeAsync((() =>
                    {
                        try
                        {
                            removeControl();
                            if (ChartPanel != null)
                            {
                                ChartPanel.MouseDown -= new MouseButtonEventHandler(chart_MouseDown);
                            }

                            if (sep.Count > 0)
                            {
                                foreach (KeyValuePair<string, Separator> item in sep)
                                {
                                    rco(item.Value);
                                }
                                sep.Clear();
                            }

                            if (but.Count > 0)
                            {
                                foreach (KeyValuePair<string, Button> item in but)
                                {
                                    rco(item.Value, OnOffB);
                                }
                                but.Clear();
                            }

                            if (ud.Count > 0)
                            {
                                foreach (KeyValuePair<string, EtpUpDown> item in ud)
                                {
                                    rco(item.Value, nudVC);
                                }
                                ud.Clear();
                            }

                            if (lab.Count > 0)
                            {
                                foreach (KeyValuePair<string, Label> item in lab)
                                {
                                    rco(item.Value);
                                }
                                lab.Clear();
                            }

                            tpM = null;

                            if (chW != null)
                            {
                                chW.MainTabControl.SelectionChanged -= tabChanged;
                            }
                        }
                        catch (Exception ex)
                        {
                            Print("Cleaner Error\r\n" + ex);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Print("cleaner out of invoke\r\n" + ex);
            }
        }
        /// <summary>
        /// Detaches a separator from the chart window's main menu or from tpM, whichever contains
        /// it.
        /// </summary>
        private void rco(Separator obj)
        {
            if (obj != null)
            {
                if (chW != null)
                {
                    if (chW.MainMenu.Contains(obj))
                    {
                        chW.MainMenu.Remove(obj);
                    }
                }

                if (tpM != null)
                {
                    if (tpM.Items.Contains(obj))
                    {
                        tpM.Items.Remove(obj);
                    }
                }

                obj = null;
            }
        }
        /// <summary>
        /// Detaches a label the same way as the separator overload.
        /// </summary>
        private void rco(Label obj)
        {
            if (obj != null)
            {
                if (chW != null)
                {
                    if (chW.MainMenu.Contains(obj))
                    {
                        chW.MainMenu.Remove(obj);
                    }
                }

                if (tpM != null)
                {
                    if (tpM.Items.Contains(obj))
                    {
                        tpM.Items.Remove(obj);
                    }
                }

                obj = null;
            }
        }
        /// <summary>
        /// Unhooks the text-changed handler, then removes the box's grid from the main menu or tpM.
        /// A box without a grid is left as it is.
        /// </summary>
        private void rco(EtpUpDown obj, TextChangedEventHandler reh)
        {
            if (obj.g != null)
            {
                obj.tb.TextChanged -= reh;

                if (chW != null)
                {
                    if (chW.MainMenu.Contains(obj.g))
                    {
                        chW.MainMenu.Remove(obj.g);
                    }
                }

                if (tpM != null)
                {
                    if (tpM.Items.Contains(obj.g))
                    {
                        tpM.Items.Remove(obj.g);
                    }
                }

                obj = null;
            }
        }
        /// <summary>
        /// Unhooks the click handler, then removes the button from the main menu or tpM.
        /// </summary>
        private void rco(Button obj, RoutedEventHandler reh)
        {
            if (obj != null)
            {
                obj.Click -= reh;

                if (chW != null)
                {
                    if (chW.MainMenu.Contains(obj))
                    {
                        chW.MainMenu.Remove(obj);
                    }
                }

                if (tpM != null)
                {
                    if (tpM.Items.Contains(obj))
                    {
                        tpM.Items.Remove(obj);
                    }
                }

                obj = null;
            }
        }
        /// <summary>
        /// Re-evaluates on every tab switch in the window. The controls appear when the selected
        /// tab is this chart and are removed otherwise. Only selections whose first added item is a
        /// TabItem holding a ChartTab are handled.
        /// </summary>
        private void tabChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                TabItem selectedTab = e.AddedItems[0] as TabItem;
                if (selectedTab != null)
                {
                    ChartTab tab = selectedTab.Content as ChartTab;
                    if (tab != null)
                    {
                        if (tabSelected())
                        {
                            insertControl();
                        }
                        else
                        {
                            removeControl();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Click handler shared by every toolbar button, chosen by the button's Name. It runs on
        /// the UI thread, yet it places and cancels orders and flips the flags that OnBarUpdate
        /// reads.
        /// </summary>
        private void OnOffB(Object s, EventArgs e)
        {
            try
            {
                Button b = s as Button;

                if (b != null)
                {
                    switch (b.Name)
                    {
                        case "bBuyLine":
                            {
                                // Buy Line and Sell Line are exclusive waiting modes: turning one
                                // on turns the other off. The next left click on the chart then
                                // sets that line's price in chart_MouseDown.
                                waitBuy = !waitBuy;
                                b.Background = waitBuy ? onBc : ofBc;
                                if (waitSell)
                                {
                                    waitSell = false;
                                    ChartControl.Dispatcher.InvokeAsync((() =>
                                    {
                                        if (but.ContainsKey("bSellLine"))
                                            but["bSellLine"].Background = ofBc;
                                    }));

                                    log("Turn off selline bg");
                                }
                                break;
                            }
                        case "bSellLine":
                            {
                                waitSell = !waitSell;
                                b.Background = waitSell ? onBc : ofBc;
                                if (waitBuy)
                                {
                                    waitBuy = false;
                                    ChartControl.Dispatcher.InvokeAsync((() =>
                                    {
                                        if (but.ContainsKey("bBuyLine"))
                                            but["bBuyLine"].Background = ofBc;
                                    }));

                                    log("Turn off buyline bg");
                                }
                                break;
                            }
                        case "bOnOffL":
                            {
                                // Arms or disarms long entries; checkAmmo requires this flag and
                                // clears it when ammo runs out.
                                bOnL = !bOnL;
                                b.Background = bOnL ? onBc : ofBc;
                                break;
                            }
                        case "bOnOffS":
                            {
                                // Arms or disarms short entries in the same way.
                                bOnS = !bOnS;
                                b.Background = bOnS ? onBc : ofBc;
                                break;
                            }
                        case "bClose":
                            {
                                // Close Trade. With a position, ExitAll cancels its stops and
                                // targets and sends a market exit. When flat, pending entries and
                                // any working stop, limit, stop-limit or MIT order in ord are
                                // cancelled instead.
                                switch (Position.MarketPosition)
                                {
                                    case MarketPosition.Long:
                                        {
                                            // ExitAll does nothing while exit is true, which is
                                            // the case from startup until enterLong or enterShort
                                            // runs.
                                            ExitAll(1);
                                            break;
                                        }
                                    case MarketPosition.Short:
                                        {
                                            ExitAll(-1);
                                            break;
                                        }
                                    case MarketPosition.Flat:
                                        {
                                            if (entryOrd.Count > 0)
                                            {
                                                // Walks backward so RemoveAt keeps the remaining
                                                // indexes valid.
                                                for (int i = entryOrd.Count - 1; i >= 0; i--)
                                                {
                                                    if (entryOrd[i] != null && entryOrd[i].OrderState != OrderState.Filled)
                                                    {
                                                        if (entryOrd[i].IsStopMarket || entryOrd[i].IsLimit || entryOrd[i].IsStopLimit)
                                                        {
                                                            CancelOrder(entryOrd[i]);
                                                        }
                                                    }
                                                    entryOrd.RemoveAt(i);
                                                }

                                                // ordTrack is cleared only when there were entries
                                                // to remove.
                                                ordTrack.Clear();
                                            }

                                            if (ord.Count > 0)
                                            {
                                                foreach (KeyValuePair<string, List<Order>> entry in ord)
                                                {
                                                    for (int i = 0; i < entry.Value.Count; i++)
                                                    {
                                                        log("OrderList: {0}, Quantity: {1}", entry.Key, entry.Value[i].Quantity);
                                                        if (entry.Value[i] != null && entry.Value[i].OrderState != OrderState.Filled)
                                                        {
                                                            if (entry.Value[i].IsStopMarket || entry.Value[i].IsLimit || entry.Value[i].IsStopLimit || entry.Value[i].IsMarketIfTouched)
                                                            {
                                                                CancelOrder(entry.Value[i]);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                            break;
                        // Enter Long. In every position state it first calls ExitAll for a short,
                        // which only acts when short and exit is false, then sends market entries
                        // for both groups.
                        case "bManualLong":
                            {
                                switch (Position.MarketPosition)
                                {
                                    case MarketPosition.Flat:
                                    case MarketPosition.Long:
                                    case MarketPosition.Short:
                                        {
                                            ExitAll(-1);
                                            enterLong(0, 0, false);
                                        }
                                        break;
                                }
                            }
                            break;
                        // Enter Short mirrors Enter Long, exiting a long first.
                        case "bManualShort":
                            {
                                switch (Position.MarketPosition)
                                {
                                    case MarketPosition.Flat:
                                    case MarketPosition.Long:
                                    case MarketPosition.Short:
                                        {
                                            ExitAll(1);
                                            enterShort(0, 0, false);
                                        }
                                        break;
                                }
                            }
                            break;
                        // Group Orders aligns the stop and target prices in ord, and only while in
                        // a position.
                        case "bGroupOrders":
                            {
                                switch (Position.MarketPosition)
                                {
                                    case MarketPosition.Long:
                                    case MarketPosition.Short:
                                        {
                                            groupOrders();
                                        }
                                        break;
                                }
                            }
                            break;
                        // Debug Vars prints the arm flags, grouped_orders and the current ask.
                        case "bDebug":
                            {
                                log("Long button: {0}\n, Short button: {1}\n, grouped_orders: {2}\nCurrentAsk: {3}", bOnL, bOnS, grouped_orders, GetCurrentAsk());

                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Print("on off button\r\n" + ex);
            }
        }

        /// <summary>
        /// Text-changed handler shared by every number box, chosen by the text box Name. It copies
        /// the box's current number into ammo or a group setting, so the next entry or bracket uses
        /// it. Quantities are cut to int, and a quantity of 0 also hides that group's stop and
        /// target controls, matching insertControl.
        /// </summary>
        private void nudVC(Object s, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                TextBox t = s as TextBox;

                if (t != null)
                {
                    switch (t.Name)
                    {
                        case "nudAmmo":
                            {
                                if (ud.ContainsKey("nudAmmo"))
                                    ammo = (int)ud["nudAmmo"].number;
                                log("Changed default ammo: {0}", ammo);
                            }
                            break;
                        case "nudC1":
                            {
                                if (ud.ContainsKey("nudC1"))
                                    sQ = (int)ud["nudC1"].number;

                                if (lab.ContainsKey("lS1"))
                                    lab["lS1"].Visibility = sQ == 0 ? Visibility.Collapsed : Visibility.Visible;

                                if (ud.ContainsKey("nudS1"))
                                    ud["nudS1"].g.Visibility = sQ == 0 ? Visibility.Collapsed : Visibility.Visible;

                                if (lab.ContainsKey("lT1"))
                                    lab["lT1"].Visibility = sQ == 0 ? Visibility.Collapsed : Visibility.Visible;

                                if (ud.ContainsKey("nudT1"))
                                    ud["nudT1"].g.Visibility = sQ == 0 ? Visibility.Collapsed : Visibility.Visible;
                            }
                            break;
                        case "nudS1":
                            {
                                if (ud.ContainsKey("nudS1"))
                                    sS = ud["nudS1"].number;
                            }
                            break;
                        case "nudT1":
                            {
                                if (ud.ContainsKey("nudT1"))
                                    sT = ud["nudT1"].number;
                            }
                            break;
                        case "nudC2":
                            {
                                if (ud.ContainsKey("nudC2"))
                                    tQ = (int)ud["nudC2"].number;

                                if (lab.ContainsKey("lS2"))
                                    lab["lS2"].Visibility = tQ == 0 ? Visibility.Collapsed : Visibility.Visible;

                                if (ud.ContainsKey("nudS2"))
                                    ud["nudS2"].g.Visibility = tQ == 0 ? Visibility.Collapsed : Visibility.Visible;

                                if (lab.ContainsKey("lT2"))
                                    lab["lT2"].Visibility = tQ == 0 ? Visibility.Collapsed : Visibility.Visible;

                                if (ud.ContainsKey("nudT2"))
                                    ud["nudT2"].g.Visibility = tQ == 0 ? Visibility.Collapsed : Visibility.Visible;
                            }
                            break;
                        case "nudS2":
                            {
                                if (ud.ContainsKey("nudS2"))
                                    tS = ud["nudS2"].number;
                            }
                            break;
                        case "nudT2":
                            {
                                if (ud.ContainsKey("nudT2"))
                                    tT = ud["nudT2"].number;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Print("up down vc\r\n" + ex);
            }
        }
        private void chart_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        /// <summary>
        /// On a left click, the click's Y position is converted to device pixels, and checkLine
        /// stores it as the price of whichever line is waiting. Any other mouse button cancels a
        /// waiting line.
        /// </summary>
        private void chart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    // GetPosition returns device-independent units; ConvertToVerticalPixels scales
                    // them so cS.GetValueByY receives pixel coordinates.
                    float eY = e.GetPosition(ChartPanel).Y.ConvertToVerticalPixels(ChartControl.PresentationSource);

                    // The second call sees the flags after the first has run, and checkLine's
                    // resetButtons clears both, so at most one line is set per click.
                    checkLine(waitBuy, ref buyPrc, eY);
                    checkLine(waitSell, ref sellPrc, eY);
                }
                else
                {
                    if (waitBuy || waitSell)
                    {
                        resetButtons();
                    }
                }
            }
            catch (Exception ex)
            {
                Print("Mouse Down Error \r\n" + ex);
            }
        }
        /// <summary>
        /// Stores the clicked price for an active line, rounded to the tick. Example: a click at
        /// 4501.13 on a 0.25-tick instrument stores 4501.25. Setting a line ends both waiting
        /// modes.
        /// </summary>
        private void checkLine(bool active, ref double linePrice, float eY)
        {
            if (active)
            {
                double eCloseP = cS.GetValueByY(eY);
                linePrice = Instrument.MasterInstrument.RoundToTickSize(eCloseP);
                resetButtons();
            }
        }
        /// <summary>
        /// Clears both waiting modes and repaints the buttons on the dispatcher. Action buttons go
        /// back to purple and line buttons to ofBc, while the Long and Short buttons keep their
        /// color so the arm state still shows.
        /// </summary>
        private void resetButtons()
        {
            waitBuy = false;
            waitSell = false;

            if (but.Count > 0)
                ChartControl.Dispatcher.InvokeAsync((() =>
                {
                    foreach (KeyValuePair<string, Button> entry in but)
                    {
                        if (entry.Key == "bManualLong" || entry.Key == "bManualShort" || entry.Key == "bClose" || entry.Key == "bDebug" || entry.Key == "bGroupOrders" && entry.Key != "bOnOffL" && entry.Key != "bOnOffS")
                        {
                            entry.Value.Background = Brushes.Purple;
                        }
                        else if (entry.Key != "bOnOffL" && entry.Key != "bOnOffS")
                        {
                            entry.Value.Background = ofBc;
                        }
                    }
                }));
        }

        #endregion

        #region Order Management
        /// <summary>
        /// Keeps ord in step with orders that reach an end state. A stop or target that is
        /// cancelling, cancelled or filled leaves its list. When target 1 fills, it is recorded in
        /// ordTrack and the group 2 stops move toward breakeven. When the last order of a name is
        /// gone, cancelAll(string) drops that group's lists.
        /// </summary>
        protected override void OnOrderUpdate(Order order, double limitPrice, double stopPrice, int quantity, int filled, double averageFillPrice, OrderState orderState, DateTime time, ErrorCode error, string nativeError)
        {
            lock (lockObjOrderUpdate)
            {
                try
                {
                    log("OnOrderUpdate: {0} - OrderAction: {1}, OrderState: {2}, order.Quantity: {3}, quantity: {4}, Price: {5}, CurrentPrice: {6}, StopPrice: {7}, OrderType: {8}", order.Name, order.OrderAction, order.OrderState, order.Quantity, quantity, order.AverageFillPrice, Bars.GetClose(Bars.Count - 1), order.StopPrice, order.OrderType);
                    switch (orderState)
                    {
                        case OrderState.CancelSubmitted:
                        case OrderState.CancelPending:
                        case OrderState.Cancelled:
                        case OrderState.Filled:
                            {
                                // Entry orders are left to entryOrd and setEntry.
                                if (order.Name.Contains("Entry"))
                                    break;

                                // Only this order leaves its list, as partial fills file several orders under one name;
                                // its group's lists are dropped once no order of this name is left.
                                if (ord.ContainsKey(order.Name))
                                    ord[order.Name].Remove(order);
                                // Also true when the name was never in ord, so an unknown name
                                // still leads to the group clean-up below.
                                bool lastOfName = !ord.ContainsKey(order.Name) || ord[order.Name].Count == 0;

                                if (order.Name.Contains("1"))
                                {
                                    if (orderState == OrderState.Filled)
                                    {
                                        log("1 Filled: OnOrderUpdate: {0} - OrderAction: {1}, OrderState: {2}, order.Quantity: {3}, quantity: {4}, Price: {5}, CurrentPrice: {6}", order.Name, order.OrderAction, order.OrderState, order.Quantity, quantity, order.AverageFillPrice, Bars.GetClose(Bars.Count - 1));

                                        // Only the group 1 targets start the breakeven and
                                        // trailing logic; any other group 1 fill or cancel leads
                                        // only to the clean-up.
                                        if (order.Name == "Take Profit Long 1" || order.Name == "Take Profit Short 1")
                                        {
                                            if (order.OrderState == OrderState.Filled)
                                            {
                                                string stopOrder = "";
                                                string targetOrder = "";
                                                // we need to calculate the remaining quantity for 2x target or 3x target here.
                                                if (order.Name.Contains("Short"))
                                                {
                                                    stopOrder = "Stop Loss Short 2";
                                                    targetOrder = "Take Profit Short 1";

                                                    // A first fill creates the record. A later fill of
                                                    // the same target updates the price to this fill,
                                                    // adds its quantity and re-arms the trailing step.
                                                    if (!ordTrack.ContainsKey(targetOrder))
                                                    {
                                                        ordTrack.Add(targetOrder, new OrderTrack(order.AverageFillPrice, order.Quantity, false));
                                                        log("\t\tShort Adding new order to order tracking");
                                                    }
                                                    else
                                                    {
                                                        log("\t\tShort Using existing order to order tracking");
                                                        ordTrack[targetOrder].currentTargetAPrice = order.AverageFillPrice;
                                                        ordTrack[targetOrder].currentTargetAQty += order.Quantity;
                                                        ordTrack[targetOrder].trailingStopMoved = false;
                                                        log("\t\tWarning order Take Profit Short 1 already exist");
                                                    }
                                                }
                                                else if (order.Name.Contains("Long"))
                                                {
                                                    stopOrder = "Stop Loss Long 2";
                                                    targetOrder = "Take Profit Long 1";
                                                    if (!ordTrack.ContainsKey(targetOrder))
                                                    {
                                                        ordTrack.Add(targetOrder, new OrderTrack(order.AverageFillPrice, order.Quantity, false));
                                                        log("\t\tLong Adding new order to order tracking");
                                                    }
                                                    else
                                                    {
                                                        log("\t\tLong Using existing order to order tracking");
                                                        ordTrack[targetOrder].currentTargetAPrice = order.AverageFillPrice;
                                                        ordTrack[targetOrder].currentTargetAQty += quantity;
                                                        ordTrack[targetOrder].trailingStopMoved = false;
                                                        log("\t\tWarning order Take Profit Long 1 already exist");
                                                    }
                                                }

                                                // Move the remaining stop orders to breakeven once the first target has filled.
                                                try
                                                {
                                                    // Dumps ord and ordTrack to the log before the stops
                                                    // are moved.
                                                    foreach (KeyValuePair<string, List<Order>> entry in ord)
                                                    {
                                                        for (int i = 0; i < entry.Value.Count; i++)
                                                        {
                                                            log("OrderList: {0}, Quantity: {1}", entry.Key, entry.Value[i].Quantity);
                                                        }
                                                    }

                                                    foreach (KeyValuePair<string, OrderTrack> entry in ordTrack)
                                                    {
                                                        log("\t\tOrderTrack List: {0}, Quantity: {1}", entry.Value.currentTargetAPrice, entry.Value.currentTargetAQty);
                                                    }



                                                    // Example for a long averaged at 4500 with tick
                                                    // 0.25: with the bid at 4502, the fill is more than
                                                    // five ticks below it and the stop goes to 4500.
                                                    // With the bid at 4501, the stop goes to 4501 - 2.5
                                                    // = 4498.5. ChangeStp may then pull either price
                                                    // further from the bid.
                                                    if (ord.ContainsKey(stopOrder))
                                                    {
                                                        for (int i = 0; i < ord[stopOrder].Count; i++)
                                                        {
                                                            Order ot = ord[stopOrder][i];

                                                            double newStopPriceOnTargetHit = 0;
                                                            int quant = ot.Quantity;
                                                            // Only accepted stops are moved; orders in any other
                                                            // state are skipped.
                                                            if (ot.OrderState == OrderState.Accepted)
                                                            {
                                                                if (Position.MarketPosition == MarketPosition.Long)
                                                                {
                                                                    if (long_avg_fill < GetCurrentBid() - 5 * TickSize)
                                                                    {
                                                                        newStopPriceOnTargetHit = long_avg_fill;
                                                                    }
                                                                    else
                                                                    {
                                                                        newStopPriceOnTargetHit = GetCurrentBid() - 10 * TickSize;
                                                                    }
                                                                    log("Order: {0} - LONG: Change Order {1} Quantity: {2} stop {3} to breakeven fill price: {4}", order.Name, ot.Name, quant, ot.StopPrice, long_avg_fill);
                                                                }
                                                                if (Position.MarketPosition == MarketPosition.Short)
                                                                {
                                                                    if (short_avg_fill > GetCurrentAsk() + 5 * TickSize)
                                                                    {
                                                                        newStopPriceOnTargetHit = short_avg_fill;
                                                                    }
                                                                    else
                                                                    {
                                                                        newStopPriceOnTargetHit = GetCurrentAsk() + 10 * TickSize;
                                                                    }
                                                                    log("Order:  {0} - SHORT: Change Order {1} Quantity: {2} stop {3} to breakeven fill price: {4}", order.Name, ot.Name, quant, ot.StopPrice, short_avg_fill);
                                                                }

                                                                // With StopoutToBreakEven off, the new price is
                                                                // still computed and logged, but no change is sent.
                                                                if (newStopPriceOnTargetHit != 0 && StopoutToBreakEven)
                                                                {
                                                                    // Change our stop price to breakeven - so we know if we get stopped out, or our strategy is closed without outright strategy closure
                                                                    // then we have a break even instead of at a loss.
                                                                    ChangeStp(ot, quant, 0, newStopPriceOnTargetHit);
                                                                }
                                                            }

                                                        }

                                                        log("##########NEXT############\n\n");
                                                    }
                                                    else
                                                    {
                                                        log("Didn't find stop order {0}", stopOrder);
                                                    }


                                                }
                                                catch (Exception ex)
                                                {
                                                    Print(ex);
                                                }
                                            }
                                        }
                                    }
                                    // Once no order of this group 1 name remains, all group 1
                                    // lists are dropped from ord; this call cancels no order.
                                    if (lastOfName)
                                        cancelAll("1");
                                }
                                else if (order.Name.Contains("2") && lastOfName)
                                {
                                    // Same clean-up for group 2, run only after the last order of
                                    // the name has ended.
                                    cancelAll("2");
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Print(ex);
                }
            }
        }
        /// <summary>
        /// Removes the entry, stop and target lists of one group, passed as 1 or 2, for both
        /// directions. Only the dictionary entries go; no order is cancelled here.
        /// </summary>
        private void cancelAll(string o)
        {
            if (ord.ContainsKey("Entry " + o + " Long"))
            {
                ord.Remove("Entry " + o + " Long");
            }

            if (ord.ContainsKey("Entry " + o + " Short"))
            {
                ord.Remove("Entry " + o + " Short");
            }

            if (ord.ContainsKey("Stop Loss Long " + o))
            {
                ord.Remove("Stop Loss Long " + o);
            }

            if (ord.ContainsKey("Stop Loss Short " + o))
            {
                ord.Remove("Stop Loss Short " + o);
            }

            if (ord.ContainsKey("Take Profit Long " + o))
            {
                ord.Remove("Take Profit Long " + o);
            }

            if (ord.ContainsKey("Take Profit Short " + o))
            {
                ord.Remove("Take Profit Short " + o);
            }
        }
        /// <summary>
        /// Going flat clears every tracked stop and target list, so the next entry starts with an
        /// empty ord.
        /// </summary>
        protected override void OnPositionUpdate(Position p, double averagePrice, int quantity, MarketPosition marketPosition)
        {
            if (p.MarketPosition == MarketPosition.Flat)
            {
                if (ord.Count > 0)
                {
                    ord.Clear();
                }
            }
        }
        /// <summary>
        /// Returns a stop distance in price units, not a price. It walks back MaxBackLows bars of
        /// the traded series, keeping only bars after the session start, and tracks the lowest low
        /// for a long or highest high for a short, starting from the entry price. The result is the
        /// larger of that extreme's distance plus one tick and stopTicks ticks. Example: long at
        /// 100.00, tick 0.25, stopTicks 10 and lowest low 98.00 give max(2.25, 2.50) = 2.50; a low
        /// of 97.00 gives 3.25.
        /// </summary>
        private double getAutoStop(double price, MarketPosition marketPosition, double stopTicks)
        {

            double m = price;
            // The default stop is stopTicks away from the price.
            double stopPrice = 0;
            if (marketPosition == MarketPosition.Long)
            {
                stopPrice = price - (stopTicks * TickSize);
            }
            else if (marketPosition == MarketPosition.Short)
            {
                stopPrice = price + (stopTicks * TickSize);
            }

            // Look back MaxBackLows bars.
            for (int i = 0; i < MaxBackLows; i++)
            {
                DateTime t = Times[DataIndex][i];
                // Bars at or before the session start are skipped, so the stop never reaches back
                // into a prior session.
                if (t.CompareTo(sessionIterator.ActualSessionBegin) > 0)
                {
                    if (marketPosition == MarketPosition.Long)
                    {
                        if (UseMultimatic)
                        {
                            m = Math.Min(m, Lows[DataIndex][i]);
                        }
                        else
                        {
                            m = Math.Min(m, Lows[DataIndex][i]);
                        }
                        stopPrice = price - (stopTicks * TickSize);
                        log("\t\tPrice: {0}, time: {1} finding: {2}, Low[]: {3}, Calculated Stop: {4}", price, Time[i], m, Lows[DataIndex][i], stopPrice);
                    }
                    else if (marketPosition == MarketPosition.Short)
                    {
                        if (UseMultimatic)
                        {
                            m = Math.Max(m, Highs[DataIndex][i]);
                        }
                        else
                        {
                            m = Math.Max(m, Highs[DataIndex][i]);
                        }
                        stopPrice = price + (stopTicks * TickSize);
                        log("\t\tPrice: {0}, time: {1} finding: {2}, High[]: {3}, Calculated Stop: {4}", price, Time[i], m, Highs[DataIndex][i], stopPrice);
                    }
                }
            }

            double newStopPrice = price - (price - m);

            log("Price diff price: {0}, min/max {1}, ticks: {2}, newprice: {3}", price, m, (price - m), newStopPrice);

            // Math.Abs lets the same formula serve both directions, since m sits below the price
            // for longs and above it for shorts.
            return Math.Max(Math.Abs(price - m) + TickSize, Math.Abs(price - stopPrice));
        }
        /// <summary>
        /// For each entry execution of an order that is filled, part-filled, or cancelled after
        /// some fills, this attaches a stop and target for that execution's quantity, so each
        /// partial fill gets its own bracket. Names containing 1 use sS and sT ticks, and names
        /// containing 2 use tS and tT. With AutoSetStop, the stop distance comes from getAutoStop
        /// instead. Example: sT 20 and tick 0.25 give a target distance of 5.0.
        /// </summary>
        protected override void OnExecutionUpdate(Execution execution, string executionId, double price, int quantity, MarketPosition marketPosition, string orderId, DateTime time)
        {
            lock (lockObj)
            {
                try
                {
                    if (execution.Order != null)
                    {
                        if (execution.IsEntryStrategy) // Entry order P / L
                        {
                            if (!execId.Contains(execution.Id))
                            {
                                if (execution.Order.OrderState == OrderState.Filled || execution.Order.OrderState == OrderState.PartFilled || (execution.Order.OrderState == OrderState.Cancelled && execution.Order.Filled > 0))
                                {
                                    if (execution.Order.Name.Contains("1"))
                                    {
                                        int q1 = quantity;
                                        double tgt1 = sT * TickSize;
                                        double stp1 = sS * TickSize;

                                        if (AutoSetStop)
                                        {
                                            log("1: Stop is {0}", stp1);
                                            stp1 = getAutoStop(price, marketPosition, sS);
                                            log("1: Got new stop from autoStop shop: {0} from price: {1}, long_avg_fill: {2}, short_avg_fill: {3}", stp1, price, long_avg_fill, short_avg_fill);
                                        }

                                        log("Setting Target 1 {0}, Stop: {1}, quantity: {2}", tgt1, stp1, q1);

                                        // Passes the order as both execution and entry, so
                                        // SetTgtStp's name and identity checks compare the order
                                        // with itself.
                                        SetTgtStp(execution.Order, execution.Order, q1, tgt1, stp1, "1");
                                    }

                                    if (execution.Order.Name.Contains("2"))
                                    {
                                        int q2 = quantity;
                                        double tgt2 = tT * TickSize;
                                        double stp2 = tS * TickSize;

                                        if (AutoSetStop)
                                        {
                                            stp2 = getAutoStop(price, marketPosition, tS);
                                            log("1: Got new stop from autoStop shop: {0} from price: {1}, long_avg_fill: {2}, short_avg_fill: {3}", stp2, price, long_avg_fill, short_avg_fill);
                                        }


                                        log("Setting Target 2 {0}, Stop: {1}, quantity: {2}", tgt2, stp2, q2);
                                        SetTgtStp(execution.Order, execution.Order, q2, tgt2, stp2, "2");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Print("OnExecutionUpdate  " + ex);
                }
            }
        }

        #endregion

        // OnRender is used to draw on the chart.
        #region Drawing
        protected override void OnRender(ChartControl chartControl, ChartScale chartScale)
        {
            // Stores the scale and control on every render for checkLine's click-to-price
            // conversion.
            cS = chartScale;
            cC = chartControl;

            try
            {
                drawLine(buyPrc, buyS, fnt, chartControl, chartScale);
                drawLine(sellPrc, sellS, fnt, chartControl, chartScale);
            }
            catch (Exception ex)
            {
                Print("On Render Exception\r\n" + ex);
            }
        }
        /// <summary>
        /// Draws a horizontal line at price from the left edge to 3 px right of the last painted
        /// bar, capped at the second-to-last bar of the primary series. It then writes the price at
        /// the right end. A price of 0 means the line is unset and nothing is drawn.
        /// </summary>
        private void drawLine(double price, Stroke str, SimpleFont fs, ChartControl cc, ChartScale cs)
        {
            try
            {
                if (price > 0)
                {
                    int slot = Math.Min(cc.LastSlotPainted, BarsArray[0].Count - 2);
                    float leftP = -1;
                    float rightP = (cc.GetXByTime(BarsArray[0].GetTime(slot))) + 3;

                    float retY = cs.GetYByValue(price);

                    // The DirectX brush is created per call and disposed after drawing.
                    SharpDX.Direct2D1.Brush ds = str.Brush.ToDxBrush(RenderTarget);

                    RenderTarget.DrawLine(new SharpDX.Vector2(leftP, retY), new SharpDX.Vector2(rightP, retY), ds);

                    string msg = price.ToString();

                    addText(msg, rightP, retY, measureString(msg, fs), str.Brush, fs);

                    ds.Dispose();
                }
            }
            catch (Exception ex)
            {
                Print("drawAll Exception\r\n" + ex);
            }
        }
        /// <summary>
        /// Draws text left-aligned 5 px right of x and centered on y. The box is the measured
        /// height plus 2 px, starting half that above y, so a 20 px text spans y - 11 to y + 11.
        /// Empty text draws nothing.
        /// </summary>
        private void addText(string a, float x, float y, System.Windows.Size szi, Brush clr, SimpleFont fs)
        {
            try
            {
                if (a != String.Empty)
                {
                    float xOff = 5;
                    SharpDX.DirectWrite.TextFormat tf = fs.ToDirectWriteTextFormat();

                    tf.ParagraphAlignment = SharpDX.DirectWrite.ParagraphAlignment.Far;
                    tf.TextAlignment = SharpDX.DirectWrite.TextAlignment.Leading;

                    SharpDX.Direct2D1.Brush ds = clr.ToDxBrush(RenderTarget);

                    RenderTarget.DrawText(a, tf, new SharpDX.RectangleF(x + xOff, y - (((float)szi.Height + 2) / 2), (float)szi.Width, (float)szi.Height + 2), ds, SharpDX.Direct2D1.DrawTextOptions.Clip, SharpDX.Direct2D1.MeasuringMode.Natural);
                    tf.Dispose();
                    ds.Dispose();
                }
            }
            catch (Exception ex)
            {
                Print("addText Exception\r\n" + ex);
            }
        }
        /// <summary>
        /// Measures the text width and height of a string.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        private System.Windows.Size measureString(string msg, SimpleFont fs)
        {
            SharpDX.DirectWrite.TextFormat tf = fs.ToDirectWriteTextFormat();
            // The 999999 width keeps the layout from wrapping, so Metrics.Width is the full
            // single-line width.
            SharpDX.DirectWrite.TextLayout tl = new SharpDX.DirectWrite.TextLayout(NinjaTrader.Core.Globals.DirectWriteFactory, msg, tf, 999999, tf.FontSize);
            tf.Dispose();

            System.Windows.Size retS = new System.Windows.Size(tl.Metrics.Width, tl.Metrics.Height);
            tl.Dispose();

            return retS;
        }
        #endregion

        //Main Strategy Code
        #region Strategy Code
        /// <summary>
        /// Checks the user defined timing and whether it meets the criteria for a trade.  Need this for two time zones so needed this kind 
        /// of function on a third party criteria.
        /// </summary>
        /// <returns></returns>
        private bool CheckTime()
        {
            // NOTE !!!!!!!!!!!!!!!!!!!!
            //
            // Time settings are based on the time stamp on the chart - meaning that you should 
            // set your working time to be in the timezone or the display timezone of your charting platform
            //
            // ((If you select EST for the ninja trader format - your start and stop times should be based on EST.
            // ((If you select CST for the ninja trader format - your start and stop times should be based on CST. etc..
            //
            // Trade First Option
            bool cnd = false;
            // Example: window 1 from 09:30 to 11:30 with window 2 off returns true at 10:00 and
            // false at 12:00. With both windows off, it returns true at any time.
            if (!cnd)
                if (stT.CompareTo(enT) != 0)
                    cnd = time(stT, enT);

            // Trade Second Option
            if (!cnd)
                if (stT1.CompareTo(enT1) != 0)
                    cnd = time(stT1, enT1);

            // Trade any time.
            if (!cnd)
                if (stT.CompareTo(enT) == 0)
                    if (stT1.CompareTo(enT1) == 0)
                        cnd = true;

            return cnd;
        }
        /// <summary>
        /// Calculates whether we are in a timeframe to execute a trade.
        /// </summary>
        /// <param name="st">Start time.</param>
        /// <param name="en">End Time.</param>
        /// <returns></returns>
        private bool time(TimeSpan st, TimeSpan en)
        {
            // Returns true inside the window, including both ends, using the current bar's time of
            // day. When st is not earlier than en, the window spans midnight: for 22:00 to 02:00,
            // bars at 23:00 or 01:00 are inside and 12:00 is outside.
            bool ret;
            // Check  trading either side of  midnight
            if (st.CompareTo(en) != -1)
            {
                if (Time[0].TimeOfDay.CompareTo(st) < 0 && Time[0].TimeOfDay.CompareTo(en) > 0)
                    ret = true;
                else
                    ret = false;
            }
            else
            {
                if (Time[0].TimeOfDay.CompareTo(st) >= 0 && Time[0].TimeOfDay.CompareTo(en) <= 0)
                    ret = false;
                else
                    ret = true;
            }
            if (ret == true)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Generic Entry Orders.
        /// </summary>
        /// <param name="quant"></param>
        /// <param name="dir"></param>
        /// <param name="limit"></param>
        /// <param name="stop"></param>
        /// <param name="ordS"></param>
        private void setEntry(int quant, bool dir, double limit, double stop, string ordS)
        {
            // The prices pick the order type: a nonzero limit gives a limit order, else a nonzero
            // stop gives a stop-market, else a market order. A quantity of 0 submits nothing,
            // which is how a group is switched off.
            try
            {
                int f = 0;
                if (limit != 0)
                    f = 1;
                else if (stop != 0)
                    f = -1;

                if (quant != 0)
                {
                    // If entries under this name already exist and the first has the same
                    // quantity, nothing is sent. Otherwise those entries are cancelled, their list
                    // is dropped and a new entry goes out. Entry names are the group label plus
                    // direction, such as Entry 1 Long.
                    if (ord.ContainsKey(ordS + (dir ? " Long" : " Short")) ? ord[ordS + (dir ? " Long" : " Short")][0].Quantity != quant : true)
                    {
                        if (ord.ContainsKey(ordS + (dir ? " Long" : " Short")))
                        {
                            for (int i = 0; i < ord[ordS + (dir ? " Long" : " Short")].Count; i++)
                            {
                                log("\t\t\tREmoving entry: {0}",
                                    ord[ordS + (dir ? " Long" : " Short")][i]);
                                CancelOrd(ord[ordS + (dir ? " Long" : " Short")][i]);
                            }
                            ord.Remove(ordS + (dir ? " Long" : " Short"));
                        }
                        log("ADding new entry");
                        // Entries are submitted with no OCO id and kept in entryOrd for later
                        // cancellation.
                        entryOrd.Add(
                            SubmitOrderUnmanaged(0, dir ? OrderAction.Buy : OrderAction.SellShort,
                                            f == 1 ? OrderType.Limit : f == 0 ? OrderType.Market : OrderType.StopMarket, quant, limit, stop,
                                            "", ordS + (dir ? " Long" : " Short"))
                          );
                    }
                }
            }
            catch (Exception ex)
            {
                Print($"Set Entry  Error: {ex.ToString()}, Complete Error: {ex}");
            }
        }

        /// <summary>
        /// Generic Exit orders.
        /// </summary>
        /// <param name="dir"></param>
        private void ExitAll(int dir)
        {
            // exit is set before the exit order goes out, so a second call before the next entry
            // does nothing; enterLong and enterShort clear it. A dir of 1 only exits longs, and -1
            // only shorts.
            if (exit) // If already exiting, abort.
                return;

            {
                if (Position.MarketPosition == MarketPosition.Long && dir == 1)
                {
                    exit = true;
                    Exit(true, "Long");
                }
                else if (Position.MarketPosition == MarketPosition.Short && dir == -1)
                {
                    exit = true;
                    Exit(false, "Short");
                }
            }
        }
        /// <summary>
        /// Generic Exit Order (Cancels all other orders, and opens a new exit order with current quantity in the opposite of the position)
        /// </summary>
        /// <param name="up"></param>
        /// <param name="ordS"></param>
        private void Exit(bool up, string ordS)
        {
            // Cancels the stops and targets whose names contain the direction, then sends one
            // market order for the full position quantity, named Exit Long or Exit Short.
            if (Position.Quantity > 0)
            {
                cancelAll(ref ord, up ? "Long" : "Short");
                SubmitOrderUnmanaged(0, up ? OrderAction.Sell : OrderAction.BuyToCover, OrderType.Market, Position.Quantity, 0, 0, "", "Exit " + ordS);
            }
        }
        /// <summary>
        /// Cancels every stop and target of a direction by matching name text and skipping entries,
        /// iterating a filtered copy so dic can change. Orders already filled or cancelling are
        /// skipped. A list leaves dic only if it is already empty, since cancellations are
        /// confirmed later through OnOrderUpdate.
        /// </summary>
        private void cancelAll(ref Dictionary<string, List<Order>> dic, string name)
        {
            try
            {
                if (dic.Count > 0)
                {

                    var newDic = dic.Where(x => x.Key.Contains(name) && !x.Key.Contains("Entry")).ToDictionary(x => x.Key, x => x.Value);
                    foreach (KeyValuePair<string, List<Order>> entry in newDic)
                    {
                        log("Tryig to cancelAll() {0}", entry.Key);
                        if (dic.ContainsKey(entry.Key))
                        {
                            for (int i = 0; i < entry.Value.Count; i++)
                            {
                                if (entry.Value[i].OrderState != OrderState.Filled
                                    && entry.Value[i].OrderState != OrderState.Cancelled
                                    && entry.Value[i].OrderState != OrderState.CancelSubmitted
                                    && entry.Value[i].OrderState != OrderState.CancelPending
                                    )
                                {
                                    log("Cancelling {0}", entry.Value[i].Name);
                                    CancelOrd(entry.Value[i]);
                                }
                            }

                            if (entry.Value.Count == 0)
                                dic.Remove(entry.Key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Print("Cancel all error \r\n" + ex);
            }
        }
        /// <summary>
        /// Cancels every working non-entry order in dic, then empties dic at once without waiting
        /// for cancellation updates.
        /// </summary>
        private void cancelAll(ref Dictionary<string, List<Order>> dic)
        {
            if (dic.Count > 0)
            {
                foreach (KeyValuePair<string, List<Order>> entry in dic)
                {
                    for (int i = 0; i < entry.Value.Count; i++)
                    {
                        log("Tryig to cancelAll() {0}", entry.Key);
                        if (!entry.Key.Contains("Entry") &&
                            entry.Value[i].OrderState != OrderState.Filled
                            && entry.Value[i].OrderState != OrderState.Cancelled
                            && entry.Value[i].OrderState != OrderState.CancelSubmitted
                            && entry.Value[i].OrderState != OrderState.CancelPending
                            )
                        {
                            log("Cancelling {0}", entry.Value[i].Name);
                            CancelOrd(entry.Value[i]);
                        }
                    }
                }
                dic.Clear();
            }
        }
        /// <summary>
        /// Aligns orders to one price. Lists are walked from the last order backward; the first
        /// order met supplies stopPrice, which is kept for every later order and every further list
        /// in dic. An accepted order whose rounded price differs is moved through ChangeTgt or
        /// ChangeStp, chosen by isStpOrder, when the tests below find the market more than three
        /// ticks from the new price.
        /// </summary>
        private void changeOrders(Dictionary<string, List<Order>> dic, bool isStpOrder)
        {
            double stopPrice = 0;
            foreach (KeyValuePair<string, List<Order>> entry in dic)
            {
                log("\tTrying to group order: {0}", entry.Key);
                for (int i = entry.Value.Count - 1; i >= 0; i--)
                {
                    if (stopPrice == 0)
                    {
                        stopPrice = entry.Value[i].StopPrice;
                        log("\t\tFound stop price: {0} for {1}", stopPrice, entry.Key);
                    }
                    else
                    {
                        log("\t\tUsing stop price: {0} for {1}", stopPrice, entry.Key);
                        // R2T rounds absolute values to the tick, so small floating differences do
                        // not trigger a change.
                        if (R2T(entry.Value[i].StopPrice) != R2T(stopPrice))
                        {
                            log("\t\t\tChanging Order: {0}, avg stopPrice: {1} to new stopPrice: {2}, orderState: {3}, currentAsk: {4}", entry.Key,
                                R2T(entry.Value[i].StopPrice), R2T(stopPrice), entry.Value[i].OrderState, GetCurrentAsk());

                            if (entry.Value[i].OrderState == OrderState.Accepted)
                            {
                                log("\t\t\tTime: {0} Change Order stop price: {1}, GetCurrentAsk: {2}, GetCurrentBid: {3}", Bars.GetTime(Bars.Count - 1), stopPrice, GetCurrentAsk(), GetCurrentBid());

                                // Rounded before the distance tests, so they compare tick-aligned
                                // prices.
                                stopPrice = R2T(stopPrice);

                                if ((entry.Key.Contains("Stop Loss") && (Position.MarketPosition == MarketPosition.Long && GetCurrentBid() > stopPrice + (3 * TickSize)) || (Position.MarketPosition == MarketPosition.Short && GetCurrentBid() < stopPrice - (3 * TickSize))))
                                {
                                    log("\t\t\t\tChanging the MF Stop order: stopPrice: {0}, GetCurrentAsk(): {1}", stopPrice, GetCurrentAsk());
                                    if (!isStpOrder)
                                        ChangeTgt(entry.Value[i], entry.Value[i].Quantity, 0, stopPrice);
                                    else
                                        ChangeStp(entry.Value[i], entry.Value[i].Quantity, 0, stopPrice);
                                }
                                else if (entry.Key.Contains("Take Profit") && (Position.MarketPosition == MarketPosition.Long && GetCurrentAsk() < stopPrice - (3 * TickSize)) || (Position.MarketPosition == MarketPosition.Short && GetCurrentBid() > stopPrice + (3 * TickSize)))
                                {
                                    log("\t\t\t\tChanging the MF Target order: stopPrice: {0}, GetCurrentBid(): {1}", stopPrice, GetCurrentBid());
                                    if (!isStpOrder)
                                        ChangeTgt(entry.Value[i], entry.Value[i].Quantity, 0, stopPrice);
                                    else
                                        ChangeStp(entry.Value[i], entry.Value[i].Quantity, 0, stopPrice);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the quantities of every order under name; a name missing from ord throws.
        /// </summary>
        private int getTargetCount(string name)
        {
            int ret = 0;
            ord[name].ForEach(x =>
            {
                ret += x.Quantity;
            });

            return ret;
        }

        /// <summary>
        /// Queued on the chart dispatcher: after a one-second pause, the lists matching the kind of
        /// order in name are aligned by changeOrders. Target lists are chosen by the current
        /// position's direction.
        /// </summary>
        private void groupOrders(string name, Order o, double price)
        {
            ChartControl.Dispatcher.InvokeAsync((() =>
            {
                System.Threading.Thread.Sleep(1000);
                log("Trying grouporders on: {0}", name);
                if (name.Contains("Stop Loss Short"))
                {
                    var newDic = ord.Where(x => x.Key.Contains("Stop Loss Short")).ToDictionary(x => x.Key, x => x.Value);
                    changeOrders(newDic, true);
                }
                else if (name.Contains("Stop Loss Long"))
                {
                    var newDic = ord.Where(x => x.Key.Contains("Stop Loss Long")).ToDictionary(x => x.Key, x => x.Value);
                    changeOrders(newDic, true);
                }
                else if (name.Contains("Take Profit") && name.Contains("1"))
                {
                    string target1 = Position.MarketPosition == MarketPosition.Long ? "Take Profit Long 1" : "Take Profit Short 1";
                    var newDic = ord.Where(x => x.Key == target1).ToDictionary(x => x.Key, x => x.Value);
                    changeOrders(newDic, false);
                }
                else if (name.Contains("Take Profit") && name.Contains("2"))
                {
                    string target2 = Position.MarketPosition == MarketPosition.Long ? "Take Profit Long 2" : "Take Profit Short 2";
                    var newDic = ord.Where(x => x.Key == target2).ToDictionary(x => x.Key, x => x.Value);
                    changeOrders(newDic, false);
                }

                grouped_orders = true;
            }));

        }
        /// <summary>
        /// Queued on the dispatcher after each bracket is placed. After 200 ms, it aligns the
        /// current direction's group 1 and group 2 stops together, then each target list
        /// separately. Direction is read from Position when the work runs, so while flat the short
        /// names are used.
        /// </summary>
        private void groupOrders()
        {
            ChartControl.Dispatcher.InvokeAsync((() =>
            {
                System.Threading.Thread.Sleep(200);
                log("groupOrders()");
                string stopOrder1 = Position.MarketPosition == MarketPosition.Long ? "Stop Loss Long 1" : "Stop Loss Short 1";
                string stopOrder2 = Position.MarketPosition == MarketPosition.Long ? "Stop Loss Long 2" : "Stop Loss Short 2";

                var newDic = ord.Where(x => x.Key == stopOrder1 || x.Key == stopOrder2).ToDictionary(x => x.Key, x => x.Value);
                changeOrders(newDic, true);

                string target1 = Position.MarketPosition == MarketPosition.Long ? "Take Profit Long 1" : "Take Profit Short 1";
                var dic = ord.Where(x => x.Key == target1).ToDictionary(x => x.Key, x => x.Value);
                changeOrders(dic, false);

                string target2 = Position.MarketPosition == MarketPosition.Long ? "Take Profit Long 2" : "Take Profit Short 2";
                var newDic1 = ord.Where(x => x.Key == target2).ToDictionary(x => x.Key, x => x.Value);
                changeOrders(newDic1, false);
                grouped_orders = true;

            }));

        }
        /// <summary>
        /// Appends to the list under name, creating the list on the first order; partial fills
        /// therefore build lists of several orders per name.
        /// </summary>
        private void addOrderToOrderList(string name, Order o, double stopPrice)
        {
            if (ord.ContainsKey(name))
            {
                log("\t\tAppending {0} to {1} order, id: {2}, list now has: {3} elements", o.Quantity, name, o.Id, ord[name].Count);
                ord[name].Add(o);
            }
            else
            {
                List<Order> l = new List<Order>();
                l.Add(o);
                ord[name] = l;
                log("\t\tSetting new {0} to {1} order, id: {2}", o.Quantity, name, o.Id);
            }
        }
        private void adjustTgtStp()
        {
        }
        /// <summary>
        /// Places the bracket for one filled entry: a stop-market and an MIT target, offset from
        /// the average fill by the given distances, sharing one OCO id. Example long: fill 4500,
        /// stop distance 2.5 and target distance 5.0 give a sell stop at 4497.5 and a sell MIT at
        /// 4505. A zero distance skips that order. Each new order goes into ord, and groupOrders is
        /// queued afterwards.
        /// </summary>
        private bool SetTgtStp(Order execution, Order entry, int quantity, double tgtPrice, double stpPrice, string ordS)
        {
            bool ret = false;

            try
            {
                {
                    if (entry != null && entry.Name == execution.Name)
                    {
                        if (execution.OrderState == OrderState.Filled ||
                            execution.OrderState == OrderState.PartFilled ||
                            (execution.OrderState == OrderState.Cancelled && execution.Filled > 0))
                        {
                            if (execution.Quantity > 0 && entry == execution)
                            {
                                string co;
                                Order o;

                                // The OCO id is this time text plus the oco counter. The counter
                                // is bumped after each bracket, so brackets placed within the same
                                // second still get distinct ids.
                                string now = DateTime.Now.ToString();

                                if (entry.OrderAction == OrderAction.Buy) // Long Entry
                                {
                                    long_avg_fill = entry.AverageFillPrice;
                                    // Stops and Targets
                                    if (stpPrice != 0)
                                    {
                                        log("Creating Stop Loss Long" + ordS);

                                        co = "Stop Loss Long " + ordS;
                                        double p = entry.AverageFillPrice - stpPrice;
                                        p = Math.Min(GetCurrentBid(), p);
                                        p = long_avg_fill; // Use long_avg_fill because sometimes GetAverageFillPrice()
                                                           // release the earlier order when another is filled.
                                        o = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, quantity, 0, p - stpPrice, now + oco, co);
                                        if (o != null)
                                            addOrderToOrderList(o.Name, o, p - stpPrice);

                                        ret = true;
                                        log("Done creating: Stop Loss Long {0}, entry.AverageFillPrice: {1} stpTicks: {2}, stpPrice: {3}, stop.Quantity: {4}, wanted quantity: {5}", ordS, p, stpPrice, p - stpPrice, o.Quantity, quantity);
                                    }
                                    if (tgtPrice != 0)
                                    {
                                        log("Creating Take Profit Long: " + ordS);
                                        co = "Take Profit Long " + ordS;
                                        double p = entry.AverageFillPrice + tgtPrice;
                                        p = Math.Max(GetCurrentAsk(), p);
                                        p = long_avg_fill;
                                        o = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.MIT, quantity, 0, p + tgtPrice, now + oco, co);
                                        if (o != null)
                                            addOrderToOrderList(o.Name, o, p + tgtPrice);

                                        ret = true;
                                        log("Done creating: Take Profit long {0}, entry.AverageFillPrice: {1} tgtPrice: {2}", ordS, entry.AverageFillPrice, tgtPrice);
                                    }
                                    groupOrders();
                                }
                                else if (entry.OrderAction == OrderAction.SellShort) // Short Entry
                                {
                                    short_avg_fill = entry.AverageFillPrice;
                                    if (stpPrice != 0)
                                    {
                                        log("Creating Stop Loss Short: " + ordS);
                                        co = "Stop Loss Short " + ordS;
                                        double p = entry.AverageFillPrice + stpPrice;
                                        p = Math.Max(GetCurrentAsk(), p);
                                        p = short_avg_fill;
                                        o = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, quantity, 0, p + stpPrice, now + oco, co);
                                        if (o != null)
                                            addOrderToOrderList(o.Name, o, p + stpPrice);

                                        ret = true;
                                        log("Done creating: " + ordS);
                                    }
                                    if (tgtPrice != 0)
                                    {
                                        log("Creating Take Profit Short: " + ordS);
                                        co = "Take Profit Short " + ordS;
                                        double p = entry.AverageFillPrice - tgtPrice;
                                        p = Math.Min(GetCurrentBid(), p);
                                        p = short_avg_fill;
                                        o = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.MIT, quantity, 0, p - tgtPrice, now + oco, co);
                                        if (o != null)
                                            addOrderToOrderList(o.Name, o, p - tgtPrice);

                                        ret = true;
                                        log("Done creating: " + ordS);
                                    }
                                    groupOrders();
                                }
                                oco++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Print("Set Tgt and Stp  " + ex);
            }

            // Logs every tracked order after each call, whether or not a bracket was placed.
            foreach (KeyValuePair<string, List<Order>> item in ord)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    log("\t\tOrderList: {0}, Quantity: {1}, StpPrice: {2}", item.Key, item.Value[i].Quantity, item.Value[i].StopPrice);
                }
            }
            return ret;
        }
        /// <summary>
        /// Cancels the order unless it is already filled, cancelled or cancelling, so repeated
        /// calls send one cancel per order. Null is ignored.
        /// </summary>
        private void CancelOrd(Order ord)
        {
            if (ord != null)
            {
                if (ord.OrderState != OrderState.Cancelled && ord.OrderState != OrderState.CancelPending && ord.OrderState != OrderState.CancelSubmitted && ord.OrderState != OrderState.Filled)
                {
                    log("CancelOrd() {0}, state: {1} - Quantity: {2}, id: {3}", ord.Name, ord.OrderState, ord.Quantity, ord.Id);
                    CancelOrder(ord);
                }
            }

            ord = null;
        }
        #endregion
        //'Generic' functions used in multiple code segments
        #region Misc Functions
        //This function simply takes a value and rounds it to the nearest Tick.  
        private double R2T(double val)
        {
            // Example: -4500.13 with tick 0.25 becomes 4500.25.
            return Instrument.MasterInstrument.RoundToTickSize(Math.Abs(val));
        }
        #endregion
        /// <summary>
        /// Generic Enter long method.
        /// </summary>
        private void enterLong(double stpP, double lmtP, bool rev)
        {
            // Drops any trailing record left from a short, clears exit so ExitAll can act again,
            // and submits entries for both groups at the same prices. stpP is the entry stop price
            // and lmtP the entry limit price.
            try
            {
                {
                    if (ordTrack.ContainsKey("Take Profit Short 1"))
                        ordTrack.Remove("Take Profit Short 1");

                    exit = false;

                    setEntry(sQ, true, lmtP, stpP, "Entry 1");
                    setEntry(tQ, true, lmtP, stpP, "Entry 2");
                }
            }
            catch (Exception ex)
            {
                Print("Enter Long Exception:\n\t" + ex);

            }
        }
        /// <summary>
        /// Generic Enter Short Method.
        /// </summary>
        private void enterShort(double stpP, double lmtP, bool rev)
        {
            // Mirror of enterLong: drops the long trailing record, clears exit and submits short
            // entries for both groups.
            try
            {
                {
                    if (ordTrack.ContainsKey("Take Profit Long 1"))
                        ordTrack.Remove("Take Profit Long 1");

                    exit = false;

                    setEntry(sQ, false, lmtP, stpP, "Entry 1");
                    setEntry(tQ, false, lmtP, stpP, "Entry 2");
                }
            }
            catch (Exception ex)
            {
                Print("Enter Short  " + ex);
            }
        }
        /// <summary>
        /// Checks the drawn line (buy or sell, passed to the function) together with the flags of the relative range indicator.
        /// </summary>
        /// <param name="price"></param>
        /// <param name="buy"></param>
        /// <returns></returns>
        private bool checkLevel(double price, bool buy)
        {
            // A buy line fires when the bar's low trades below it, and a sell line when the high
            // trades above it. Either one counts only when one of the indicator's five status
            // series is positive on this bar. A price of 0 means the line is unset.
            if (price != 0)
            {
                if (!buy ? Highs[DataIndex][0] > price : Lows[DataIndex][0] < price)
                {
                    if (relativeRange.StatusNR7[0] > 0 || relativeRange.StatusNR4[0] > 0 || relativeRange.StatusENG[0] > 0 || relativeRange.StatusIP3[0] > 0 || relativeRange.StatusSum[0] > 0)
                    {
                        // A signal on consecutive bars removes the previous bar's rectangle, so
                        // only the latest shows; the tag uses the current direction. Example:
                        // signals on bars 100 and 101 leave only the rectangle tagged 101Long.
                        if (ldb == CurrentBar - 1)
                            RemoveDrawObject(ldb.ToString() + (buy ? "Long" : "Short"));

                        // The rectangle spans from two bars back to two bars ahead and reaches two
                        // ticks beyond the bar's high and low, filled at 30 percent opacity.
                        if (ShowSignals)
                            NinjaTrader.NinjaScript.DrawingTools.Draw.Rectangle(this, CurrentBar + (buy ? "Long" : "Short"), false, 2, Highs[DataIndex][0] + (2 * TickSize), -2, Lows[DataIndex][0] - (2 * TickSize), buy ? buyS.Brush : sellS.Brush, buy ? buyS.Brush : sellS.Brush, 30, true);
                        ldb = CurrentBar;

                        return true;
                    }
                }
            }

            return false;
        }

        #region properties

        [Range(1, int.MaxValue)]
        [Display(Name = "Look Back", Description = "Number of bars for calculation.", Order = 10, GroupName = "Indicator Settings")]
        [NinjaScriptProperty]
        public int lookBack
        { get; set; }
        [NinjaScriptProperty]
        [Display(Name = "Show Advanced Features", Description = "Show Advanced Features", Order = 12, GroupName = "Indicator Settings")]
        public bool AdvancedFeatures
        { get; set; }
        [NinjaScriptProperty]
        [Display(Name = "Show Signals", Description = "Show signals by drawing squares", Order = 13, GroupName = "Indicator Settings")]
        public bool ShowSignals
        { get; set; }
        /// <summary>
        /// Hidden from the grid and not saved. SetDefaults turns it on, and Configure turns it off
        /// when the instrument matched no tick settings.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool UseMultimatic { get; set; }

        [NinjaScriptProperty]
        [Display(Name = "Buy Line Properties", Description = "Line properties for the buy line.", Order = 10, GroupName = "Display")]
        public Stroke buyS { get; set; }

        [NinjaScriptProperty]
        [Display(Name = "Sell Line Properties", Description = "Line properties for the sell line.", Order = 30, GroupName = "Display")]
        public Stroke sellS { get; set; }
        [NinjaScriptProperty]
        [Display(Name = "Text Font", Description = "Choose the font Name, size and style for displaying the text", Order = 70, GroupName = "Display")]
        public SimpleFont fnt { get; set; }
        [XmlIgnore]
        [Display(Name = "Label Text Color", Description = "Color of the label text", Order = 11, GroupName = "Label Colors")]
        public Brush labelC { get; set; }
        /// <summary>
        /// onBc paints buttons whose mode is on, and ofBc paints them off; DoubleCheckButtons
        /// compares against ofBc.
        /// </summary>
        [Display(Name = "Not Active Button Color", Description = "Color", Order = 10, GroupName = "Button Colors")]
        [XmlIgnore]
        public Brush onBc { get; set; }

        /// <summary>
        /// Brushes are not written to XML directly; this string twin carries onBc through Serialize
        /// when settings are saved and restored.
        /// </summary>
        [Browsable(false)]
        public string onBcS
        {
            get { return Serialize.BrushToString(onBc); }
            set { onBc = Serialize.StringToBrush(value); }
        }
        [Display(Name = "Active Button Color", Description = "Color", Order = 20, GroupName = "Button Colors")]
        [XmlIgnore]
        public Brush ofBc { get; set; }

        [Browsable(false)]
        public string ofBcS
        {
            get { return Serialize.BrushToString(ofBc); }
            set { ofBc = Serialize.StringToBrush(value); }
        }
        [XmlIgnore]
        [Display(Name = "Button Text Color", Description = "Color", Order = 30, GroupName = "Button Colors")]
        public Brush ofBt { get; set; }

        [Browsable(false)]
        public string ofBtS
        {
            get { return Serialize.BrushToString(ofBt); }
            set { ofBt = Serialize.StringToBrush(value); }
        }
        [Display(Name = "Ammo", Description = "Default Ammo Size", Order = 9, GroupName = "Position Options")]
        [Range(0, int.MaxValue)]
        [NinjaScriptProperty]
        [RefreshProperties(RefreshProperties.All)]
        public int defaultAmmo
        { get; set; }
        /// <summary>
        /// RefreshProperties.All makes the grid re-read the properties after a change, so
        /// ModifyProperties can hide the group's stop and target fields at once.
        /// </summary>
        [Display(Name = "Scalper", Description = "Position Size Scalper", Order = 10, GroupName = "Position Options")]
        [Range(0, int.MaxValue)]
        [NinjaScriptProperty]
        [RefreshProperties(RefreshProperties.All)]
        public int sQ { get; set; }
        /// <summary>
        /// Ticks, turned into a price distance by multiplying by TickSize in OnExecutionUpdate.
        /// </summary>
        [Range(0, int.MaxValue)]
        [Display(Name = "Maximum Scalper Stop Loss", Description = "Stop Loss Scalper in Ticks", Order = 20, GroupName = "Position Options")]
        [NinjaScriptProperty]
        public double sS { get; set; }
        [Display(Name = "Scalper Target", Description = "Target Scalper in Ticks", Order = 30, GroupName = "Position Options")]
        [Range(0, int.MaxValue)]
        [NinjaScriptProperty]
        public double sT { get; set; }
        [Range(0, int.MaxValue)]
        [Display(Name = "Trader", Description = "Position Size Trader", Order = 40, GroupName = "Position Options")]
        [NinjaScriptProperty]
        [RefreshProperties(RefreshProperties.All)]
        public int tQ { get; set; }
        [Display(Name = "Maximum Trader Stop Loss", Description = "Stop Loss Trader in Ticks", Order = 50, GroupName = "Position Options")]
        [Range(0, int.MaxValue)]
        [NinjaScriptProperty]
        public double tS { get; set; }
        [NinjaScriptProperty]
        [Range(0, int.MaxValue)]
        [Display(Name = "Trader Target", Description = "Target Trader in Ticks", Order = 60, GroupName = "Position Options")]
        public double tT { get; set; }
        [NinjaScriptProperty]
        [Display(Name = "Stopout To Break Even", Description = "When Target 1 is hit, move the stopout to breakeven", Order = 70, GroupName = "Position Options")]
        public bool StopoutToBreakEven { get; set; }
        [NinjaScriptProperty]
        [Display(Name = "Trailing Stop", Description = "Trail Stop to small Target when price is 3 x small target", Order = 80, GroupName = "Position Options")]
        public bool TrailingStop { get; set; }
        [Range(1, int.MaxValue)]
        [NinjaScriptProperty]
        [Display(Name = "Trailing Stop Multiplier", Description = "Default = 3 (x small target)", Order = 81, GroupName = "Position Options")]
        public int TrailingStopMultiplier { get; set; }
        [Display(Name = "Auto Set Stop On Entry", Description = "Set the stop to the previous bar LOW (long) and HIGH (short) automatically", Order = 90, GroupName = "Position Options")]
        [NinjaScriptProperty]
        public bool AutoSetStop { get; set; }
        /// <summary>
        /// At most 50 bars; getAutoStop scans this many bars back.
        /// </summary>
        [NinjaScriptProperty]
        [Display(Name = "Stops LookBack", Description = "How far to look back for stops", Order = 91, GroupName = "Position Options")]
        [Range(0, 50)]
        public int MaxBackLows { get; set; }
        /// <summary>
        /// Added to the one-tick threshold in OnBarUpdate. With 2 and a tick of 0.25, the highs
        /// must differ by more than 0.75 for a stop entry.
        /// </summary>
        [Display(Name = "Volatility Ticks", Description = "Define a number of ticks to add to the order handling. Orders are normally placed on previous high + 1 tick (long, and vice versa for short). You can add ticks here to accompany for high volatility, which defines when to enter a market order instead.", Order = 92, GroupName = "Position Options")]
        [NinjaScriptProperty]
        public int VolatilityTicks { get; set; }
        /// <summary>
        /// Compared against bar time stamps, so these times follow the chart's display time zone.
        /// </summary>
        [Display(Name = "First Start Time", Description = "Strategy Start Time", Order = 0, GroupName = "Optimisers")]
        [NinjaScriptProperty]
        public TimeSpan stT { get; set; }
        /// <summary>
        /// String twin for XML persistence; TimeSpan.Parse throws on text that is not a valid time
        /// span.
        /// </summary>
        [Browsable(false)]
        public string stTs
        {
            get { return stT.ToString(); }
            set { stT = TimeSpan.Parse(value); }
        }
        [NinjaScriptProperty]
        [Display(Name = "First Stop Time", Description = "Strategy Stop Time", Order = 1, GroupName = "Optimisers")]
        public TimeSpan enT { get; set; }
        [Browsable(false)]
        public string enTs
        {
            get { return enT.ToString(); }
            set { enT = TimeSpan.Parse(value); }
        }
        [NinjaScriptProperty]
        [Display(Name = "Second Start Time", Description = "Strategy Start Time", Order = 2, GroupName = "Optimisers")]
        public TimeSpan stT1 { get; set; }
        [Browsable(false)]
        public string stT1s
        {
            get { return stT1.ToString(); }
            set { stT1 = TimeSpan.Parse(value); }
        }
        [Display(Name = "Second Stop Time", Description = "Strategy Stop Time", Order = 3, GroupName = "Optimisers")]
        [NinjaScriptProperty]
        public TimeSpan enT1 { get; set; }
        [Browsable(false)]
        public string enT1s
        {
            get { return enT1.ToString(); }
            set { enT1 = TimeSpan.Parse(value); }
        }
        /// <summary>
        /// Hides the group 1 stop and target settings when its quantity is 0, and does the same for
        /// group 2.
        /// </summary>
        private void ModifyProperties(PropertyDescriptorCollection col)
        {
            if (sQ == 0)
            {
                col.Remove(col.Find("sS", true));
                col.Remove(col.Find("sT", true));
            }
            if (tQ == 0)
            {
                col.Remove(col.Find("tS", true));
                col.Remove(col.Find("tT", true));
            }
        }
        #endregion
        #region Interface Code
        // ICustomTypeDescriptor method - Required only to hide properties
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public string GetClassName() { return TypeDescriptor.GetClassName(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public string GetComponentName() { return TypeDescriptor.GetComponentName(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(GetType(), editorBaseType); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(GetType(), attributes); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The descriptors are copied into a new collection so ModifyProperties can remove
            // entries, because the collection returned by TypeDescriptor is read-only.
            PropertyDescriptorCollection orig = TypeDescriptor.GetProperties(GetType(), attributes);
            PropertyDescriptor[] props = new PropertyDescriptor[orig.Count];
            orig.CopyTo(props, 0);
            PropertyDescriptorCollection retProps = new PropertyDescriptorCollection(props);
            ModifyProperties(retProps);
            return retProps;
        }

        // ICustomTypeDescriptor method - Required only to hide properties
        public PropertyDescriptorCollection GetProperties() { return TypeDescriptor.GetProperties(GetType()); }

        // ICustomTypeDescriptor method - Required only to hide properties
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
        #endregion

        // Common Names
        #region Common Name
        public override string DisplayName
        {
            get
            {
                return thisName;
            }
        }
        #endregion
    }
}
