/*
 * A boolean diagram output labelled "Set" that shows a checkbox in value mode and a recoloured
 * address otherwise. Loading and unloading attach and detach its left-click handler. Measuring
 * decides whether it has a tooltip, and arranging places the chosen viewer a quarter of the way
 * across and centred vertically.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core.BaseClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs
{
    public class ParameterBooleanDiagramOutput : BooleanDiagramOutput
    {
        // Initializes a new instance of the ParameterBooleanDiagramOutput class with its address viewer.
        public ParameterBooleanDiagramOutput()
        {
            InitializeAddressViewer();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            // A new delegate for the same instance method compares equal, so this removes the
            // handler added in OnLoaded.
            RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
        }

        protected override string GetDefaultDisplayName()
        {
            return "Set";
        }

        protected override string GetDefaultShortName()
        {
            return "oS";
        }

        internal override UIElement ValueViewer
        {
            get { return GetValueViewer(); }

        }

        protected override UIElement GetValueViewer()
        {
            if (DisplayMode == IoDisplayMode.Value)
            {
                return ValueCheckBox;
            }

            // In address mode the text takes the parameter address brush from resources; a child
            // that is not a TextBlock keeps its colour.
            TextBlock textBlock = AddressViewBox.Child as TextBlock;
            if (textBlock != null)
            {
                textBlock.Foreground = FindResource("ParameterAddressForeground") as Brush;
            }

            return AddressViewBox;
        }

        protected override void ArrangeViewer(UIElement element, Size arrangeBounds)
        {
            if (element == null)
            {
                return;
            }

            UpdateAddressViewer();
            // Example: a desired size of 40 by 20 and an element 12 high puts it at x 8, y 4.
            element.Arrange(new Rect(DesiredSize.Width / 4.0 - 2, DesiredSize.Height / 2.0 - element.DesiredSize.Height / 2.0, element.DesiredSize.Width, element.DesiredSize.Height));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);

            // The tooltip is set only while the current viewer is a child, and it is copied to the
            // checkbox so hovering there shows the same text.
            if (InternalChildren.Contains(ValueViewer))
            {
                ToolTip = CreateBooleanToolTip();
                if (ValueCheckBox != null)
                {
                    ValueCheckBox.BooleanValueCheckBox.ToolTip = ToolTip;
                }
            }
            else
            {
                ToolTip = null;
            }

            return size;
        }


    }
}
