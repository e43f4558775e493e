/*
 * A numeric diagram output for parameters that builds address and value viewers when constructed.
 * It listens for left mouse clicks only while loaded. Depending on the display mode, it shows
 * either the value or the address, colored with an alarm brush. It places that viewer one third of
 * the way across and centered vertically, and gives itself a numeric tooltip only while that
 * viewer is a child.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Localization;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs
{
	public class ParameterNumericDiagramOutput : NumericDiagramOutput
	{
		// Initializes a new instance of the ParameterNumericDiagramOutput class with its address and value viewers.
		public ParameterNumericDiagramOutput()
		{
			InitializeAddressViewer();
			InitializeNumericValueViewer();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
		}

		protected override void OnUnloaded()
		{
			base.OnUnloaded();

			// A new delegate for the same method and target compares equal, so this removes the
			// handler added on load.
			RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
		}

		protected override string GetDefaultDisplayName()
		{
			return ClientLocalization.Get("IO_ParameterNumericDiagramOutput_Std")!;
		}

		protected override string GetDefaultShortName()
		{
			return ClientLocalization.Get("IO_ParameterNumericDiagramOutput_Short")!;
		}

		internal override UIElement ValueViewer
		{
			get => GetValueViewer();
		}

		protected override UIElement GetValueViewer()
		{
			// Any mode other than Value falls back to the address box. Every call to ValueViewer
			// reapplies the foreground.
			var valueViewer = DisplayMode == IoDisplayMode.Value ? ValueViewBox : AddressViewBox;

			var textBlock = valueViewer.Child as TextBlock;

			if (textBlock is null)
			{
				return valueViewer;
			}

			textBlock.Foreground = FindResource("DRAVEVIO_CustomAlarm_1") as Brush;

			return valueViewer;
		}

		protected override void ArrangeViewer(UIElement element, Size arrangeBounds)
		{
			if (element is null)
			{
				return;
			}

			UpdateAddressViewer();

			// With DesiredSize 300×60 and an element 20 high, the element is placed at x = 101 and
			// y = 20.
			element.Arrange(new Rect((DesiredSize.Width / 3) + 1, (DesiredSize.Height / 2) - (element.DesiredSize.Height / 2), element.DesiredSize.Width, element.DesiredSize.Height));
		}

		protected override Size MeasureOverride(Size constraint)
		{
			var result = base.MeasureOverride(constraint);

			// Cleared to null whenever the viewer is absent, so a tooltip never outlives it.
			ToolTip = InternalChildren.Contains(ValueViewer) ? CreateNumericToolTip() : null;

			return result;
		}
	}
}
