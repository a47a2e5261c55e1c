/*
 * Holds UI settings for binding: the current culture, stored in the TranslationManager singleton,
 * and a font size with four presets. Commands take the new value from their parameter. The presets
 * are offsets from a base size read from the main window at construction. The IsFontSize flags
 * compare the current size with each preset.
 */
using LocalizationManager;
using RocketSketch.Data;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace RocketSketch.ViewModel
{
    public class SettingsViewModel : BaseViewModel
    {
        public string Culture
        {
            get { return LocalizationManager.Singleton<LocalizationManager.TranslationManager>.Instance.CurrentLanguage.Name; }
            set
            {
                LocalizationManager.Singleton<LocalizationManager.TranslationManager>.Instance.CurrentLanguage = new CultureInfo(value);
                this.NotifyPropertyChanged("Culture");
            }
        }

        public ICommand SetCultureCommand
        {
            get
            {
                // A new RelayCommand is built on every read. The parameter's text is passed as a
                // culture name, so an unknown name makes new CultureInfo throw.
                return new RelayCommand(p => this.Culture = p.ToString());
            }
        }

        /// <summary>
        /// Base for the presets: with 12 they are 10, 12, 14 and 16.
        /// </summary>
        private double _normalSize = 12;

        public double FontSize
        {
            get { return _fontSize; }
            // All four flags are raised because any of them may change with the size.
            set
            {
                _fontSize = value;
                this.NotifyPropertyChanged("FontSize");
                this.NotifyPropertyChanged("IsFontSizeSmall");
                this.NotifyPropertyChanged("IsFontSizeNormal");
                this.NotifyPropertyChanged("IsFontSizeBig");
                this.NotifyPropertyChanged("IsFontSizeHuge");
            }
        }

        public double FontSizeSmall { get { return _normalSize - 2; } }
        public double FontSizeNormal { get { return _normalSize; } }
        public double FontSizeBig { get { return _normalSize + 2; } }
        public double FontSizeHuge { get { return _normalSize + 4; } }

        /// <summary>
        /// Uses exact double equality. Parsing "14" and computing 12 + 2 give the same value, so a
        /// preset set through the command matches.
        /// </summary>
        public bool IsFontSizeSmall { get { return this.FontSize == this.FontSizeSmall; } }
        public bool IsFontSizeNormal { get { return this.FontSize == this.FontSizeNormal; } }
        public bool IsFontSizeBig { get { return this.FontSize == this.FontSizeBig; } }
        public bool IsFontSizeHuge { get { return this.FontSize == this.FontSizeHuge; } }

        public ICommand SetFontSizeCommand
        {
            get
            {
                // Double.Parse uses the current thread culture and throws on non-numeric text.
                return new RelayCommand(p => this.FontSize = Double.Parse(p.ToString()));
            }
        }

        private double _fontSize = 12;

        public SettingsViewModel()
        {
            try
            {
                // If MainWindow is still null this throws. The fallback then sets the size to 10
                // while the base stays 12, so IsFontSizeSmall reads true.
                this._normalSize = this._fontSize = Application.Current.MainWindow.FontSize;
            }
            catch (Exception)
            {
                this._fontSize = 10;
            }
        }
    }
}
