/*
 * Plots the active calculation result as time-based line graphs (speed, thrust, force,
 * acceleration, height), with optional dashed markers for motor delays, recovery and burnout, and
 * keeps the graph, scroll shadows and status bar in step with the view model. The seven display
 * flags are dependency properties that share one change callback, which rebuilds the plot. The
 * flags are read from application settings before InitializeComponent and written back when the
 * window closes. Language and metric/imperial changes are saved to settings and make the view
 * model notify its values and recalculate. Handlers on the DataContext view model, the scroll
 * viewer and the plotter are attached in the Loaded handler, which also draws the first graph.
 */
namespace RocketSketch.View
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media;
	using RocketSketch.Properties;
	using RocketSketch.ViewModel;
	using Microsoft.Research.DynamicDataDisplay;
	using Microsoft.Research.DynamicDataDisplay.DataSources;
	using Microsoft.Research.DynamicDataDisplay.PointMarkers;
	using System.Globalization;
	using System.Reflection;
	using LocalizationManager;
	using Microsoft.Research.DynamicDataDisplay.Charts;

	public partial class MainWindow : Window
	{
		#region Graph display properties

		/// <summary>
		/// Each flag defaults to true and uses OnGraphDisplayChanged, so toggling any one of them
		/// rebuilds the whole plot. When LoadDisplaySettings sets a saved value that differs from
		/// the default before InitializeComponent, the callback reaches UpdateGraph, which returns
		/// at once because plotter is still null.
		/// </summary>
		public static readonly DependencyProperty ShowHeightProperty = DependencyProperty.Register("ShowHeight", typeof(bool), typeof(MainWindow),
				new UIPropertyMetadata(true, OnGraphDisplayChanged));
		public static readonly DependencyProperty ShowSpeedProperty = DependencyProperty.Register("ShowSpeed", typeof(bool), typeof(MainWindow),
				new UIPropertyMetadata(true, OnGraphDisplayChanged));
		public static readonly DependencyProperty ShowAccelerationProperty = DependencyProperty.Register("ShowAcceleration", typeof(bool), typeof(MainWindow),
				new UIPropertyMetadata(true, OnGraphDisplayChanged));
		public static readonly DependencyProperty ShowForceProperty = DependencyProperty.Register("ShowForce", typeof(bool), typeof(MainWindow),
				new UIPropertyMetadata(true, OnGraphDisplayChanged));
		public static readonly DependencyProperty ShowThrustProperty = DependencyProperty.Register("ShowThrust", typeof(bool), typeof(MainWindow),
				new UIPropertyMetadata(true, OnGraphDisplayChanged));
		public static readonly DependencyProperty ShowDelaysProperty = DependencyProperty.Register("ShowDelays", typeof(bool), typeof(MainWindow),
				new UIPropertyMetadata(true, OnGraphDisplayChanged));
		public static readonly DependencyProperty ShowLegendProperty = DependencyProperty.Register("ShowLegend", typeof(bool), typeof(MainWindow),
				new UIPropertyMetadata(true, OnGraphDisplayChanged));

		/// <summary>
		/// The properties are registered with MainWindow as owner, so d is the window whose flag
		/// changed.
		/// </summary>
		public static void OnGraphDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MainWindow mw = (MainWindow)d;
			mw.UpdateGraph();
		}

		public bool ShowHeight
		{
			get { return (bool)GetValue(ShowHeightProperty); }
			set { SetValue(ShowHeightProperty, value); }
		}
		public bool ShowSpeed
		{
			get { return (bool)GetValue(ShowSpeedProperty); }
			set { SetValue(ShowSpeedProperty, value); }
		}
		public bool ShowAcceleration
		{
			get { return (bool)GetValue(ShowAccelerationProperty); }
			set { SetValue(ShowAccelerationProperty, value); }
		}
		public bool ShowForce
		{
			get { return (bool)GetValue(ShowForceProperty); }
			set { SetValue(ShowForceProperty, value); }
		}
		public bool ShowThrust
		{
			get { return (bool)GetValue(ShowThrustProperty); }
			set { SetValue(ShowThrustProperty, value); }
		}
		public bool ShowDelays
		{
			get { return (bool)GetValue(ShowDelaysProperty); }
			set { SetValue(ShowDelaysProperty, value); }
		}
		public bool ShowLegend
		{
			get { return (bool)GetValue(ShowLegendProperty); }
			set { SetValue(ShowLegendProperty, value); }
		}

		#endregion

		/// <summary>
		/// If CheckModifications returns false, the close is cancelled and the display settings are
		/// not saved.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (!Calc.Task.CheckModifications(TranslationManager.CodeBehindTranslate("Exit_Prompt_Text"), TranslationManager.CodeBehindTranslate("Exit_Prompt_Caption")))
			{
				e.Cancel = true;
				return;
			}

			SaveDisplaySettings();

			base.OnClosing(e);
		}

		/// <summary>
		/// Assigning these properties can run OnGraphDisplayChanged, so this must stay safe to call
		/// before the plotter exists.
		/// </summary>
		private void LoadDisplaySettings()
		{
			ShowAcceleration = Settings.Default.ShowAcceleration;
			ShowForce = Settings.Default.ShowForce;
			ShowThrust = Settings.Default.ShowThrust;
			ShowHeight = Settings.Default.ShowHeight;
			ShowSpeed = Settings.Default.ShowSpeed;
			ShowLegend = Settings.Default.ShowLegend;
			ShowDelays = Settings.Default.ShowDelays;
		}

		private void SaveDisplaySettings()
		{
			Settings.Default.ShowAcceleration = ShowAcceleration;
			Settings.Default.ShowForce = ShowForce;
			Settings.Default.ShowThrust = ShowThrust;
			Settings.Default.ShowHeight = ShowHeight;
			Settings.Default.ShowSpeed = ShowSpeed;
			Settings.Default.ShowLegend = ShowLegend;
			Settings.Default.ShowDelays = ShowDelays;

			// Without Save the assigned values would only last for the current run.
			Settings.Default.Save();
		}

		#region Construction and Standard Methods

		private void Exit_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}



		private MeasurementSystem MSystem
		{
			get { return MeasurementSystem.Instance; }
		}

		/// <summary>
		/// IsMetric is set and Update is called before the handler is attached, so this startup
		/// assignment does not run MeasurementSystemPropertyChanged, which saves settings and
		/// drives the view model.
		/// </summary>
		public MainWindow()
		{
			InitLanguage();

			// init measurement system
			MSystem.IsMetric = Settings.Default.IsMetric;
			MSystem.Update();
			MSystem.PropertyChanged += new PropertyChangedEventHandler(MeasurementSystemPropertyChanged);

			LoadDisplaySettings();

			// begin initialization
			InitializeComponent();

			// attach to additional events
			Loaded += new RoutedEventHandler(MainWindow_Loaded);
		}

		private void InitLanguage()
		{
			TranslationManager.Instance.TranslationProvider = new ResxTranslationProvider(
				"RocketSketch.Strings", Assembly.GetExecutingAssembly());

			// An empty setting falls back to CurrentCulture if the resx provider lists it,
			// otherwise to en-US. For example, "" with CurrentCulture de-DE in Languages gives
			// "de-DE".
			string lang = Settings.Default.Language;
			if (lang.Length == 0)
			{
				var currentUICulture = CultureInfo.CurrentCulture;
				if (TranslationManager.Instance.TranslationProvider.Languages.Contains(currentUICulture))
					lang = currentUICulture.Name;
				else
					lang = "en-US";
			}

			TranslationManager.Instance.CurrentLanguage = new CultureInfo(lang);

			// The handler is attached after the startup language is assigned, and later switches
			// go through LanguageChanged.
			TranslationManager.Instance.Event += (s, e) => LanguageChanged();
		}

		/// <summary>
		/// Recalculation, the FileName notification and NotifyAllNumericals make text and numbers
		/// produced by the view model render again in the new language. The chosen culture name is
		/// then saved so the next start uses it.
		/// </summary>
		private void LanguageChanged()
		{
			Calc.TriggerCalculation();
			Calc.Task.NotifyPropertyChanged("FileName");
			MeasurementSystem.Instance.Update();
			Calc.Task.NotifyAllNumericals();

			Settings.Default.Language = TranslationManager.Instance.CurrentLanguage.Name;
			Settings.Default.Save();
		}

		/// <summary>
		/// Each dialog is modal and owned by this window, so it stays in front and blocks input
		/// here until it is closed.
		/// </summary>
		private void DefaultsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DefaultSettingsWindow defaultsDialog = new DefaultSettingsWindow();
			defaultsDialog.Owner = this;
			defaultsDialog.ShowDialog();
		}

		private void MotorsDialog_Click(object sender, RoutedEventArgs e)
		{
			MotorsDialog motorsDialog = new MotorsDialog();
			motorsDialog.Owner = this;
			motorsDialog.ShowDialog();
		}

		private void ParachutesDialog_Click(object sender, RoutedEventArgs e)
		{
			ParachuteDialog parachuteDialog = new ParachuteDialog();
			parachuteDialog.Owner = this;
			parachuteDialog.ShowDialog();
		}

		/// <summary>
		/// Only the IsMetric change is handled. The new choice is saved, all numeric values are
		/// notified and recalculated in the new units, and the selected motor, if any, is
		/// refreshed.
		/// </summary>
		private void MeasurementSystemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsMetric")
			{
				Settings.Default.IsMetric = MeasurementSystem.Instance.IsMetric;
				Settings.Default.Save();

				Calc.Task.NotifyAllNumericals();
				Calc.TriggerCalculation();

				if (Calc.Task.SelectMotor != null)
					Calc.Task.SelectMotor.Refresh();
			}
		}

		#endregion

		/// <summary>
		/// The view model is whatever DataContext holds, so this cast fails if the DataContext is
		/// of another type.
		/// </summary>
		private CalculatorViewModel Calc
		{
			get { return (CalculatorViewModel)DataContext; }
		}

		/// <summary>
		/// Handlers on the view model are attached here rather than in the constructor. The size
		/// handler is attached after the first UpdateGraph has set min_value and max_value.
		/// </summary>
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			Startup.CloseSplashScreen();

			Calc.Task.PropertyChanged += new PropertyChangedEventHandler(Task_PropertyChanged);
			Calc.PropertyChanged += new PropertyChangedEventHandler(Calc_PropertyChanged);

			scroller.ScrollChanged += new ScrollChangedEventHandler(scroller_ScrollChanged);

			UpdateShadows();
			UpdateGraph();

			plotter.SizeChanged += new SizeChangedEventHandler(plotter_SizeChanged);
		}

		/// <summary>
		/// Y range of the most recently drawn data, written by UpdateGraph and read by
		/// EnsureSpaceForHeader. Both start at 0, which makes EnsureSpaceForHeader return until a
		/// range has been computed.
		/// </summary>
		private double min_value, max_value;

		/// <summary>
		/// Only a view that is still fitted gets new padding, so a view the user has panned or
		/// zoomed is left as it is.
		/// </summary>
		private void plotter_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (plotter.Viewport.IsFittedToView)
				EnsureSpaceForHeader();
		}

		private void scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			UpdateShadows();
		}

		/// <summary>
		/// Each shadow fades in over the first 30 pixels of content beyond that edge. With
		/// ScrollableHeight 100 and VerticalOffset 12, the upper shadow gets 12/30 = 0.4 and the
		/// lower one min(88, 30)/30 = 1.
		/// </summary>
		private void UpdateShadows()
		{
			if (scroller.ComputedVerticalScrollBarVisibility == Visibility.Visible)
			{
				const double height = 30;

				upperShadow.Opacity = Math.Min(scroller.VerticalOffset, height) / height;

				double ds = scroller.ScrollableHeight - scroller.VerticalOffset;
				lowerShadow.Opacity = Math.Min(ds, height) / height;
			}
			else
			{
				upperShadow.Opacity = 0;
				lowerShadow.Opacity = 0;
			}
		}

		private void Calc_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ActiveLclResult")
			{
				UpdateGraph();
			}
		}

		/// <summary>
		/// Recalculation starts only when the flag turns true; a change to false is ignored.
		/// </summary>
		private void Task_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "NeedsRecalculation")
			{
				if (Calc.Task.NeedsRecalculation)
					Calc.TriggerCalculation();
			}
		}

		private void UpdateGraph()
		{
			if (plotter == null)
				return;

			// Only the plot elements this method adds are collected, so axes and other plotter
			// children remain. Removal happens in a second loop so Children is not changed while
			// it is being enumerated.
			var removeNodes = new List<object>();
			foreach (var child in plotter.Children)
			{
				if (child is LineGraph || child is Segment || child is CustomMarker)
					removeNodes.Add(child);
			}
			foreach (var node in removeNodes)
				plotter.Children.Remove(node as IPlotterElement);

			// With no result, empty series keep the legend entries and the view is fitted.
			// min_value and max_value keep their previous values in this case.
			LclResults res = Calc.ActiveLclResult;
			if (res == null)
			{
				InsertEmptyData();
				plotter.FitToView();
				return;
			}

			EnumerableDataSource<double> ds_x = res.R_Time.AsXDataSource();

			// The range starts at -1..1, so it always contains zero and is never empty. Each
			// visible series widens it: a speed series from -3 to 80 makes it -3..80.
			max_value = 1;
			min_value = -1;
			// The speed array's length alone decides whether any real series is drawn or only
			// empty placeholders.
			if (res.R_Speed.Length > 0)
			{
				if (ShowSpeed)
				{
					plotter.AddLineGraph(ds_x.Join(res.R_Speed.AsYDataSource()), Colors.Blue, 1, GraphName("Graph_Speed", MSystem.MetersPerSecondDimension));
					max_value = Math.Max(max_value, res.R_Speed.Max());
					min_value = Math.Min(min_value, res.R_Speed.Min());
				}
				if (ShowThrust)
				{
					plotter.AddLineGraph(ds_x.Join(res.R_Thrust.AsYDataSource()), Colors.Green, 1, GraphName("Graph_Thrust", MSystem.NewtonsDimension));
					max_value = Math.Max(max_value, res.R_Thrust.Max());
					min_value = Math.Min(min_value, res.R_Thrust.Min());
				}
				if (ShowForce)
				{
					plotter.AddLineGraph(ds_x.Join(res.R_Force.AsYDataSource()), Colors.Orange, 1, GraphName("Graph_Force", MSystem.NewtonsDimension));
					max_value = Math.Max(max_value, res.R_Force.Max());
					min_value = Math.Min(min_value, res.R_Force.Min());
				}
				if (ShowAcceleration)
				{
					plotter.AddLineGraph(ds_x.Join(res.R_Acceleration.AsYDataSource()), Colors.Red, 1, GraphName("Graph_Acceleration", MSystem.AccelerationDimension));
					max_value = Math.Max(max_value, res.R_Acceleration.Max());
					min_value = Math.Min(min_value, res.R_Acceleration.Min());
				}
				if (ShowHeight)
				{
					plotter.AddLineGraph(ds_x.Join(res.R_Height.AsYDataSource()), Colors.Black, 1, GraphName("Graph_Height", MSystem.MetersDimension));
					max_value = Math.Max(max_value, res.R_Height.Max());
					min_value = Math.Min(min_value, res.R_Height.Min());
				}
			}
			else
				InsertEmptyData();

			if (ShowDelays)
			{
				// Delay, recovery and burnout markers are drawn only when the burnout time is
				// positive.
				if (Calc.BurnoutTime > 0)
				{
					double burnoutTime = Calc.BurnoutTime;
					double recTime = Calc.MaxAltitudeTime;

					int delayIndex = 0;
					int delayCount = Calc.Delays.Count;

					foreach (DelayItem d in Calc.Delays)
					{
						Segment delaySegment = new Segment(new Point(d.Time, min_value), new Point(d.Time, max_value));
						delaySegment.StrokeThickness = 1;
						delaySegment.Stroke = Brushes.MediumBlue;
						delaySegment.StrokeDashArray = new DoubleCollection() {2};
						plotter.Children.Add(delaySegment);

						// Labels are stacked at heights spread over 0..max_value so they do not
						// overlap. With 3 delays and max_value 90 they sit at 0, 30 and 60. The
						// delay is shown rounded to a whole number.
						var delayMarker = new CustomMarker(new Point(d.Time, delayIndex * max_value / delayCount), String.Format("{0}:{1:0.}", d.Motor.Name, d.Delay), Brushes.Black, Brushes.MediumBlue);
						plotter.Children.Add(delayMarker);

						delayIndex++;
					}

					// The recovery line is shown only when the peak is above the ramp height. Its
					// label is the time from burnout to peak, so burnout 1.5 and peak time 6.25
					// give "+4.75".
					if (Calc.MaxAltitude > Calc.Task.Settings.RampHeight)
					{
						Segment recSegment = new Segment(new Point(recTime, min_value), new Point(recTime, max_value));
						recSegment.StrokeThickness = 1;
						recSegment.Stroke = Brushes.Magenta;
						recSegment.StrokeDashArray = new DoubleCollection() {2};
						plotter.Children.Add(recSegment);

						var recMarker = new CustomMarker(new Point(recTime, min_value), String.Format("{0}:+{1:0.00}", Translate("Result_Recovery"), recTime - burnoutTime), Brushes.Black, Brushes.Magenta);
						plotter.Children.Add(recMarker);
					}

					// The burnout line reaches one data unit below min_value, while the other
					// lines start at min_value.
					Segment burnoutSegment = new Segment(new Point(burnoutTime, min_value - 1), new Point(burnoutTime, max_value));
					burnoutSegment.StrokeThickness = 1;
					burnoutSegment.Stroke = Brushes.Magenta;
					burnoutSegment.StrokeDashArray = new DoubleCollection() {2};
					plotter.Children.Add(burnoutSegment);

					var burnoutMarker = new CustomMarker(new Point(burnoutTime, min_value), String.Format("{0}:{1:0.00}", Translate("Result_Burnout"), burnoutTime), Brushes.Black, Brushes.Magenta);
					plotter.Children.Add(burnoutMarker);
				}
			}

			// The padding restriction is set before FitToView so the fit includes the header
			// space.
			EnsureSpaceForHeader();
			plotter.FitToView();

			UpdateLegendVisualSettings();
		}

		/// <summary>
		/// Pads the Y range by 50 pixels' worth of data units on each side. With range -1..100 and
		/// a plot height of 505, one pixel is 0.2 units, the border is 10, and the range becomes
		/// -11..110. The restriction object is replaced each time.
		/// </summary>
		private void EnsureSpaceForHeader()
		{
			// Returns early when no range has been computed, so no inverted or empty range is
			// set; a computed range spans at least -1 to 1.
			if (max_value <= min_value)
				return;

			var delta = max_value - min_value;
			var height = plotter.ActualHeight;

			var dps = delta / height;
			var border = 50 * dps;

			ViewportAxesRangeRestriction restr = new ViewportAxesRangeRestriction();
			restr.YRange = new DisplayRange(min_value - border, max_value + border);

			plotter.Viewport.Restrictions.Clear();
			plotter.Viewport.Restrictions.Add(restr);

			// YRange is cleared at Background priority, after work queued at higher priority such
			// as the fit that follows. The restriction then stays in the list with no range, so it
			// no longer limits the view.
			Dispatcher.BeginInvoke(
				new Action(
					() =>
					{
						restr.YRange = null;
					}
				), System.Windows.Threading.DispatcherPriority.Background);
		}

		private void UpdateLegendVisualSettings()
		{
			// The legend appears only when it is enabled and at least one series is visible. It is
			// anchored 5 pixels from the bottom right; NaN clears the left and top offsets.
			plotter.LegendVisible = ShowLegend && (ShowSpeed || ShowThrust || ShowForce || ShowAcceleration || ShowHeight);
			plotter.Legend.LegendLeft = Double.NaN;
			plotter.Legend.LegendRight = 5;
			plotter.Legend.LegendTop = double.NaN;
			plotter.Legend.LegendBottom = 5;
		}

		/// <summary>
		/// Gives the translated series name followed by its unit in parentheses, used as the legend
		/// entry.
		/// </summary>
		private string GraphName(String key, String dimension)
		{
			return Translate(key) + " (" + dimension + ")";
		}

		/// <summary>
		/// Empty point arrays give each enabled series a legend entry without drawing any data.
		/// </summary>
		private void InsertEmptyData()
		{
			Point[] data = new Point[0];
			if (ShowSpeed)
				plotter.AddLineGraph(data.AsDataSource(), Colors.Blue, 1, GraphName("Graph_Speed", MSystem.MetersPerSecondDimension));
			if (ShowThrust)
				plotter.AddLineGraph(data.AsDataSource(), Colors.Green, 1, GraphName("Graph_Thrust", MSystem.NewtonsDimension));
			if (ShowForce)
				plotter.AddLineGraph(data.AsDataSource(), Colors.Orange, 1, GraphName("Graph_Force", MSystem.NewtonsDimension));
			if (ShowAcceleration)
				plotter.AddLineGraph(data.AsDataSource(), Colors.Red, 1, GraphName("Graph_Acceleration", MSystem.AccelerationDimension));
			if (ShowHeight)
				plotter.AddLineGraph(data.AsDataSource(), Colors.Black, 1, GraphName("Graph_Height", MSystem.MetersDimension));
			UpdateLegendVisualSettings();
		}

		private String Translate(String key)
		{
			return TranslationManager.CodeBehindTranslate(key);
		}

		private void plotter_MouseMove(object sender, MouseEventArgs e)
		{
			// The position is taken relative to the plotter, which includes the vertical axis, so
			// the axis width is subtracted before converting to data coordinates.
			Point p = e.GetPosition(plotter);
			p.X -= verticalAxis.ActualWidth;

			CoordinateTransform ct = plotter.Viewport.Transform;
			Point t = p.ScreenToData(ct);

			String msg = string.Empty;
			LclResults res = Calc.ActiveLclResult;
			// The status bar text stays empty when there is no result or no samples, or when the
			// cursor lies before 0 or after the last sample time.
			if (res != null)
				if (res.R_Time != null)
					if (res.R_Time.Count() > 0)
						if (t.X >= 0 && t.X <= res.R_Time.Last())
						{
							// Finds the first sample whose time is after the cursor, or the last
							// sample when the cursor is on it. That index selects the height and
							// speed values shown in the status bar.
							int idx = 0;
							foreach (double v in res.R_Time)
							{
								if (v > t.X)
									break;
								idx++;
							}
							// The loop stops at the count when the cursor is at or past the last
							// sample, so the index is clamped to the final element. With times 0,
							// 0.1, 0.2, a cursor at 0.25 gives 3, which is clamped to 2.
							idx = Math.Min(idx, res.R_Time.Count() - 1);
							// Placeholders 4 to 6 are translated labels. The fourth value is the
							// speed converted back through MetersPerSecondUnits, multiplied by 3.6
							// and divided by KilometersPerHourUnits to show it in that unit.
							msg = String.Format("{4}: {0}, {5}: {1}; {6}: {2}, {3}",
								ToString(t.X, MSystem.SecondsDimension),
								ToString(res.R_Height[idx], MSystem.MetersDimension),
								ToString(res.R_Speed[idx], MSystem.MetersPerSecondDimension),
								ToString(res.R_Speed[idx] * MSystem.MetersPerSecondUnits * 3.6 / MSystem.KilometersPerHourUnits, MSystem.KilometersPerHourDimension),
								Translate("Status_Time"), Translate("Status_Height"), Translate("Status_Speed")
							);
						}
			status.Content = msg;
		}

		/// <summary>
		/// Shows at most two decimals using the current UI language's culture, so 3.14159 is
		/// written 3.14 in en-US and 3,14 in de-DE, followed by the unit.
		/// </summary>
		private String ToString(double value, String dimension)
		{
			return string.Format(LocalizationManager.TranslationManager.Instance.CurrentLanguage, "{0:0.##} {1}", value, dimension);
		}

		private void QUADATORWebsite_Click(object sender, RoutedEventArgs e)
		{
			// Opens the address with the shell's default handler.
			System.Diagnostics.Process.Start("http://rocketclub.example");
		}

		private void About_Click(object sender, RoutedEventArgs e)
		{
			// Like the other dialogs, the About window is modal and owned by this window.
			AboutWindow aboutDialog = new AboutWindow();
			aboutDialog.Owner = this;
			aboutDialog.ShowDialog();
		}
	}
}
