/*
 * Holds the five numeric simulation settings of a task and keeps them in step with the
 * application's persisted defaults. Each setter raises a change notification and marks the task
 * for recalculation. The constructor loads the stored defaults, and SaveAsDefaults writes the
 * current values back.
 */
using System.Windows;
using RocketSketch.Properties;

namespace RocketSketch.ViewModel
{
    /// <summary>
    /// ViewModel of the settings of a rocket design task.
    /// </summary>
    public class SimulationSettingsViewModel : ChangesTreeViewModel
    {
        public double RampHeight { 
            get { return ramp_height; }
            set { ramp_height = value; NotifyPropertyChanged("RampHeight"); NeedsRecalculation = true; } 
        }
        public double RampForce 
        {
            get { return ramp_force; }
            set { ramp_force = value; NotifyPropertyChanged("RampForce"); NeedsRecalculation = true; }
        }
        public double Gravity
        {
            get { return gravity; }
            set { gravity = value; NotifyPropertyChanged("Gravity"); NeedsRecalculation = true; }
        }
        public double AirDensity
        {
            get { return air_density; }
            set { air_density = value; NotifyPropertyChanged("AirDensity"); NeedsRecalculation = true; }
        }
        public double Resolution
        {
            get { return resolution; }
            set { resolution = value; NotifyPropertyChanged("Resolution"); NeedsRecalculation = true; }
        }

        private double resolution;
        private double air_density;
        private double gravity;
        private double ramp_height;
        private double ramp_force;

        /// <summary>
        /// The constructor writes the fields directly, so loading the defaults raises no
        /// notifications and sets no recalculation flag.
        /// </summary>
        public SimulationSettingsViewModel() 
        {
            resolution = Settings.Default.Resolution;
            air_density = Settings.Default.AirDensity;
            gravity = Settings.Default.Gravity;
            ramp_height = Settings.Default.RampHeight;
            ramp_force = Settings.Default.RampForce;            
        }

        /// <summary>
        /// The current values become the defaults for new tasks; Save persists them to the user
        /// settings store.
        /// </summary>
        public void SaveAsDefaults()
        {
            Settings.Default.Resolution = resolution;
            Settings.Default.AirDensity = air_density;
            Settings.Default.Gravity = gravity;
            Settings.Default.RampHeight = ramp_height;
            Settings.Default.RampForce = ramp_force;
            Settings.Default.Save();
        }

        /// <summary>
        /// Lets bindings re-read all five values without touching NeedsRecalculation.
        /// </summary>
        public void NotifyAllNumericals()
        {
            NotifyPropertyChanged("RampHeight");
            NotifyPropertyChanged("RampForce");
            NotifyPropertyChanged("Gravity");
            NotifyPropertyChanged("AirDensity");
            NotifyPropertyChanged("Resolution");
        }
    }
}
