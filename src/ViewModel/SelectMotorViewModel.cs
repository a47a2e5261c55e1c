/*
 * Backs the motor selection view. It lists the motors held by the shared MotorsDatabaseViewModel,
 * tracks the chosen motor, and carries OK and Cancel commands assigned from outside.
 */
using RocketSketch.Data;
using System.Collections.Generic;
using System.Windows.Input;

namespace RocketSketch.ViewModel
{
    public class SelectMotorViewModel : BaseViewModel
    {
        public System.Collections.IEnumerable Motors
        {
            get
            {
                return MotorsDatabaseViewModel.Instance.Motors;
            }
        }

        // called by view
        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        private Motor selectedMotor;
        public Motor SelectedMotor { get { return selectedMotor; } set { selectedMotor = value; NotifyPropertyChanged("SelectedMotor"); } }

        public SelectMotorViewModel()
        {       
        }

        /// <summary>
        /// Reloads the shared motor list, then announces Motors so bound views read it again.
        /// </summary>
        public void Refresh()
        {
            MotorsDatabaseViewModel.Instance.ReloadMotorsCommand.Execute(null);
            NotifyPropertyChanged("Motors");
        }
    }
}
