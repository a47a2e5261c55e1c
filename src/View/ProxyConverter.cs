/*
 * WPF value converter that shows a double divided by Scale, formatted in the TranslationManager's
 * current language with an optional unit suffix, and parses typed text back multiplied by Scale.
 * After a successful ConvertBack it keeps the typed text and returns it from Convert, so the box
 * is not reformatted while the user types. The attached UpdateOnLostFocus property is set on an
 * element to the bound dependency property. On lost focus it clears the kept text and refreshes
 * the target, so the formatted value appears.
 */
using LocalizationManager;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RocketSketch.View
{
    class ProxyConverter : DependencyObject, IValueConverter
    {
        #region Regular Properties
        /// <summary>
        /// Defaults to 1.0. With Scale 0.001, a source value 0.05 displays as 50, and typing 50
        /// stores 0.05.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(ProxyConverter),
                new UIPropertyMetadata(1.0));

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public static readonly DependencyProperty DimensionProperty =
            DependencyProperty.Register("Dimension", typeof(string), typeof(ProxyConverter),
                new UIPropertyMetadata(null));

        public string Dimension
        {
            get { return (string)GetValue(DimensionProperty); }
            set { SetValue(DimensionProperty, value); }
        }

        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(ProxyConverter),
                new UIPropertyMetadata("{0:0.########}"));

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        #endregion

        #region Conversion Implementation
        /// <summary>
        /// One text per converter instance, so every binding sharing this instance sees the same
        /// kept text.
        /// </summary>
        private string user_string = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // While the user is editing, the typed text is echoed unchanged rather than
            // reformatting the source value.
            if (user_string != null) return user_string;

            double val = (double)value;

            // With Dimension "mm" and Format "{0:0.##}", a value of 50 at Scale 1 gives "50 mm".
            if (Dimension == null)
                return string.Format(LocalizationManager.Singleton<LocalizationManager.TranslationManager>.Instance.CurrentLanguage, Format, val / Scale);
            else
                return string.Format(LocalizationManager.Singleton<LocalizationManager.TranslationManager>.Instance.CurrentLanguage, Format + " {1}", val / Scale, Dimension);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = value.ToString();
            double res = 0;

            // NumberStyles.Number allows no letters, so text still carrying the unit suffix fails
            // to parse. A failed parse returns null and leaves the kept text as it was.
            if (!double.TryParse(str,
                NumberStyles.Number, LocalizationManager.Singleton<LocalizationManager.TranslationManager>.Instance.CurrentLanguage, out res))
                return null;

            this.user_string = str;

            return res * Scale;
        }
        #endregion

        #region Update on Lost Focus
        /// <summary>
        /// The attached value names the target property whose binding is refreshed on lost focus.
        /// </summary>
        public static DependencyProperty GetUpdateOnLostFocus(DependencyObject obj)
        {
            return (DependencyProperty)obj.GetValue(UpdateOnLostFocusProperty);
        }

        public static void SetUpdateOnLostFocus(DependencyObject obj, DependencyProperty value)
        {
            obj.SetValue(UpdateOnLostFocusProperty, value);
        }

        public static readonly DependencyProperty UpdateOnLostFocusProperty =
            DependencyProperty.RegisterAttached("UpdateOnLostFocus", typeof(DependencyProperty), typeof(ProxyConverter),
                new UIPropertyMetadata(null, new PropertyChangedCallback(UpdateOnLostFocusChanged)));

        /// <summary>
        /// The element must be a FrameworkElement or the cast throws. Going from one non-null value
        /// to another adds one handler and removes one, leaving one subscribed.
        /// </summary>
        private static void UpdateOnLostFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;

            if (e.NewValue != null)
            {
                element.LostFocus += new RoutedEventHandler(element_LostFocus);
            }

            if (e.OldValue != null)
            {
                element.LostFocus -= new RoutedEventHandler(element_LostFocus);
            }
        }

        private static void element_LostFocus(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;

            // Looks up the binding on the property named by the attached value.
            BindingExpression be = element.GetBindingExpression(GetUpdateOnLostFocus(element));
            Binding b = be.ParentBinding;

            ProxyConverter converter = b.Converter as ProxyConverter;

            if (converter != null)
            {
                // Clearing first makes the following UpdateTarget run Convert on the source value
                // instead of echoing the typed text.
                converter.user_string = null;
                be.UpdateTarget();
            }
        }
        #endregion
    }
}
