using System.Linq;
using RocketSketch.Data;
using System.Windows;
using System.Windows.Input;
using System;

namespace RocketSketch.ViewModel
{
    /// <summary>
    /// View model of a motor which is remembered by a stage.
    /// </summary>
    public class MotorMountingViewModel : ChangesTreeViewModel
    {
        /// <summary>
        /// Defaults to one motor. The setter does no range check, but the calculator skips
        /// mountings whose Count is zero or less.
        /// </summary>
        private int count = 1;

        /// <summary>
        /// The motor type
        /// </summary>
        public Motor Type
        {
            get { return type; }
            set 
            { 
                // Any change of type or count sets NeedsRecalculation, so the new mounting is
                // treated as needing a new simulation.
                type = value;
                NotifyPropertyChanged("Type");
                NeedsRecalculation = true;
            }
        }
        private Motor type;

        /// <summary>
        /// Number of the same motors in a stage
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                count = value;
                NotifyPropertyChanged("Count");
                NeedsRecalculation = true;
            }
        }

        /// <summary>
        /// Pointer to the stage of which this motor is a part
        /// </summary>
        public StageViewModel Stage { get; set; }

        /// <summary>
        /// Command for changing the motor type
        /// </summary>
        public ICommand SelectTypeCommand { get { return new RelayCommand((n) => SelectMotorType()); } }

        /// <summary>
        /// Command for deleting this motor from its parent stage.
        /// </summary>
        public ICommand DeleteCommand { get { return new RelayCommand((n) => Stage.DeleteMounting(this)); } }

        /// <summary>
        /// Changes the motor type
        /// </summary>
        public void SelectMotorType()
        {
            // Stage and its Task must be set before this command runs.
            Stage.Task.CallSelectMotorUI(this);
        }
    }
}
