/*
 * Lays out and draws a diagram block and its connection points. Every measure pass clears and
 * rebuilds the child list: the extension and selection handles when enabled, each output
 * placeholder paired with its IO element, then each visible input placeholder and any element it
 * holds. The pairs found are stored in _outputIoElements and _inputIoElements, which the arrange
 * helpers and RemoveCurrentBlockRuleConnections read. The arrange helpers write each output's
 * position to both the placeholder and its element. OnRender draws the body outline, the IO group
 * labels, the connector paths unless collapsed, and a header band when Text is set.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IoGroups;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.Models.Pathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Size = System.Windows.Size;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    public partial class BlockElement : BaseElement, ISelectable, IOrdered
    {
        /// <summary>
        /// Returns true if at least one state transition output reported removing a connection to
        /// the given state. Outputs that are not block IO elements, have no placeholder, or whose
        /// placeholder holds another element type are skipped.
        /// </summary>
        private bool RemoveCurrentBlockRuleConnections(SequenceStateElement state)
        {
            var hasBlockRule = false;
            foreach (var ioElement in _outputIoElements)
            {
                if (!(ioElement is BaseBlockIoElement blockIoElement))
                    continue;

                if (blockIoElement.Placeholder == null)
                    continue;

                if (!(blockIoElement.Placeholder.IoElement is StateTransitionDiagramOutput output))
                    continue;

                if (output.RemoveStateTransitionConnection(state, false))
                {
                    hasBlockRule = true;
                }
            }
            return hasBlockRule;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Each pass starts from empty collections, so the stored pairs and the children
            // reflect only the current placeholders.
            _inputIoElements.Clear();
            _outputIoElements.Clear();
            InternalChildren.Clear();

            if (IsExtendable)
            {
                InternalChildren.Add(ExtensionHandle);
                ExtensionHandle.Measure(constraint);
            }

            if (AddableInputs > 0)
            {
                InternalChildren.Add(_selectionHandle);
                _selectionHandle.Measure(constraint);
            }

            foreach (var placeholder in _outputPlaceholders)
            {
                // An empty output placeholder gets its own deep copy of the template
                // OutputPlaceholder's element. The cast below throws if that copy is not a
                // BaseBlockIoElement.
                if (placeholder.IoElement == null)
                    placeholder.SetIoElement(OutputPlaceholder.IoElement.DeepCopy() as BaseIoElement);

                var outputIoElement = (BaseBlockIoElement)placeholder.IoElement;
                _outputIoElements.Add(outputIoElement);
                InternalChildren.Add(outputIoElement);
                InternalChildren.Add(placeholder);
                outputIoElement.Measure(constraint);
                placeholder.Measure(constraint);
            }

            foreach (var placeholder in VisibleInputPlaceholders)
            {
                // The placeholder is registered with a null element first, so inputs that hold no
                // element still appear as keys.
                _inputIoElements.Add(placeholder, null);
                InternalChildren.Add(placeholder);
                placeholder.Measure(constraint);

                if (placeholder.IoElement == null)
                    continue;

                var inputIoElement = (BaseBlockIoElement)placeholder.IoElement;
                _inputIoElements[placeholder] = inputIoElement;
                InternalChildren.Add(inputIoElement);
                inputIoElement.Measure(constraint);
            }

            SortHashSet();

            // The size requested is always DefaultSize, so children drawn outside the body, such
            // as the raised selection handle or outputs to the right, do not enlarge the layout
            // slot.
            return new Size(DefaultSize.Width, DefaultSize.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (IsExtendable)
            {
                // Centres the handle horizontally, 4 units above the bottom edge. For example, a
                // 120×80 block with a 20×10 handle gives x = 50 and y = 66.
                ExtensionHandle.Arrange(new Rect(DefaultSize.Width / 2 - ExtensionHandle.DesiredSize.Width / 2, DefaultSize.Height - ExtensionHandle.DesiredSize.Height - 4, ExtensionHandle.DesiredSize.Width, ExtensionHandle.DesiredSize.Height));
            }

            if (AddableInputs > 0)
            {
                // Right-aligns the handle and lifts it by its full height, so it sits above the
                // top edge at a negative y.
                _selectionHandle.Arrange(new Rect(DefaultSize.Width - _selectionHandle.DesiredSize.Width, -_selectionHandle.DesiredSize.Height, _selectionHandle.DesiredSize.Width, _selectionHandle.DesiredSize.Height));
            }

            RepositionBlockInputPlaceholders();

            return arrangeBounds;
        }

        private void ArrangeBlockIoElementRight(BaseBlockIoElement ioElement, int index)
        {
            // The x offset is the element width plus the block width, then its remainder modulo
            // GridSize is added. With width 15, block 120 and GridSize 10: 135 + 5 = 140.
            var offsetX = ioElement.DesiredSize.Width + DefaultSize.Width;
            // Each step of index moves the output 4 grid cells down from OutputPlaceholder.Y.
            // Index 0 lands one step above it, and index must be a valid position in
            // _outputPlaceholders.
            var offsetY = OutputPlaceholder.Y + (index - 1) * Pathfinder.GridSize * 4d;
            offsetY += offsetY % Pathfinder.GridSize - ioElement.DesiredSize.Height / 2 + 5d;
            offsetX += offsetX % Pathfinder.GridSize;

            _outputPlaceholders[index].X = offsetX;
            _outputPlaceholders[index].Y = offsetY;
            ioElement.X = offsetX;
            ioElement.Y = offsetY;
            ioElement.Arrange(new Rect(offsetX, offsetY, ioElement.DesiredSize.Width, ioElement.DesiredSize.Height));
        }

        private void ArrangeBlockIoElementLeft(BaseBlockIoElement bioElement)
        {
            // Starts the element two thirds of its width left of the right edge, so one third
            // extends past the edge.
            var offsetX = DefaultSize.Width - 2 * bioElement.DesiredSize.Width / 3;
            var offsetY = (DefaultSize.Height / _outputIoElements.Count - bioElement.DesiredSize.Height) / 2;
            // With one visible input the output aligns to it. With more, it sits midway between
            // the first two: Y values 20 and 60 give 40.
            if (VisibleInputPlaceholders.Count == 1)
            {
                offsetY = VisibleInputPlaceholders[0].Y;
            }
            else if (VisibleInputPlaceholders.Count > 1)
            {
                offsetY = (VisibleInputPlaceholders[1].Y - VisibleInputPlaceholders[0].Y) / 2 + VisibleInputPlaceholders[0].Y;
            }

            // Applies the same grid remainder and half-height centring as
            // ArrangeBlockIoElementRight.
            offsetY += (offsetY % Pathfinder.GridSize) - bioElement.DesiredSize.Height / 2 + 5d;

            // Writes only to the first placeholder, so this layout covers a single output.
            _outputPlaceholders[0].X = offsetX;
            _outputPlaceholders[0].Y = offsetY;
            bioElement.X = offsetX;
            bioElement.Y = offsetY;
            bioElement.Arrange(new Rect(offsetX, offsetY, bioElement.DesiredSize.Width, bioElement.DesiredSize.Height));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush fill;
            Brush stroke;
            if (IsSelected)
            {
                fill = (FindResource("InstructionEndBackground") as Brush);
                stroke = (FindResource("InstructionEndBorderBrush") as Brush);
            }
            else
            {
                fill = (FindResource("InstructionBackground") as Brush);
                stroke = (FindResource("InstructionBorderBrush") as Brush);
            }
            // Uses a frozen copy of the header brush.
            var headerBackground = (Brush)(FindResource("SignalBorderBrush") as Brush).GetAsFrozen();

            // Must run before _headerText is measured and drawn below.
            SetHeaderText();

            // drawingData is filled while the outline is built and is used later for the connector
            // paths.
            var parentRect = CreateParentRect(out var drawingData);
            drawingContext.DrawGeometry(fill, new Pen(stroke, 1),
                                        new PathGeometry(new List<PathFigure>() { parentRect }));

            foreach (var placeholder in VisibleInputPlaceholders)
            {
                var ioGroup = placeholder.IoGroup;
                if (ioGroup == null)
                    continue;

                var blockText = ioGroup.GetIoGroupName(IsSelected);
                blockText.Trimming = TextTrimming.CharacterEllipsis;
                // Text starts at a quarter of the width and is capped at three quarters minus 2.
                // For a width of 120, it spans 30 to 118, and longer text ends with an ellipsis.
                blockText.MaxTextWidth = ((3 * DefaultSize.Width / 4) - 2);

                var offsetX = DefaultSize.Width / 4;
                var offsetY = placeholder.Y + placeholder.DesiredSize.Height / 2;

                ioGroup.RenderIoGroupFigure(drawingContext, new Point(offsetX, offsetY), IsSelected);
                drawingContext.DrawText(blockText, new Point(offsetX + ioGroup.TextPosition.X, offsetY + ioGroup.TextPosition.Y));
            }

            if (!IsCollapsed)
            {
                foreach (var item in drawingData)
                {
                    // Each connector is an open figure, so no closing edge is drawn back to its
                    // start.
                    var placeholderFigure = new PathFigure();
                    placeholderFigure.StartPoint = item.StartingPoint;
                    item.PathSegments.ToList().ForEach(segment => placeholderFigure.Segments.Add(segment));
                    placeholderFigure.IsClosed = false;
                    drawingContext.DrawGeometry(null, new Pen(item.BorderBrush, 1),
                                                new PathGeometry(new List<PathFigure>() { placeholderFigure }));
                }
            }

            // Returning here skips the header. Otherwise the header band is drawn last, on top of
            // the body.
            if (string.IsNullOrEmpty(Text))
                return;

            // Centres the title vertically in the header, but never above y = 1. A header of 24
            // with text of height 14 gives y = 5.
            var titleOffset = new Point(1, Math.Max(_headerHeight / 2 - _headerText.Height / 2, 1));
            drawingContext.DrawRectangle(headerBackground, null, new Rect(1, 1, DefaultSize.Width - 2, (_headerHeight + 1)));
            drawingContext.DrawText(_headerText, titleOffset);
        }

        /// <summary>
        /// Exposes the same outline OnRender draws to other code in the assembly.
        /// </summary>
        internal PathFigure CreateParentRect(out List<PlaceholderDrawingData> drawingData)
        {
            return GetLeftArrowPathFigure(-1, out drawingData);
        }
    }
}
