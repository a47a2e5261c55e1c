/*
 * Holds one program-wide choice between metric and imperial units. For each kind of quantity it
 * publishes a display label and a numeric factor that views can bind to. Setting IsMetric,
 * directly or through the two commands, runs Update, which rewrites every factor and label pair
 * and raises a change notification for each, then announces IsMetric itself. Labels are stored
 * strings fetched by translation key, so they only change when Update runs. Until then, labels are
 * the literal defaults declared beside each field and every factor is 1.
 */
using System.Windows.Input;

namespace RocketSketch.ViewModel
{
    public class MeasurementSystem : BaseViewModel
    {
        // singleton for getting measurement system
        private static MeasurementSystem system = new MeasurementSystem();

        /// <summary>
        /// Private, so Instance is the only way to reach the single object created with the class.
        /// </summary>
        private MeasurementSystem()
        {            
        }

        public static MeasurementSystem Instance
        {
            get { return system; }
        }

        bool is_metric = true;
        public bool IsMetric
        { 
            get
            {
                return is_metric;
            }
            set
            {
                // Setting the same value again does nothing, so neither Update nor any
                // notification runs.
                if (is_metric != value)
                {
                    is_metric = value;
                    // Update runs before the IsMetric notification, so listeners reacting to
                    // IsMetric already see the new factors and labels.
                    Update();
                    NotifyPropertyChanged("IsMetric");
                }
            }
        }

        public ICommand SetMetricCommand
        {
            get
            {
                // A new RelayCommand is built on every read. It ignores its parameter and sets
                // IsMetric, which does nothing if metric is already selected.
                return new RelayCommand(n =>
                    {
                        IsMetric = true;
                    });
            }
        }

        public ICommand SetImperialCommand
        {
            get
            {
                return new RelayCommand(n =>
                {
                    IsMetric = false;
                });
            }
        }

        /// <summary>
        /// Each quantity has a label string and a factor, and their setters notify on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        string meters_dimension = "m";
        public string MetersDimension { get { return meters_dimension; } set { meters_dimension = value; NotifyPropertyChanged("MetersDimension"); } }
        double meters_units = 1;
        public double MetersUnits { get { return meters_units; } set { meters_units = value; NotifyPropertyChanged("MetersUnits"); } }

        string millimeters_dimension = "mm";
        public string MillimetersDimension{ get { return millimeters_dimension; } set { millimeters_dimension = value; NotifyPropertyChanged("MillimetersDimension"); } }
        double millimeters_units = 1;
        public double MillimetersUnits {get { return millimeters_units; } set { millimeters_units = value; NotifyPropertyChanged("MillimetersUnits"); } }

        string square_millimeters_dimension = "mm";
        public string SquareMillimetersDimension { get { return square_millimeters_dimension; } set { square_millimeters_dimension = value; NotifyPropertyChanged("SquareMillimetersDimension"); } }
        double square_millimeters_units = 1;
        public double SquareMillimetersUnits { get { return square_millimeters_units; } set { square_millimeters_units = value; NotifyPropertyChanged("SquareMillimetersUnits"); } }

        string gramms_dimension = "gr";
        public string GrammsDimension { get { return gramms_dimension; } set { gramms_dimension = value; NotifyPropertyChanged("GrammsDimension"); } }
        double gramms_units = 1;
        public double GrammsUnits { get { return gramms_units; } set { gramms_units = value; NotifyPropertyChanged("GrammsUnits"); } }

        string meters_per_second_dimension = "m/sec";
        public string MetersPerSecondDimension { get { return meters_per_second_dimension; } set { meters_per_second_dimension = value; NotifyPropertyChanged("MetersPerSecondDimension"); } }
        double meters_per_second_units = 1;
        public double MetersPerSecondUnits { get { return meters_per_second_units; } set { meters_per_second_units = value; NotifyPropertyChanged("MetersPerSecondUnits"); } }

        string kilometers_per_hour_dimension = "km/h";
        public string KilometersPerHourDimension { get { return kilometers_per_hour_dimension; } set { kilometers_per_hour_dimension = value; NotifyPropertyChanged("KilometersPerHourDimension"); } }
        double kilometers_per_hour_units = 1;
        public double KilometersPerHourUnits { get { return kilometers_per_hour_units; } set { kilometers_per_hour_units = value; NotifyPropertyChanged("KilometersPerHourUnits"); } }

