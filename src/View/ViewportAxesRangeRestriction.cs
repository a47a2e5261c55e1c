/*
 * A viewport restriction that pins either axis of a chart to a fixed range whenever one is set.
 */
using System;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using System.Windows;

namespace RocketSketch.View
{
    public class ViewportAxesRangeRestriction : IViewportRestriction
    {
        public DisplayRange XRange;
        public DisplayRange YRange;

        public Rect Apply(Rect oldVisible, Rect newVisible, Viewport2D viewport)
        {
            // With XRange from 0 to 10, every pan or zoom yields X = 0 and Width = 10. A null
            // range keeps the value the viewport proposed for that axis.
            if (XRange != null)
            {
                newVisible.X = XRange.Start;
                newVisible.Width = XRange.End - XRange.Start;
            }
            if (YRange != null)
            {
                newVisible.Y = YRange.Start;
                newVisible.Height = YRange.End - YRange.Start;
            }
            return newVisible;
        }

        #region IViewportRestriction Members

        /// <summary>
        /// Handlers are only stored here.
        /// </summary>
        private EventHandler _changed;
        public event EventHandler Changed
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }
        #endregion
    }
}
