/*
 * Keeps one shared view model of the motor database, loaded from a Data folder under the current
 * working directory. It exposes the providers, all motors and a filtered, name-sorted view of
 * them. Instance loads the database on first access, and ReloadMotorsCommand rebuilds it. Each
 * rebuild destroys the old database, fills fresh collections, replaces the view and raises change
 * notifications so that bindings pick up the new objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Collections;
using RocketSketch.Data;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace RocketSketch.ViewModel
{
    /// <summary>
    /// Reaching the singleton through an instance method also triggers its first load.
    /// </summary>
    public class MotorsDatabaseViewModelGetter
    {
        public MotorsDatabaseViewModel GetDatabase()
        {
            return MotorsDatabaseViewModel.Instance;
        }
    }

    public class MotorsDatabaseViewModel : BaseViewModel
    {
        MotorDatabase database;
        ObservableCollection<MotorProvider> providers = new ObservableCollection<MotorProvider>();
        ObservableCollection<Motor> motors = new ObservableCollection<Motor>();
        string full_path;
        string search_filter = String.Empty;
        Regex search_regex;
        static MotorsDatabaseViewModel singleton = new MotorsDatabaseViewModel();
        ICollectionView matching_motors;

        public string FullPath
        {
            get { return full_path; }
        }

        public string SearchFilter
        {
            get
            {
                return search_filter;
            }
            set
            {
                search_filter = value;
                NotifyPropertyChanged("SearchFilter");

                // The text is used as a regular expression rather than as literal text, so "^F"
                // matches every name that starts with f or F.
                search_regex = new Regex(value, RegexOptions.IgnoreCase);
                if (matching_motors != null)
                {
                    matching_motors.Refresh();
                }
            }
        }

        private MotorsDatabaseViewModel()
        {
            // The path is fixed from the working directory at the moment of construction.
            full_path = Directory.GetCurrentDirectory() + @"\Data";
        }

        public static MotorsDatabaseViewModel Instance
        {
            get
            {
                singleton.EnsureDatabase();
                return singleton;
            }
        }

        public IEnumerable<MotorProvider> Providers
        {
            get { return providers; }
        }

        public IEnumerable<Motor> Motors
        {
            get { return motors; }
        }

        public IEnumerable MatchingMotors
        {
            get { return matching_motors; }
        }

        public ICommand ReloadMotorsCommand
        {
            get 
            {
                // Each read of this property returns a new command object.
                return new RelayCommand(n =>
                    {
                        ReloadDatabase();
                    });
            }
        }

        private void EnsureDatabase()
        {
            if (database == null)
            {
                ReloadDatabase();
            }
        }

        private void ReloadDatabase()
        {
            if (database != null)
            {
                database.Destroy();
            }

            database = new MotorDatabase();
            database.Load(this.FullPath);

            // These locals hide the fields, and they are filled completely before being assigned,
            // so the fields switch over in one step.
            ObservableCollection<MotorProvider> providers = new ObservableCollection<MotorProvider>();
            ObservableCollection<Motor> motors = new ObservableCollection<Motor>();

            foreach (var p in database.Providers)
            {
                providers.Add(p);
                foreach (var m in p.Motors)
                {
                    motors.Add(m);
                }
            }

            this.providers = providers;
            this.motors = motors;

            // The view belongs to the new collection, so its filter and sort order must be set
            // again on each reload.
            matching_motors = CollectionViewSource.GetDefaultView(motors);
            matching_motors.Filter = MotorFilter;
            matching_motors.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            NotifyPropertyChanged("Motors");
            NotifyPropertyChanged("Providers");
            NotifyPropertyChanged("MatchingMotors");
        }

        bool MotorFilter(object item)
        {
            // Until SearchFilter is first set there is no regex, and every motor is shown.
            if(search_regex == null)
                return true;

            var m = item as Motor;
            return search_regex.IsMatch(m.Name);
        }
    }
}
