/*
 * A numeric I/O element that, after its base load logic runs, also listens for left mouse button
 * presses through the inherited OnMouseLeftButtonDown handler. It reports the fixed text
 * NumericIoElement as both its default display name and its default short name.
 */
using JetBrains.Annotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Converters;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements
{
    [UsedImplicitly]
    public class AnalogIoElement : NumericIoElement
    {
        #region BaseElement

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // The handler is registered on the routed MouseLeftButtonDown event without
            // handledEventsToo, so it only receives presses that no other handler has already
            // marked handled.
            AddHandler(MouseLeftButtonDownEvent, (MouseButtonEventHandler)OnMouseLeftButtonDown);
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
    }
}
