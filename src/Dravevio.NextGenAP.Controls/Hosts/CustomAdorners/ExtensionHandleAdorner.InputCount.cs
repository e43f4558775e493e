/*
 * Turns a vertical drag of a block's extension handle into a new input count and draws a preview
 * of the block at that count. SetElementForCopy must run first, because it stores the block,
 * derives the height limits and makes the copy; every other method here reads that block. Each
 * UpdateAdorner call moves the drag point into block coordinates, recomputes the count by stepping
 * 45 units of height per input or per whole group away from the block's current height, applies
 * the count to the copy and redraws. OnRender clamps the drag point to the height limits and draws
 * the copy's outline with a round mark at the point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class ExtensionHandleAdorner : AccessableAdorner
    {
        /// <summary>
        /// Runs for each drag move; the copy is updated before InvalidateVisual so that the next
        /// OnRender draws the new count.
        /// </summary>
        public void UpdateAdorner(Point point)
        {
            SetCurrentDraggingPoint(point);

            UpdateElementCopy();

            InvalidateVisual();
        }

        /// <summary>
        /// The bounds add the hidden placeholders to the visible limits, matching the total
        /// InputPlaceholders count the evaluation starts from; with Min 2, Max 6 and 1 hidden,
        /// results are kept within 3 to 7.
        /// </summary>
        public int GetNewInputCount()
        {
            var newInputCount = GetNewInputCountAfterAdditiveInputEvaluations();

            if (newInputCount < elementForCopy.MinVisibleInputCount + elementForCopy.HiddenInputPlaceholders.Count)
            {
                newInputCount = elementForCopy.MinVisibleInputCount + elementForCopy.HiddenInputPlaceholders.Count;
            }

            if (newInputCount > elementForCopy.MaxVisibleInputCount + elementForCopy.HiddenInputPlaceholders.Count)
            {
                newInputCount = elementForCopy.MaxVisibleInputCount + elementForCopy.HiddenInputPlaceholders.Count;
            }

            return newInputCount;
        }

        private int GetNewInputCountAfterAdditiveInputEvaluations()
        {
            // With no additive groups the block keeps its current count.
            var newInputCount = elementForCopy.InputPlaceholders.Count;

            if (elementForCopy.ExtensionHandle.AdditiveInputGroups.Count == 1)
            {
                GetInputCountForOnlyAdditiveInputGroup(out newInputCount);
            }
            else if (elementForCopy.ExtensionHandle.AdditiveInputGroups.Count > 1)
            {
                GetInputCountForCompleteAdditiveInputGroups(out newInputCount);
            }

            return newInputCount;
        }

        /// <summary>
        /// Steps whole groups away from the block's current height, 45 per input, and keeps the
        /// count of the last group whose edge the drag point has passed. Example going down:
        /// ActualHeight 200, next groups of 2 and 3 inputs, point at 300; the first ends at 290 and
        /// is taken (+2), the second ends at 425 and is not.
        /// </summary>
        private void GetInputCountForCompleteAdditiveInputGroups(out int newInputCount)
        {
            newInputCount = elementForCopy.InputPlaceholders.Count;
            var resultInputCount = elementForCopy.InputPlaceholders.Count;
            double reachedHeight;
            double currentHeight = reachedHeight = elementForCopy.ActualHeight;

            // Drag direction is judged against the start point; an unchanged Y falls into the
            // removing branch.
            if (currentDraggingPoint.Y > startDraggingPoint.Y)
            {
                for (var groupId = elementForCopy.ExtensionHandle.NextAdditiveInputGroup; groupId < elementForCopy.ExtensionHandle.AdditiveInputGroups.Count; groupId++)
                {
                    var inputsInGroup = elementForCopy.ExtensionHandle.AdditiveInputGroups[groupId].Inputs.Count;
                    var groupHeight = inputsInGroup * 45.0;
                    var groupEndHeight = currentHeight + groupHeight;
                    resultInputCount += inputsInGroup;

                    // Heights only grow in this loop, so once a group overshoots the point no
                    // later group can be taken.
                    if (groupEndHeight > reachedHeight && groupEndHeight <= currentDraggingPoint.Y)
                    {
                        reachedHeight = groupEndHeight;
                        newInputCount = resultInputCount;
                    }

                    currentHeight = groupEndHeight;
                }
            }
            else
            {
                // Going up, the groups before NextAdditiveInputGroup are removed in reverse.
                // Example: ActualHeight 300, point 280, previous groups of 3 and 2 inputs; the
                // 2-input group spans 210 to 300 and 300 >= 280, so it is removed; the 3-input
                // group's lower edge 210 is above 280, so the count drops by 2.
                for (var groupId = elementForCopy.ExtensionHandle.NextAdditiveInputGroup - 1; groupId >= 0; groupId--)
                {
                    var inputsInGroup = elementForCopy.ExtensionHandle.AdditiveInputGroups[groupId].Inputs.Count;
                    var groupHeight = inputsInGroup * 45.0;
                    var groupStartHeight = currentHeight - groupHeight;
                    resultInputCount -= inputsInGroup;

                    if (groupStartHeight < reachedHeight && groupStartHeight + groupHeight >= currentDraggingPoint.Y)
                    {
                        reachedHeight = groupStartHeight;
                        newInputCount = resultInputCount;
                    }

                    currentHeight = groupStartHeight;
                }
            }
        }

        /// <summary>
        /// Same stepping as for several groups, but one input at a time within the only group,
        /// starting at NextAdditiveInputInOnlyInputGroup.
        /// </summary>
        private void GetInputCountForOnlyAdditiveInputGroup(out int newInputCount)
        {
            newInputCount = elementForCopy.InputPlaceholders.Count;
            var resultInputCount = elementForCopy.InputPlaceholders.Count;
            var additiveInputGroup = elementForCopy.ExtensionHandle.AdditiveInputGroups[0];
            double currentHeight;
            double reachedHeight = currentHeight = elementForCopy.ActualHeight;

            if (currentDraggingPoint.Y > startDraggingPoint.Y)
            {
                for (var additiveInputId = elementForCopy.ExtensionHandle.NextAdditiveInputInOnlyInputGroup; additiveInputId < additiveInputGroup.Inputs.Count; additiveInputId++)
                {
                    var nextHeight = currentHeight + 45;
                    resultInputCount++;

                    if (nextHeight > reachedHeight && nextHeight <= currentDraggingPoint.Y)
                    {
                        reachedHeight = nextHeight;
                        newInputCount = resultInputCount;
                    }

                    currentHeight = nextHeight;
                }
            }
            else
            {
                // Example going up: ActualHeight 200, point 120; steps to 155 (200 >= 120, −1),
                // then 110 (155 >= 120, −2), then 65 (110 < 120, not taken), so the count drops by
                // 2.
                for (var additiveInputId = elementForCopy.ExtensionHandle.NextAdditiveInputInOnlyInputGroup; additiveInputId >= 0; additiveInputId--)
                {
                    var nextHeight = currentHeight - 45;
                    resultInputCount--;

                    if (nextHeight < reachedHeight && nextHeight + 45 >= currentDraggingPoint.Y)
                    {
                        reachedHeight = nextHeight;
                        newInputCount = resultInputCount;
                    }

                    currentHeight = nextHeight;
                }
            }
        }

        /// <summary>
        /// Returns whether the copy's measured height moved by at least 5 since the last change was
        /// recorded.
        /// </summary>
        private bool UpdateElementCopy()
        {
            var newInputCount = GetNewInputCount();

            if (elementCopy == null)
            {
                // The copy is recreated here only if SetElementForCopy has not made it.
                elementCopy = (BlockElement)elementForCopy.ShallowCopy();
                elementCopy.DetachBehaviors();
            }

            elementCopy.SetInputCount(newInputCount, false);
            // Measuring with unbounded space makes DesiredSize the copy's natural height for the
            // new count.
            elementCopy.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // lastCopyHeight is updated only on a change of 5 or more, so small drifts are
            // compared against the same stored height.
            if (Math.Abs(lastCopyHeight - elementCopy.DesiredSize.Height) < 5)
            {
                return false;
            }

            lastCopyHeight = elementCopy.DesiredSize.Height;
            return true;
        }

        public void SetCurrentDraggingPoint(Point currentPosition)
        {
            // Moves the point into block coordinates, shifted 22 to the right; the start point is
            // stored as given.
            currentDraggingPoint = currentPosition.Translate(-elementForCopy.X + 22, -elementForCopy.Y);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (elementCopy == null) return;

            var fillBrush = this.FindResource("Mint-600") as Brush;
            var pen = new Pen(this.FindResource("Mint-600") as Brush, 0.6);

            // The clamp writes back into currentDraggingPoint, so later count evaluations also see
            // the clamped Y.
            if (currentDraggingPoint.Y < minHeightElement)
            {
                currentDraggingPoint = new Point(currentDraggingPoint.X, minHeightElement);
            }

            if (currentDraggingPoint.Y >= maxHeightElement)
            {
                currentDraggingPoint = new Point(currentDraggingPoint.X, maxHeightElement);
            }

            var highlightGeometry = new PathGeometry(new List<PathFigure> { this.elementCopy.GetLeftArrowPathFigure(currentDraggingPoint.Y, out var placeholderData) });

            // Geometry and mark are built in block coordinates, so the block's position is pushed
            // once here.
            drawingContext.PushTransform(new TranslateTransform(elementForCopy.X, elementForCopy.Y));

            drawingContext.DrawGeometry(fillBrush, pen, highlightGeometry);

            var markBrush = this.FindResource("Mint-800") as Brush;
            // The mark is centred across the block and vertically on the drag point (Y − 6 with a
            // 12-high box); radii of half the height make it a circle.
            drawingContext.DrawRoundedRectangle(markBrush, null, new Rect(elementForCopy.DesiredSize.Width / 2 - outputCircle.Width / 2, currentDraggingPoint.Y - 6, outputCircle.Width, outputCircle.Height), outputCircle.Height / 2, outputCircle.Height / 2);

            // Pops the translation pushed above so later drawing is not offset.
            drawingContext.Pop();
        }

        internal void SetStartDraggingPoint(Point point)
        {
            startDraggingPoint = point;
        }

        internal void SetElementForCopy(BlockElement blockElement)
        {
            this.elementForCopy = blockElement;

            // Example: DesiredSize height 300 with 4 visible inputs gives 120 without them; Min 2
            // makes the lower limit 210 and Max 6 the upper limit 390.
            var heightWithoutVisibleInputs = elementForCopy.DesiredSize.Height - (elementForCopy.VisibleInputPlaceholders.Count * 45);
            minHeightElement = heightWithoutVisibleInputs + (elementForCopy.MinVisibleInputCount * 45);
            maxHeightElement = heightWithoutVisibleInputs + (elementForCopy.MaxVisibleInputCount * 45);

            // A fresh copy replaces any earlier one, so a new drag starts from the block's current
            // state.
            elementCopy = (BlockElement)elementForCopy.ShallowCopy();
            elementCopy.DetachBehaviors();
        }
    }
}
