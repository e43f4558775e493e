/*
 * A numeric I/O element that sets up its address viewer at construction, and listens for left
 * mouse button presses only while it is loaded. Its value viewer is picked by display mode: in
 * Value mode the value box is returned, otherwise the address box. When the chosen box holds a
 * TextBlock, its text is recolored with the IO.Foreground.White resource before the box is
 * returned. ValueViewer recomputes this choice on every read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;

using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Converters;
using Dravevio.NextGenAP.Controls.Extensions;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements
{
    [UsedImplicitly]
    public class ParameterNumericIoElement : NumericIoElement
    {
        // Initializes a new instance of the ParameterNumericIoElement class with its address viewer.
        public ParameterNumericIoElement()
        {
            // Called in the constructor so the address viewer exists before the element is loaded
            // or its value viewer is requested.
            InitializeAddressViewer();
        }

        #region BaseElements

        protected override void OnLoaded()
        {
            base.OnLoaded();
            AddHandler(MouseLeftButtonDownEvent, (MouseButtonEventHandler)OnMouseLeftButtonDown);
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            // Removing the handler that OnLoaded added keeps repeated load and unload cycles from
            // attaching it more than once.
            RemoveHandler(MouseLeftButtonDownEvent, (MouseButtonEventHandler)OnMouseLeftButtonDown);
        }

        protected override string GetDefaultDisplayName()
        {
            return "NumericIoElement";
        }

        protected override string GetDefaultShortName()
        {
            return "NumericIoElement";
        }

        #endregion

        #region IoElement

        /// <summary>
        /// Each read calls GetValueViewer again, so a change of DisplayMode shows up the next time
        /// the viewer is fetched.
        /// </summary>
        internal override UIElement ValueViewer => GetValueViewer();

        protected override UIElement GetValueViewer()
        {
            var viewer = AddressViewBox;
            // Every DisplayMode other than Value keeps the address box.
            if (DisplayMode == IoDisplayMode.Value)
            {
                viewer = ValueViewBox;
            }

            if (viewer.Child is TextBlock textBlock)
            {
                // FindResource throws if the key cannot be found, and the as-cast gives null when
                // the resource is not a Brush; boxes whose child is not a TextBlock keep their
                // colors.
                textBlock.Foreground = FindResource("IO.Foreground.White") as Brush;
            }

            return viewer;
        }

        #endregion IoElement
    }
}
