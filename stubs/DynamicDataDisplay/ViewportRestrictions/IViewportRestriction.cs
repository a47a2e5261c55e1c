// Stand-in for DynamicDataDisplay's viewport restriction contract, written from RocketSketch's
// callers.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    /// <summary>
    /// Changes the visible rectangle that a fit proposes.
    /// </summary>
    public interface IViewportRestriction
    {
        Rect Apply(Rect oldVisible, Rect newVisible, Viewport2D viewport);

        event EventHandler Changed;
    }
}
