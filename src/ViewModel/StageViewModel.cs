/*
 * View model for one rocket stage. It holds weight, diameter, area and delay values, and assigning
 * any of them flags the stage for recalculation. Each stage gets a display color picked at random,
 * avoiding the color chosen just before. Motor mountings are kept in a collection and registered
 * as change-tree children, so their flags bubble up to the stage. Task links the stage to its
 * TaskViewModel, and the Delete and Move commands are assigned from outside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace RocketSketch.ViewModel
{
    public class StageViewModel : ChangesTreeViewModel
    {
        #region Randomized Colors

        /// <summary>
        /// Static, so the generator and the last chosen color are shared by all stages.
        /// </summary>
        private static readonly Random color_randomizer = new Random();
        private static int last_color = 0;

        private static readonly Color[] colors = new Color[] {
            Colors.LightSeaGreen, Colors.MediumSpringGreen, Colors.Lavender,
            Colors.Green, Colors.LightBlue, Colors.Beige,
            Colors.Cornsilk, Colors.Orange, Colors.Olive
        };

        /// <summary>
        /// Redraws until the index differs from the previous pick. Because last_color starts at 0,
        /// the first stage created never gets LightSeaGreen.
        /// </summary>
        private Color RandomColor()
        {
            int next;
            do
            {
                next = color_randomizer.Next(colors.Count());
            } while (next == last_color);
            last_color = next;

            return colors[last_color];
        }

        #endregion

        #region Regular Properties and Fields

        private int index;

        public int Index
        {
            get { return index; }
            // HasDelay depends on the index, so it is notified too: index 0 has no delay, and
            // every later index has one.
            set
            {
                index = value;
                this.NotifyPropertyChanged("Index");
                this.NotifyPropertyChanged("HasDelay");
            }
        }

        private Color color;

        public Color Color
        {
            get { return this.color; }
            set
            {
                this.color = value;
                this.NotifyPropertyChanged("Color");
            }
        }

        public bool HasDelay
        {
            get { return index > 0; }
        }

        private double weight;

        public double Weight
        {
            get { return weight; }
            set
            {
                weight = value;
                this.NotifyPropertyChanged("Weight");
                // Any assignment, even of the same value, flags recalculation, which through the
                // base class also sets IsChanged.
                this.NeedsRecalculation = true;
            }
        }

        private double diameter;

        public double Diameter
        {
            get { return diameter; }
            set
            {
                diameter = value;
                this.NotifyPropertyChanged("Diameter");
                this.NeedsRecalculation = true;
            }
        }

        private double area;

        public double Area
        {
            get { return area; }
            set
            {
                area = value;
                this.NotifyPropertyChanged("Area");
                this.NeedsRecalculation = true;
            }
        }

        private double delay;

        public double Delay
        {
            get { return delay; }
            set
            {
                delay = value;
                this.NotifyPropertyChanged("Delay");
                this.NeedsRecalculation = true;
            }
        }

        #endregion

        #region Motors Management

        /// <summary>
        /// Exposed as IEnumerable, while the ObservableCollection raises collection-change
        /// notifications for bound views.
        /// </summary>
        private ObservableCollection<MotorMountingViewModel> motors = new ObservableCollection<MotorMountingViewModel>();

        public IEnumerable<MotorMountingViewModel> Motors { get { return motors; } }

        public StageViewModel()
        {
            // Assigned to the field directly, since nothing is bound yet during construction.
            this.color = RandomColor();
        }

        public ICommand AddMotorCommand
        {
            get
            {
                return new RelayCommand(n => AddMotor(true));
            }
        }

        public void AddMotor(bool selectType)
        {
            var node = new MotorMountingViewModel();
            node.Stage = this;
            motors.Add(node);
            this.AddChild(node);
            // With type selection asked for and a task attached, the new mounting selects its
            // motor type; otherwise the stage is only flagged for recalculation.
            if (selectType && this.Task != null)
            {
                node.SelectMotorType();
            }
            else
            {
                this.NeedsRecalculation = true;
            }
        }

        public void DeleteMounting(MotorMountingViewModel mounting)
        {
            motors.Remove(mounting);
            // RemoveChild unsubscribes the stage from the mounting's notifications before the link
            // back to the stage is cleared.
            this.RemoveChild(mounting);
            mounting.Stage = null;
            this.NeedsRecalculation = true;
        }

        /// <summary>
        /// Attaches an existing mounting without type selection and always flags recalculation.
        /// </summary>
        public void AddMotor(MotorMountingViewModel mounting)
        {
            mounting.Stage = this;
            motors.Add(mounting);
            this.AddChild(mounting);
            this.NeedsRecalculation = true;
        }

        #endregion

        #region Commands and Actions

        public ICommand DeleteCommand { get; set; }

        public ICommand MoveUpCommand { get; set; }

        public ICommand MoveDownCommand { get; set; }

        public TaskViewModel Task { get; set; }

        /// <summary>
        /// Refreshes bindings of the four values without flagging recalculation, unlike their
        /// setters.
        /// </summary>
        public void NotifyAllNumericals()
        {
            this.NotifyPropertyChanged("Weight");
            this.NotifyPropertyChanged("Diameter");
            this.NotifyPropertyChanged("Area");
            this.NotifyPropertyChanged("Delay");
        }
        #endregion
    }
}
