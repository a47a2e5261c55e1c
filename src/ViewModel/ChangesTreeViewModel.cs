/*
 * Tracks two dirty flags, IsChanged and NeedsRecalculation, across a tree of view models. A parent
 * listens to each child's PropertyChanged and sets its own flag when a child's flag becomes true,
 * so true values bubble up. Setting NeedsRecalculation true also sets IsChanged. Setting a flag
 * false pushes false down to every child. While IgnoreChangeNotifications is on, both setters
 * discard every assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace RocketSketch.ViewModel
{
    public class ChangesTreeViewModel : BaseViewModel
    {
        #region Is Changed

        private bool is_changed = false;

        public bool IsChanged
        {
            get { return this.is_changed; }
            protected set 
            {
                if (this.ignore_change_notifications) return;

                // Notifying only on a real change ends recursion. A child cleared by its parent
                // raises a notification, but the parent handler acts only on true.
                if (this.is_changed != value)
                {
                    this.is_changed = value;
                    this.NotifyPropertyChanged("IsChanged");

                    if (!value)
                    {
                        foreach (var obj in this.children)
                        {
                            obj.IsChanged = false;
                        }
                    }
                }
            }
        }

        #endregion

        #region Needs Recalculation

        private bool needs_recalculation = false;

        public bool NeedsRecalculation
        {
            get { return this.needs_recalculation; }
            set
            {
                if (this.ignore_change_notifications) return;

                if (this.needs_recalculation != value)
                {
                    this.needs_recalculation = value;
                    this.NotifyPropertyChanged("NeedsRecalculation");

                    // Only true sets IsChanged; clearing NeedsRecalculation leaves IsChanged as it
                    // was.
                    if (value)
                    {
                        this.IsChanged = true;
                    }
                    else
                    {
                        foreach (var obj in this.children)
                        {
                            obj.NeedsRecalculation = false;
                        }
                    }
                }
            }
        }

        #endregion

        #region Child-Parent Relations

        private List<ChangesTreeViewModel> children = new List<ChangesTreeViewModel>();
        private bool ignore_change_notifications = false;

        protected bool IgnoreChangeNotifications
        {
            get { return ignore_change_notifications; }
            set { ignore_change_notifications = value; }
        }

        /// <summary>
        /// The Contains check keeps a child from being subscribed twice, which would run the
        /// handler twice per notification.
        /// </summary>
        protected void AddChild(ChangesTreeViewModel child)
        {
            if (!this.children.Contains(child))
            {
                child.PropertyChanged += new PropertyChangedEventHandler(child_PropertyChanged);
                this.children.Add(child);
            }
        }

        protected void RemoveChild(ChangesTreeViewModel child)
        {
            if (this.children.Contains(child))
            {
                child.PropertyChanged -= new PropertyChangedEventHandler(child_PropertyChanged);
                this.children.Remove(child);
            }
        }

        /// <summary>
        /// Only true values are copied to the parent. Because notifications may be queued to the
        /// dispatcher, the parent's flag can be set later than the child's.
        /// </summary>
        void child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChanged")
            {
                var child = sender as ChangesTreeViewModel;
                if (child.IsChanged)
                {
                    this.IsChanged = true;
                }
            }
            else if (e.PropertyName == "NeedsRecalculation")
            {
                var child = sender as ChangesTreeViewModel;
                if (child.NeedsRecalculation)
                {
                    this.NeedsRecalculation = true;
                }
            }
        }

        #endregion
    }
}