        string newtons_dimension = "N";
        public string NewtonsDimension { get { return newtons_dimension; } set { newtons_dimension = value; NotifyPropertyChanged("NewtonsDimension"); } }
        double newtons_units = 1;
        public double NewtonsUnits { get { return newtons_units; } set { newtons_units = value; NotifyPropertyChanged("NewtonsUnits"); } }
    
        string acceleration_dimension = "m/s^2";
        public string AccelerationDimension { get { return acceleration_dimension; } set { acceleration_dimension = value; NotifyPropertyChanged("AccelerationDimension"); } }
        double acceleration_units = 1;
        public double AccelerationUnits { get { return acceleration_units; } set { acceleration_units = value; NotifyPropertyChanged("AccelerationUnits"); } }

        string impulse_dimension = "N*s";
        public string ImpulseDimension { get { return impulse_dimension; } set { impulse_dimension = value; NotifyPropertyChanged("ImpulseDimension"); } }
        double impulse_units = 1;
        public double ImpulseUnits { get { return impulse_units; } set { impulse_units = value; NotifyPropertyChanged("ImpulseUnits"); } }
    
        string density_dimension = "kg/m^3";
        public string DensityDimension { get { return density_dimension; } set { density_dimension = value; NotifyPropertyChanged("DensityDimension"); } }
        double density_units = 1;
        public double DensityUnits { get { return density_units; } set { density_units = value; NotifyPropertyChanged("DensityUnits"); } }
   
        string seconds_dimension = "sec";
        public string SecondsDimension { get { return seconds_dimension; } set { seconds_dimension = value; NotifyPropertyChanged("SecondsDimension"); } }
        double seconds_units = 1;
        public double SecondsUnits { get { return seconds_units; } set { seconds_units = value; NotifyPropertyChanged("SecondsUnits"); } }

        private string Translate(string key)
        {
            return LocalizationManager.TranslationManager.CodeBehindTranslate(key);
        }

        /// <summary>
        /// Public, so callers can rerun it to fetch the translated labels again without switching
        /// systems.
        /// </summary>
        public void Update()
        {
            // In metric mode every factor is 1. In imperial mode each factor pairs with the
            // imperial label chosen on the line after it.
            bool metric = IsMetric;

            // Each pair sets its factor before its label, and each setter notifies on its own, so
            // a listener can briefly see a new factor beside the old label.
            MetersUnits = metric ? 1 : 0.3048;
            MetersDimension = Translate(metric ? "dimension_Meters" : "dimension_Feets");

            MillimetersUnits = metric ? 1 : 25.4;
            MillimetersDimension = Translate(metric ? "dimension_Millimeters" : "dimension_Inches");

            // 645.16 is the inch factor squared: 25.4 × 25.4.
            SquareMillimetersUnits = metric ? 1 : 645.16;
            SquareMillimetersDimension = Translate(metric ? "dimension_SquareMillimeters" : "dimension_SquareInches");

            GrammsUnits = metric ? 1 : 28.35;
            GrammsDimension = Translate(metric ? "dimension_Gramms" : "dimension_Ounces");

            // Length, speed and acceleration share 0.3048, because only the length part of each
            // unit changes to feet.
            MetersPerSecondUnits = metric ? 1 : 0.3048;
            MetersPerSecondDimension = Translate(metric ? "dimension_MeterPerSecond" : "dimension_FeetPerSecond");

            KilometersPerHourUnits = metric ? 1 : 1.60934;
            KilometersPerHourDimension = Translate(metric ? "dimension_KilometersPerHour" : "dimension_MilePerHour");

            // Force and impulse share one factor because the impulse unit only adds seconds, which
            // stay unscaled.
            NewtonsUnits = metric ? 1 : 4.44822162825;
            NewtonsDimension = Translate(metric ? "dimension_Newtons" : "dimension_Pounds");

            AccelerationUnits = metric ? 1 : 0.3048;
            AccelerationDimension = Translate(metric ? "dimension_MetersPerSquareSecond" : "dimension_FeetsPerSquareSecond");

            ImpulseUnits = metric ? 1 : 4.44822162825;
            ImpulseDimension = Translate(metric ? "dimension_NewtonSecond" : "dimension_PoundSecons");

            DensityUnits = metric ? 1 : 16.018463;
            DensityDimension = Translate(metric ? "dimension_KgPerCubeMeters" : "dimension_PoundsPerCubeMeters");

            // Time has no imperial variant: its factor stays 1 and its label is translated in both
            // modes.
            SecondsUnits = 1;
            SecondsDimension = Translate("dimension_Seconds");
        }
    }
}
