/*
 * Base for view models that raise PropertyChanged on the dispatcher captured when the instance is
 * created. Notifications raised from another thread are queued to that dispatcher. Subclasses can
 * name a property with a lambda instead of a string.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;

namespace RocketSketch.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Read from Application.Current during construction, so an Application must already exist.
        /// </summary>
        private Dispatcher dispatcher = Application.Current.Dispatcher;
        public event PropertyChangedEventHandler PropertyChanged;

        protected Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        protected void NotifyPropertyChanged<T>(Expression<Func<T>> action)
        {
            var propertyName = GetPropertyName(action);
            NotifyPropertyChanged(propertyName);
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate keeps it from becoming null between the check and the call if a
            // handler unsubscribes.
            var temp = PropertyChanged;
            if (temp != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                // BeginInvoke queues the handlers asynchronously, so off-thread notifications
                // arrive later; on the dispatcher thread they run at once.
                if (Dispatcher != Dispatcher.CurrentDispatcher)
                    Dispatcher.BeginInvoke(temp, new object[] { this, args });
                else
                    temp(this, args);
            }
        }

        public static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            // The lambda body must be a member access such as () => Name; any other shape makes
            // this cast throw.
            var expression = (MemberExpression)action.Body;
            string propertyName = expression.Member.Name;
            return propertyName;
        }
    }
}
