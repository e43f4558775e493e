using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IoGroups;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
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
        private bool RemoveCurrentBlockRuleConnections(SequenceStateElement state)
        {
            var hasBlockRule = false;
            foreach (var connection in ToWdeMr0JI)
            {
                if (!(connection is BaseBlockIoElement outputPlaceholder))
                    continue;

                if (outputPlaceholder.Placeholder == null)
                    continue;

                if (!(outputPlaceholder.Placeholder.FirstConnection is StateTransitionDiagramOutput output))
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
            POrdyElXXo.Clear();
            ToWdeMr0JI.Clear();
            VisualChildren.Clear();

            if (IsExtendable)
            {
                VisualChildren.Add(ExtensionHandle);
                ExtensionHandle.Measure(constraint);
            }

            if (AddableInputs > 0)
            {
                VisualChildren.Add(AxndCa5Q3m);
                AxndCa5Q3m.Measure(constraint);
            }

            foreach (var placeholder in _outputPlaceholders)
            {
                if (placeholder.FirstConnection == null)
                    placeholder.AddConnection(OutputPlaceholder.FirstConnection.Clone() as BaseIoElement);

                var i = (BaseBlockIoElement)placeholder.FirstConnection;
                ToWdeMr0JI.Add(i);
                VisualChildren.Add(i);
                VisualChildren.Add(placeholder);
                i.Measure(constraint);
                placeholder.Measure(constraint);
            }

            foreach (var placeholder in VisibleInputPlaceholders)
            {
                POrdyElXXo.Add(placeholder, null);
                VisualChildren.Add(placeholder);
                placeholder.Measure(constraint);

                if (placeholder.FirstConnection == null)
                    continue;

                var b = (BaseBlockIoElement)placeholder.FirstConnection;
                POrdyElXXo[placeholder] = b;
                VisualChildren.Add(b);
                b.Measure(constraint);
            }

            SortHashSet();

            return new Size(DefaultSize.Width, DefaultSize.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (IsExtendable)
            {
                ExtensionHandle.Arrange(new Rect(DefaultSize.Width / 2 - ExtensionHandle.DesiredSize.Width / 2, DefaultSize.Height - ExtensionHandle.DesiredSize.Height - 4, ExtensionHandle.DesiredSize.Width, ExtensionHandle.DesiredSize.Height));
            }

            if (AddableInputs > 0)
            {
                AxndCa5Q3m.Arrange(new Rect(DefaultSize.Width - AxndCa5Q3m.DesiredSize.Width, -AxndCa5Q3m.DesiredSize.Height, AxndCa5Q3m.DesiredSize.Width, AxndCa5Q3m.DesiredSize.Height));
            }

            return arrangeBounds;
        }

        private void ArrangeBlockIoElementRight(BaseBlockIoElement ioElement, int index)
        {
            var offsetX = ioElement.DesiredSize.Width + DefaultSize.Width;
            var offsetY = OutputPlaceholder.OffsetY + (index - 1) * 15d * 4d;
            offsetY += offsetY % 15d - ioElement.DesiredSize.Height / 2 + 5d;
            offsetX += offsetX % 15d;

            _outputPlaceholders[index].OffsetX = offsetX;
            _outputPlaceholders[index].OffsetY = offsetY;
            ioElement.OffsetX = offsetX;
            ioElement.OffsetY = offsetY;
            ioElement.Arrange(new Rect(offsetX, offsetY, ioElement.DesiredSize.Width, ioElement.DesiredSize.Height));
        }

        private void ArrangeBlockIoElementLeft(BaseBlockIoElement bioElement)
        {
            var offsetX = DefaultSize.Width - 2 * bioElement.DesiredSize.Width / 3;
            var offsetY = (DefaultSize.Height / ToWdeMr0JI.Count - bioElement.DesiredSize.Height) / 2;
            if (VisibleInputPlaceholders.Count == 1)
            {
                offsetY = VisibleInputPlaceholders[0].OffsetY;
            }
            else if (VisibleInputPlaceholders.Count > 1)
            {
                offsetY = (VisibleInputPlaceholders[1].OffsetY - VisibleInputPlaceholders[0].OffsetY) / 2 + VisibleInputPlaceholders[0].OffsetY;
            }

            offsetY += (offsetY % 15d) - bioElement.DesiredSize.Height / 2 + 5d;

            _outputPlaceholders[0].OffsetX = offsetX;
            _outputPlaceholders[0].OffsetY = offsetY;
            bioElement.OffsetX = offsetX;
            bioElement.OffsetY = offsetY;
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
            var headerBackground = (Brush)(FindResource("SignalBorderBrush") as Brush).GetAsFrozen();

            SetHeaderText();

            var parentRect = CreateParentRect(out var drawingData);
            drawingContext.DrawGeometry(fill, new Pen(stroke, 1),
                                        new PathGeometry(new List<PathFigure>() { parentRect }));

            foreach (var placeholder in VisibleInputPlaceholders)
            {
                var ioGroup = (BaseIoGroup)placeholder.IoGroup;
                if (ioGroup == null)
                    continue;

                var blockText = ioGroup.CreateFormattedText(IsSelected);
                blockText.Trimming = TextTrimming.CharacterEllipsis;
                blockText.MaxTextWidth = ((3 * DefaultSize.Width / 4) - 2);

                var offsetX = DefaultSize.Width / 4;
                var offsetY = placeholder.OffsetY + placeholder.DesiredSize.Height / 2;

                ioGroup.Render(drawingContext, new Point(offsetX, offsetY), IsSelected);
                drawingContext.DrawText(blockText, ioGroup.Layout.GetTextPosition(offsetX, offsetY));
            }

            if (!IsCollapsed)
            {
                foreach (var item in drawingData)
                {
                    var lipstickFigure = new PathFigure();
                    lipstickFigure.StartPoint = item.StartPoint;
                    item.Segments.ToList().ForEach(segment => lipstickFigure.Segments.Add(segment));
                    lipstickFigure.IsClosed = false;
                    drawingContext.DrawGeometry(null, new Pen(item.Stroke, 1),
                                                new PathGeometry(new List<PathFigure>() { lipstickFigure }));
                }
            }

            if (string.IsNullOrEmpty(HeaderText))
                return;

            var titleOffset = new Point(1, Math.Max(FwrdEtkLHf / 2 - u6tdm753g2.Height / 2, 1));
            drawingContext.DrawRectangle(headerBackground, null, new Rect(1, 1, DefaultSize.Width - 2, (FwrdEtkLHf + 1)));
            drawingContext.DrawText(u6tdm753g2, titleOffset);
        }

        internal PathFigure CreateParentRect(out List<PlaceholderDrawingData> drawingData)
        {
            return CreateParentRect(-1, out drawingData);
        }
    }
}
