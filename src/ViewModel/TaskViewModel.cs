/*
 * The view model for one rocket sketch document. It holds the CWValue, the simulation settings, an
 * ordered list of stages and the motor selection currently in progress. Stages and settings are
 * registered as children through AddChild, and IsChanged and NeedsRecalculation come from the base
 * class. Load and Save map all of this to and from an indented JSON .rsketch file. New and the
 * dialog-based Load first call CheckModifications, so unsaved work can be saved or discarded
 * before the document is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Collections.Specialized;
using Microsoft.Win32;
using RocketSketch.Data;
using System.Windows.Media;
using LocalizationManager;

namespace RocketSketch.ViewModel
{
    public class TaskViewModel : ChangesTreeViewModel
    {
        #region properties
        /// <summary>
        /// CollectionChanged on this list renumbers every stage and raises NumStages and Color.
        /// </summary>
        private ObservableCollection<StageViewModel> stages = new ObservableCollection<StageViewModel>();


        /// <summary>
        /// Cleanup puts this default back when a file is loaded or a new document is started.
        /// </summary>
        private double cw_value = 0.5;
        public double CWValue
        {
            get { return cw_value; }
            // Every assignment, even of an equal value, raises the notification and flags a
            // recalculation.
            set
            { 
                cw_value = value; 
                NotifyPropertyChanged("CWValue");
                NeedsRecalculation = true;
            }
        }


        /// <summary>
        /// Text is neither written by Save nor read by Load.
        /// </summary>
        private string text = null;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                NotifyPropertyChanged("Text");

            }
        }

        /// <summary>
        /// Non-null only while a motor choice is open; CallSelectMotorUI sets it and its OK and
        /// Cancel commands clear it.
        /// </summary>
        private SelectMotorViewModel selectMotor;

        private string filename;
        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
                NotifyPropertyChanged("FileName");
            }
        }

        private SimulationSettingsViewModel settings;
        public SimulationSettingsViewModel Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
                NotifyPropertyChanged("Settings");
            }
        }

        public IEnumerable<StageViewModel> Stages { get { return stages; } }
        public int NumStages { get { return stages.Count; } }
        /// <summary>
        /// Takes the first stage's color, or red when there are no stages.
        /// </summary>
        public Color Color { get { if (stages.Count > 0) return stages[0].Color; else return Colors.Red; } }


        #endregion
        
        #region commands

        public ICommand AddStageCommand
        {
            // Each read of a command property builds a new RelayCommand.
            get
            {
                return new RelayCommand(
                n =>
                {
                    AddStage(true);
                }
                );
            }
        }

        public ICommand NewCommand
        {
            get
            {
                return new RelayCommand(
                n =>
                {
                    New();
                }
                );
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // Saves straight to the current file when one is known; otherwise it asks for a
                // name, as SaveAsCommand always does.
                return new RelayCommand(
                n =>
                {
                    if (filename != null)
                        Save(filename);
                    else
                        Save();
                }
                );
            }
        }

        public ICommand SaveAsCommand
        {
            get
            {
                return new RelayCommand(
                n =>
                {
                    Save();
                }
                );
            }
        }

        public ICommand OpenCommand
        {
            get
            {
                return new RelayCommand(
                n =>
                {
                    Load();
                }
                );
            }
        }

        public SelectMotorViewModel SelectMotor
        {
            get
            {
                return selectMotor;
            }
            set
            {
                selectMotor = value;
                NotifyPropertyChanged("SelectMotor");
            }
        }

        #endregion commands

        #region methods

        public TaskViewModel()
        {
            // The handler is attached before the first stage is added, so that stage gets Index 0.
            stages.CollectionChanged += new NotifyCollectionChangedEventHandler(stages_CollectionChanged);

            settings = new SimulationSettingsViewModel();
            AddChild(settings);

            AddStage(true);

            // Both flags are cleared last so a fresh task starts unmodified despite the stage just
            // added.
            NeedsRecalculation = false;
            IsChanged = false;
        }

        /// <summary>
        /// Opens a motor choice for one mounting, preselecting its current type when it has one. OK
        /// copies the chosen motor back into the mounting; Cancel leaves the mounting as it was.
        /// Both close the choice by clearing SelectMotor.
        /// </summary>
        public void CallSelectMotorUI(MotorMountingViewModel mounting)
        {
            var select = new SelectMotorViewModel();
            if (mounting.Type != null)
            {
                select.SelectedMotor = mounting.Type;
            }
            select.OkCommand = new RelayCommand(
                n =>
                {
                    mounting.Type = select.SelectedMotor;
                    SelectMotor = null;
                }
                );
            select.CancelCommand = new RelayCommand(
                n =>
                {
                    SelectMotor = null;
                }
                );
            SelectMotor = select;
        }

        void stages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Indices are rebuilt for every kind of change, including add, remove, move and clear.
            // Moving the stage at index 2 up gives it Index 1 and its former neighbour Index 2.
            for (int i = 0; i < stages.Count; i++)
            {
                stages[i].Index = i;
            }
            NotifyPropertyChanged("NumStages");
            NotifyPropertyChanged("Color");
            NeedsRecalculation = true;
        }

        /// <summary>
        /// New stages start with Weight 100 and Diameter 40. Load passes addMotor false because it
        /// adds the stored motors itself.
        /// </summary>
        StageViewModel AddStage(bool addMotor)
        {
            var stage = new StageViewModel()
            {
                Weight = 100,
                Diameter = 40
            };
            if (addMotor)
            {
                stage.AddMotor(false);
            }
            stage.Task = this;
            // The commands capture this stage object, so they still act on it after it changes
            // position.
            stage.DeleteCommand = new RelayCommand(
                    n =>
                    {
                        DeleteStage(stage);
                    }
                );
            stage.MoveUpCommand = new RelayCommand(
                    n =>
                    {
                        MoveUpStage(stage);
                    }
                );
            stage.MoveDownCommand = new RelayCommand(
                    n =>
                    {
                        MoveDownStage(stage);
                    }
                );
            stages.Add(stage);
            AddChild(stage);
            NeedsRecalculation = true;

            return stage;
        }

        void MoveDownStage(StageViewModel stage)
        {
            // Removing and reinserting raises two collection changes. With three stages, the one
            // at index 1 goes to index 2, and the last stage is left where it is.
            int idx = stages.IndexOf(stage);
            if (idx < stages.Count - 1)
            {
                stages.RemoveAt(idx);
                stages.Insert(idx + 1, stage);
            }
        }

        void MoveUpStage(StageViewModel stage)
        {
            // The stage at index 0 stays where it is.
            int idx = stages.IndexOf(stage);
            if (idx > 0)
            {
                stages.RemoveAt(idx);
                stages.Insert(idx - 1, stage);
            }
        }

        void DeleteStage(StageViewModel stage)
        {
            stages.Remove(stage);
            // The stage's back reference to this task is cleared once it leaves the list.
            stage.Task = null;
        }

        public bool Load(string filename)
        {
            using (StreamReader file = File.OpenText(filename))
            {
                // The whole file is parsed before Cleanup, so a file that cannot be parsed throws
                // while the current document is still intact.
                JObject obj = (JObject)JToken.ReadFrom(new JsonTextReader(file));

                // reset
                Cleanup();

                // These top-level numbers are required by the casts. The stages, color, motors and
                // type entries are optional.
                CWValue = (double)obj["cw_value"];

                Settings.Resolution = (double)obj["resolution"];
                Settings.AirDensity = (double)obj["air_density"];
                Settings.Gravity = (double)obj["gravity"];
                Settings.RampHeight = (double)obj["ramp_height"];
                Settings.RampForce = (double)obj["ramp_force"];

                JArray json_stages = (JArray)obj["stages"];
                if (json_stages != null)
                {
                    for (int i = 0; i < json_stages.Count; ++i)
                    {
                        JToken json_stage = json_stages[i];
                        // Each stage is added with the defaults and then overwritten from the
                        // file.
                        var stage = AddStage(false);
                        stage.Weight = (double)json_stage["weight"];
                        stage.Diameter = (double)json_stage["diameter"];
                        stage.Area = (double)json_stage["area"];
                        stage.Delay = (double)json_stage["delay"];

                        JArray json_color = (JArray)json_stage["color"];
                        if (json_color != null)
                        {
                            // The channels are read in the R, G, B, A order that Save writes.
                            stage.Color = new Color
                            {
                                R = (byte)json_color[0],
                                G = (byte)json_color[1],
                                B = (byte)json_color[2],
                                A = (byte)json_color[3]
                            };
                        }

                        JArray json_motors = (JArray)json_stage["motors"];
                        if (json_motors != null)
                        {
                            for (int j = 0; j < json_motors.Count; ++j)
                            {
                                JToken json_motor = json_motors[j];
                                MotorMountingViewModel motorMounting = new MotorMountingViewModel();
                                motorMounting.Count = (Int32)json_motor["count"];
                                // A type that is not a JSON object is ignored, leaving the
                                // mounting without a motor.
                                if (json_motor["type"] != null && json_motor["type"] is JObject)
                                {
                                    motorMounting.Type = Data.Motor.Load((JObject)json_motor["type"]);
                                }
                                stage.AddMotor(motorMounting);
                            }
                        }
                    }
                }
            }

            // The flags are set after every field has been filled. IsChanged is cleared last so
            // the freshly loaded file counts as unmodified.
            FileName = filename;
            NeedsRecalculation = true;
            IsChanged = false;

            // Color is raised again because stage colors were set after the stages were added to
            // the list.
            NotifyPropertyChanged("Color");

            return true;
        }

        public bool Save(string filename)
        {
            // Writes the same keys that Load reads. Colors are stored as integers from 0 to 255.
            JObject obj = new JObject();
            obj["cw_value"] = CWValue;

            obj["resolution"] = Settings.Resolution;
            obj["air_density"] = Settings.AirDensity;
            obj["gravity"] = Settings.Gravity;
            obj["ramp_height"] = Settings.RampHeight;
            obj["ramp_force"] = Settings.RampForce;

            JArray json_stages = new JArray();
            foreach (StageViewModel stage in stages)
            {
                JObject json_stage = new JObject();
                json_stage["weight"] = stage.Weight;
                json_stage["diameter"] = stage.Diameter;
                json_stage["area"] = stage.Area;
                json_stage["delay"] = stage.Delay;

                JArray json_color = new JArray();
                json_color.Add(new JValue((int)stage.Color.R));
                json_color.Add(new JValue((int)stage.Color.G));
                json_color.Add(new JValue((int)stage.Color.B));
                json_color.Add(new JValue((int)stage.Color.A));
                json_stage["color"] = json_color;

                JArray json_motors = new JArray();
                foreach (MotorMountingViewModel motor in stage.Motors)
                {
                    var json_motor = new JObject();
                    json_motor["count"] = motor.Count;
                    if (motor.Type != null)
                    {
                        json_motor["type"] = motor.Type.Save();
                    }
                    json_motors.Add(json_motor);
                }
                // An empty motor list, and an empty stage list below, are omitted; Load treats
                // missing entries as none.
                if (json_motors.Count > 0)
                {
                    json_stage["motors"] = json_motors;
                }
                json_stages.Add(json_stage);
            }
            if (json_stages.Count > 0)
            {
                obj["stages"] = json_stages;
            }

            using (StreamWriter file = new StreamWriter(filename))
            using (var writer = new JsonTextWriter(file))
            {
                writer.Formatting = Formatting.Indented;
                obj.WriteTo(writer);
                // FileName and IsChanged are updated only after the JSON has been written.
                FileName = filename;
                IsChanged = false;

                return true;
            }
        }

        public bool Save()
        {
            // Returns false when the dialog is cancelled; otherwise it returns the result of
            // saving to the chosen path.
            var dlg = new SaveFileDialog();
            dlg.FileName = "my rocket";
            dlg.DefaultExt = ".rsketch";
            dlg.Filter = "Rocket sketches (*.rsketch)|*.rsketch";
            var result = dlg.ShowDialog();
            if (result == true)
            {
                return Save(dlg.FileName);
            }
            return false;
        }

        public bool Load()
        {
            // Stops before showing any dialog if the user cancels the prompt about unsaved
            // changes.
            if (!CheckModifications(TranslationManager.CodeBehindTranslate("Load_Prompt_Text"), TranslationManager.CodeBehindTranslate("Load_Prompt_Caption")))
            {
                return false;
            }
            var dlg = new OpenFileDialog();
            dlg.FileName = "my rocket";
            dlg.DefaultExt = ".rsketch";
            dlg.Filter = "Rocket sketches (*.rsketch)|*.rsketch";
            var result = dlg.ShowDialog();
            if (result == true)
            {
                return Load(dlg.FileName);
            }
            return false;
        }

        void Cleanup()
        {
            // The settings object is swapped for a new one in the child list, so the old instance
            // is no longer registered.
            RemoveChild(Settings);
            Settings = new SimulationSettingsViewModel();
            AddChild(Settings);
            CWValue = 0.5;
            SelectMotor = null;

            // Back references are cleared before Clear; the reset event then renumbers an empty
            // list. FileName is left for the callers to set.
            foreach (var stage in stages)
            {
                stage.Task = null;
            }
            stages.Clear();
        }

        public bool New()
        {
            if (!CheckModifications(TranslationManager.CodeBehindTranslate("New_Prompt_Text"), TranslationManager.CodeBehindTranslate("New_Prompt_Caption")))
            {
                return false;
            }
            // After Cleanup there are no stages, so one stage with a motor is added to give a
            // usable document.
            Cleanup();
            AddStage(true);
            FileName = null;
            NeedsRecalculation = true;
            IsChanged = false;

            return true;
        }

        /// <summary>
        /// Returns true when the caller may go on. Unchanged documents pass without a prompt. Yes
        /// goes on only if the save dialog actually saved; Cancel or closing the box stops.
        /// </summary>
        public bool CheckModifications(string text, string caption)
        {
            if (!IsChanged)
            {
                return true;
            }

            var answer = MessageBox.Show(
                text,
                caption,
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Question);

            switch (answer)
            {
                case MessageBoxResult.Cancel:
                    return false;

                case MessageBoxResult.No:
                    return true;

                case MessageBoxResult.Yes:
                    return Save();

                default:
                    return false;
            }
        }

        /// <summary>
        /// Forwards to the settings and to each stage in their current order.
        /// </summary>
        public void NotifyAllNumericals()
        {
            Settings.NotifyAllNumericals();
            foreach (var stage in Stages)
            {
                stage.NotifyAllNumericals();
            }
        }
        
        #endregion methods
    }
}
