using System.Windows;
using System.Windows.Controls;

namespace RocketSketch.View
{
    /// <summary>
    /// Content control that disables its modal area while it shows content.
    /// </summary>
    public class ModalContentControl : ContentControl
    {
        #region Dependency Properties

        // area that will be disabled when content is showing
        public static readonly DependencyProperty ModalAreaProperty =
            DependencyProperty.Register("ModalArea", typeof(object), typeof(ModalContentControl),
                                        new UIPropertyMetadata(null, OnModalAreaChanged));

        /// <summary>
        /// Indicates whether a UI element should be enabled even when modal
        /// content is being shown.
        /// </summary>
        public static readonly DependencyProperty IsModalAreaEnabledProperty =
           DependencyProperty.RegisterAttached("IsModalAreaEnabled", typeof(bool), typeof(ModalContentControl),
                                                 new UIPropertyMetadata(true));

        /// <summary>
        /// Called when a ModalContentControl's ModalArea property changes.
        /// We need to update the IsModalAreaEnabled value of the new
        /// and old areas.
        /// </summary>
        private static void OnModalAreaChanged(DependencyObject sender,
                                DependencyPropertyChangedEventArgs e)
        {
            // The previous area is re-enabled so it does not stay disabled after this control lets
            // go of it.
            if (e.OldValue != null)
                SetIsModalAreaEnabled((DependencyObject)e.OldValue, true);

            // A newly assigned area is disabled only if content is already showing.
            if (e.NewValue != null)
                SetIsModalAreaEnabled(
                    (DependencyObject)e.NewValue,
                    (sender as ModalContentControl).Content == null
                    );
        }

        public object ModalArea
        {
            get { return GetValue(ModalContentControl.ModalAreaProperty); }
            set { SetValue(ModalContentControl.ModalAreaProperty, value); }
        }

        public static bool GetIsModalAreaEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsModalAreaEnabledProperty);
        }

        public static void SetIsModalAreaEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsModalAreaEnabledProperty, value);
        }
        #endregion

        public ModalContentControl()
        {
            // Starts hidden because it starts without content. After that, OnContentChanged keeps
            // visibility in step with Content.
            Visibility = Visibility.Hidden;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // The base keeps the logical tree: the old content is removed as a child, the new one
            // added.
            base.OnContentChanged(oldContent, newContent);

            // ModalArea must be a DependencyObject. Any other non-null value makes this cast
            // throw.
            DependencyObject modalArea = (DependencyObject)ModalArea;

            // The area is enabled exactly when there is no content, so setting Content to null
            // releases it.
            if (modalArea != null)
                SetIsModalAreaEnabled(modalArea, newContent == null);

            Visibility = newContent == null ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
