/*
 * Runs a flight simulation in a native calculation library and turns its output into display
 * values for the calculator view. A request starts or restarts a half-second timer. When the timer
 * ticks while the background worker is idle, the task's parameters are copied into the library on
 * the UI thread, and the worker then runs the calculation and reads back the result arrays. On
 * completion the arrays are scanned for peak altitude and ramp-exit speed, delay timings are built
 * for the first stage's motors, and the summary lines are rebuilt.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using LocalizationManager;
using System.Windows.Input;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using RocketSketch.Data;


namespace RocketSketch.ViewModel
{
    /// <summary>
    /// Time series from one calculation. All six arrays have the same length, one entry per sample.
    /// Height, speed, acceleration, thrust and force are divided by the unit factors when the
    /// measurement system is not metric.
    /// </summary>
    public class LclResults
    {
        public double[] R_Time { get; set; }
        public double[] R_Height { get; set; }
        public double[] R_Speed { get; set; }
        public double[] R_Acceleration { get; set; }
        public double[] R_Thrust { get; set; }
        public double[] R_Force { get; set; }
    }

    /// <summary>
    /// One line of the calculator summary. Warnings are marked by their translated name; IsError is
    /// never set to true in this code.
    /// </summary>
    public class ResultItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsError { get; set; }

        public ResultItem() 
        {
            IsError = false;
        }
    }

    /// <summary>
    /// Item of Delays, i.e. a possible delay plus associated information
    /// </summary>
    public class DelayItem
    {
        public Motor Motor { get; set; }
        public double Delay { get; set; }
        /// <summary>
        /// Seconds from launch at which this delay ends: the delay plus the first stage's burn
        /// start plus the motor's burnout time.
        /// </summary>
        public double Time { get; set; }
        /// <summary>
        /// Gap in seconds between Time and the time of peak altitude. A smaller value means the
        /// delay ends closer to the peak.
        /// </summary>
        public double AbsBestDelay { get; set; }
    }

    public class CalculatorViewModel : BaseViewModel
    {
        /// <summary>
        /// Debounces calculation requests. It is restarted by every TriggerCalculation and stopped
        /// only once the worker is free.
        /// </summary>
        private DispatcherTimer timer;
        private BackgroundWorker backgroundWorker;
        private ObservableCollection<ResultItem> results = new ObservableCollection<ResultItem>();

        /// <summary>
        /// Replaced only in RunWorkerCompleted, so it keeps the last finished result while a new
        /// one is computed.
        /// </summary>
        private LclResults active_lcl_result;
        /// <summary>
        /// Written on the worker thread and read in RunWorkerCompleted; it is null when the
        /// calculation threw.
        /// </summary>
        private LclResults new_lcl_result;
        private TaskViewModel task;
        private double max_altitude;
        private double max_altitude_time;
        private double burnout_time;
        private bool is_calculating;

        /// <summary>
        /// The library takes no handle and holds the parameters between calls. Calls must therefore
        /// go lcl_Clear, then the setters, then lcl_Calculate, then the getters, with each buffer
        /// sized by lcl_NumResultValues.
        /// </summary>
        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_Clear();

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_SetValue(int value_type, double value);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_SetStageData(int stage, double weight, double area, double diameter, double delay);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_AddMotorData(int i_stage, int count, double body_weight, double propellant_weight, int num_curve_points, double[] values, double[] times);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_SetMotorsJson(string filename);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public int lcl_Calculate();

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public int lcl_NumResultValues();

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_GetTimeValues(double[] buffer);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_GetHightValues(double[] buffer);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_GetSpeedValues(double[] buffer);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_GetAccelerationValues(double[] buffer);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_GetThrustValues(double[] buffer);

        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public void lcl_GetForceValues(double[] buffer);

        /// <summary>
        /// Get time after which the next stage may ignite.
        /// Should be called after calculation was completed.
        /// </summary>
        /// <param name="iStage">Stage id</param>
        /// <returns>Time after which the next stage may ignite.</returns>
        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public double lcl_StartBurnTime(int iStage);

        /// <summary>
        /// Returns the burnout time of the current stage, i.e. how long 
        /// it takes between remaining thrust vector becomes zero. Can be 
        /// used to tell how long it takes between ignition of a stage and 
        /// end of the burn.
        /// </summary>
        /// <param name="iStage">Stage id</param>
        /// <returns>Burn-out time.</returns>
        [DllImport("CalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern public double lcl_EndBurnTime(int iStage);

        /// <summary>
        /// Result of the last non-cancelled recalulation (drawn in the 
        /// graph and written to file upon export)
        /// </summary>
        public LclResults ActiveLclResult
        {
            get { return active_lcl_result; }
            set { active_lcl_result = value; NotifyPropertyChanged("ActiveLclResult"); }
        }
        /// <summary>
        /// The task to calculate for.
        /// </summary>
        public TaskViewModel Task
        {
            get { return task; }
            set { task = value; NotifyPropertyChanged("Task"); }
        }
        /// <summary>
        /// A list of written statements, one of which is shown in the
        /// textbox on the left side of the calculator.
        /// </summary>
        public IEnumerable<ResultItem> ResultItems
        {
            get { return results; }
        }
        /// <summary>
        /// Whether a recalculation is currently going on
        /// </summary>
        public bool IsCalculating
        {
            get { return is_calculating; }
            set { is_calculating = value; NotifyPropertyChanged("IsCalculating"); }
        }
        /// <summary>
        /// Maxmium altitude of the rocket launch.
        /// </summary>
        public double MaxAltitude
        {
            get { return max_altitude; }
            set { max_altitude = value; NotifyPropertyChanged("MaxAltitude"); }
        }

        /// <summary>
        /// Time after which the maximum altitude has been reached.
        /// </summary>
        public double MaxAltitudeTime
        {
            get { return max_altitude_time; }
            set { max_altitude_time = value; NotifyPropertyChanged("MaxAltitudeTime"); }
        }

        /// <summary>
        /// Time after which the first stage burned out and no thrust is 
        /// supplied by it anymore.
        /// </summary>
        public double BurnoutTime
        {
            get { return burnout_time; }
            set { burnout_time = value; NotifyPropertyChanged("BurnoutTime"); }
        }

        /// <summary>
        /// List of delays from the motors of the first stage used in this calculation
        /// </summary>
        public List<DelayItem> Delays { get; set; }

        /// <summary>
        /// Trigger a recalculation.
        /// </summary>
        public ICommand CalculateCommand { get { return new RelayCommand((n) => TriggerCalculation()); } }
        public ICommand ExportCSVCommand { get { return new RelayCommand((n) => ExportCSV()); } }

        public CalculatorViewModel()
            : base()
        {
            timer = new DispatcherTimer(DispatcherPriority.Normal);
            timer.Tick += timer_Tick;
            timer.Interval = TimeSpan.FromSeconds(0.5);

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            Task = new TaskViewModel();

            // Placeholder line shown until the first calculation completes.
            results.Add(new ResultItem() { Name = Translate("Calc_Warning"), Value = Translate("Calc_NoResults") });
        }

        private string Translate(string key)
        {
            return TranslationManager.CodeBehindTranslate(key);
        }

        /// <summary>
        /// (Re)calculate as specified by the aviable data.
        /// </summary>
        public void TriggerCalculation()
        {
            // Stopping before starting resets the interval. A burst of edits within half a second
            // therefore yields one calculation, half a second after the last edit.
            if (timer.IsEnabled)
                timer.Stop();

            timer.Start();
            // Set at once, so the busy state also covers the wait before the timer fires.
            IsCalculating = true;
        }

        /// <summary>
        /// Do calculation or run again after a timeout of 0,5s
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            // While a previous run is still busy, the timer keeps running and checks again every
            // half second. A pending request waits out the running calculation here instead of
            // being dropped.
            if (!backgroundWorker.IsBusy)
            {
                timer.Stop();
                StartRecalculatingThread();
            }
        }

        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started it, here the UI thread, so
            // the observable results can be changed directly.
            LclResults res = new_lcl_result;
            IsCalculating = false;
            results.Clear();

            if (res != null)
            {
                double? speed_at_ramp = null;
                double max_h = 0;
                int i_max_h = 0, iCnt, ii;

                // A single pass keeps the first index of the strictly greatest height, plus the
                // speed at the first sample that reaches the ramp height. If no sample reaches it,
                // speed_at_ramp stays null.
                for (iCnt = res.R_Height.Count(), ii = 0; ii < iCnt; ii++)
                {
                    if (res.R_Height[ii] > max_h)
                    {
                        max_h = res.R_Height[ii];
                        i_max_h = ii;
                    }

                    if (speed_at_ramp == null && res.R_Height[ii] >= Task.Settings.RampHeight / MSystem.MetersUnits)
                        speed_at_ramp = res.R_Speed[ii];
                }

                MaxAltitude = max_h * MeasurementSystem.Instance.MetersUnits;
                // Sample index times the resolution gives the peak time, assuming one sample per
                // resolution step. For example, index 62 at resolution 0.1 gives 6.2 s.
                MaxAltitudeTime = i_max_h * Task.Settings.Resolution;
                // Burnout is taken from stage 0; -1 marks a task with no stages.
                BurnoutTime = Task.Stages.Count() > 0 ? lcl_EndBurnTime(0) : -1;

                List<DelayItem> delays = new List<DelayItem>();
                double vmax;

                if (Task.Stages.Count() > 0)
                {
                    // Start of the first stage's burn as computed by the library. It shifts each
                    // delay's end time.
                    double burnStartTime = lcl_StartBurnTime(0);

                    foreach (MotorMountingViewModel mounting in Task.Stages.First().Motors)
                    {
                        if (mounting.Type != null && mounting.Type.Delays != null)
                            foreach (double delay in mounting.Type.Delays)
                            {
                                // For delay 5, burn start 0 and motor burnout 1.8, Time is 6.8.
                                // With peak time 6.2, AbsBestDelay is |6.8 − 6.2| = 0.6.
                                delays.Add(new DelayItem
                                {
                                    Motor = mounting.Type,
                                    Delay = delay,
                                    Time = delay + burnStartTime + mounting.Type.BurnoutTime,
                                    AbsBestDelay = Math.Abs(delay + burnStartTime + mounting.Type.BurnoutTime - MaxAltitudeTime)
                                });
                            }
                    }

                    // Sorted by end time, so the list runs from the earliest-ending delay to the
                    // latest.
                    delays = delays.OrderBy(i => i.Time).ToList();
                }

                Delays = delays;

                // Peak values are reported only when there is more than one sample.
                if (res.R_Speed.Count() > 1)
                {
                    vmax = res.R_Speed.Max();
                    // The speed is converted back to metres per second, times 3.6 gives km/h, then
                    // converted into the display unit. With both unit factors at 1, 20 m/s shows
                    // as 72 km/h.
                    results.Add(new ResultItem() { Name = Translate("Calc_MaxVelocity"), Value = ToString(vmax, MSystem.MetersPerSecondDimension) + ", " + ToString(vmax * MSystem.MetersPerSecondUnits * 3.6 / MSystem.KilometersPerHourUnits, MSystem.KilometersPerHourDimension) });
                    results.Add(new ResultItem() { Name = Translate("Calc_MaxAcceleration"), Value = ToString(res.R_Acceleration.Max(), MSystem.AccelerationDimension) });
                    results.Add(new ResultItem() { Name = Translate("Calc_MaxThrust"), Value = ToString(res.R_Thrust.Max(), MSystem.NewtonsDimension) });
                }

                // If the rocket never rose above the ramp, only a warning is shown. The warning
                // says whether the cause is an empty stage list or a rocket that stayed on the
                // ramp.
                if (MaxAltitude < Task.Settings.RampHeight)
                {
                    if (Task.Stages.Count() == 0)
                        results.Add(new ResultItem() { Name = Translate("Calc_Warning"), Value = Translate("Calc_NoStages") });
                    else
                        results.Add(new ResultItem() { Name = Translate("Calc_Warning"), Value = Translate("Calc_RocketStayedAtRamp") });
                }
                else
                {
                    results.Add(new ResultItem() { Name = Translate("Calc_LeftRampSpeed"), Value = ToString(speed_at_ramp.Value, MSystem.MetersPerSecondDimension) + ", " + ToString(speed_at_ramp.Value * MSystem.MetersPerSecondUnits * 3.6 / MSystem.KilometersPerHourUnits, MSystem.KilometersPerHourDimension) });
                    // The suggested delay is the time from burnout to peak. For example, peak at
                    // 6.2 s and burnout at 1.8 s gives 4.4 s.
                    results.Add(new ResultItem() { Name = Translate("Calc_BestDelay"), Value = ToString(MaxAltitudeTime - BurnoutTime, MSystem.SecondsDimension) });

                    // Adds an extra warning when the rocket leaves the ramp at less than 10 speed
                    // units.
                    if (speed_at_ramp < 10 && speed_at_ramp != null)
                        results.Add(new ResultItem() { Name = Translate("Calc_Warning"), Value = Translate("Calc_LowStartupSpeed") });
                }
            }
            else
                results.Add(new ResultItem() { Name = Translate("Calc_Warning"), Value = Translate("Calc_NoResults") });

            // Assigned last, even when null, so ExportCSV then shows its no-data message.
            ActiveLclResult = res;
        }

        private MeasurementSystem MSystem
        {
            get { return MeasurementSystem.Instance; }
        }

        /// <summary>
        /// Format a value with its dimension in the current language.
        /// </summary>
        private string ToString(double value, string dimension)
        {
            // The format "0.##" rounds to at most two decimals, using the current language's
            // separator. For example, 12.345 with dimension m/s gives "12.35 m/s" in an English
            // culture.
            return string.Format(Singleton<TranslationManager>.Instance.CurrentLanguage, "{0:0.##} {1}", value, dimension);
        }

        /// <summary>
        /// Run the calculation in a background thread.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any exception from the native call or the unit conversion leaves a null result,
            // which the completion handler reports as "no results".
            try
            {
                new_lcl_result = LclCalculate();
            }
            catch (Exception)
            {
                new_lcl_result = null;
            }
        }

        private void StartRecalculatingThread()
        {
            // Cleared before copying, so edits made while the worker runs set the flag again.
            Task.NeedsRecalculation = false;
            LclCopyParameters();
            backgroundWorker.RunWorkerAsync(Task);
        }

        /// <summary>
        /// Copy the Task parameters to the calculation library.
        /// </summary>
        public void LclCopyParameters()
        {
            // The library is cleared first, since all values, stages and motors are then sent
            // again from scratch.
            lcl_Clear();
            TaskViewModel task = Task;

            // Value type codes 0 to 5 are paired in this order with the drag value, air density,
            // gravity, resolution, ramp height and ramp force. The codes must match what the
            // library expects.
            lcl_SetValue(0, task.CWValue);
            lcl_SetValue(1, task.Settings.AirDensity);
            lcl_SetValue(2, task.Settings.Gravity);
            lcl_SetValue(3, task.Settings.Resolution);
            lcl_SetValue(4, task.Settings.RampHeight);
            lcl_SetValue(5, task.Settings.RampForce);

            // Stages are numbered from 0 in Task.Stages order. Stage 0 is the one queried later by
            // lcl_StartBurnTime and lcl_EndBurnTime.
            int i = 0;
            foreach (var stage in task.Stages)
            {
                lcl_SetStageData(i, stage.Weight, stage.Area, stage.Diameter, stage.Delay);

                // Mountings with a zero or negative count, no motor type, or no thrust curve are
                // skipped. The curve is sent as two parallel arrays, with thrust from the Y values
                // and times from the X values.
                foreach (MotorMountingViewModel mounting in stage.Motors)
                    if (mounting.Count > 0 && mounting.Type != null && mounting.Type.ThrustCurve != null)
                        lcl_AddMotorData(i, mounting.Count, mounting.Type.BodyWeight, mounting.Type.PropellantWeight,
                            mounting.Type.ThrustCurve.Count(), mounting.Type.ThrustCurve.Select(p => p.Y).ToArray(),
                            mounting.Type.ThrustCurve.Select(p => p.X).ToArray());

                ++i;
            }
        }

        /// <summary>
        /// Calculate arrays for the graphs anf the effective delay.
        /// </summary>
        public LclResults LclCalculate()
        {
            // The return value is ignored; the number of result values alone decides what is read
            // back.
            lcl_Calculate();

            LclResults res = new LclResults();

            int iNumValues = lcl_NumResultValues();

            res.R_Time = new double[iNumValues];
            res.R_Height = new double[iNumValues];
            res.R_Speed = new double[iNumValues];
            res.R_Acceleration = new double[iNumValues];
            res.R_Thrust = new double[iNumValues];
            res.R_Force = new double[iNumValues];

            // With zero values the arrays stay empty and none of the getters is called.
            if (iNumValues > 0)
            {
                lcl_GetTimeValues(res.R_Time);
                lcl_GetHightValues(res.R_Height);
                lcl_GetSpeedValues(res.R_Speed);
                lcl_GetAccelerationValues(res.R_Acceleration);
                lcl_GetThrustValues(res.R_Thrust);
                lcl_GetForceValues(res.R_Force);

                if (!MeasurementSystem.Instance.IsMetric)
                {
                    for (int i = 0; i < iNumValues; i++)
                    {
                        res.R_Height[i] = res.R_Height[i] / MeasurementSystem.Instance.MetersUnits;
                        res.R_Speed[i] = res.R_Speed[i] / MeasurementSystem.Instance.MetersPerSecondUnits;
                        res.R_Acceleration[i] = res.R_Acceleration[i] / MeasurementSystem.Instance.AccelerationUnits;
                        res.R_Thrust[i] = res.R_Thrust[i] / MeasurementSystem.Instance.NewtonsUnits;
                        res.R_Force[i] = res.R_Force[i] / MeasurementSystem.Instance.NewtonsUnits;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Save the calculated data to a file.
        /// </summary>
        private void ExportCSV()
        {
            // Also guards against an empty result, which LclCalculate returns when the library
            // produced no values.
            if (ActiveLclResult == null || ActiveLclResult.R_Height.Count() == 0)
            {
                MessageBox.Show(Translate("Export_NoData_Text"), Translate("Export_NoData_Caption"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            SaveFileDialog sfd = new SaveFileDialog();

            // The default file name is built from the long date string, with commas turned into
            // spaces.
            sfd.FileName = "Flight_" + DateTime.Now.ToLongDateString().Replace(",", " ");
            sfd.DefaultExt = ".csv";
            sfd.Filter = "csv documents (*.csv)|*.csv";

            bool? result = sfd.ShowDialog();

            if (result == true)
            {
                List<string> fileInput = new List<string>();

                // The file is separated by semicolons, and units are taken from the current
                // measurement system. The first column is the sample index, not the time.
                fileInput.Add(string.Format("step;height ({0});speed ({1});thrust ({2});acceleration ({3});force ({4});",
                    MeasurementSystem.Instance.MetersDimension, MeasurementSystem.Instance.MetersPerSecondDimension,
                    MeasurementSystem.Instance.NewtonsDimension, MeasurementSystem.Instance.AccelerationDimension,
                    MeasurementSystem.Instance.NewtonsDimension));

                // The column order here is height, speed, thrust, acceleration, force, which
                // differs from the order of the result arrays.
                for (int i = 0; i < ActiveLclResult.R_Time.Count(); i++)
                    fileInput.Add(string.Format("{0};{1};{2};{3};{4};{5}", i, ActiveLclResult.R_Height[i], ActiveLclResult.R_Speed[i], ActiveLclResult.R_Thrust[i], ActiveLclResult.R_Acceleration[i], ActiveLclResult.R_Force[i]));

                // Writes UTF-16 text and replaces any existing file at the chosen path.
                File.WriteAllLines(sfd.FileName, fileInput, Encoding.Unicode);
            }
        }
    }
}
