/*
 * Builds the closed outline figure for a block's left side with its input placeholder shapes, and
 * clones block elements. GetLeftArrowPathFigure traces a rectangle through AddSegments, then walks
 * the visible inputs and lets each placeholder draw into the same figure while collecting its
 * drawing data. DeepCopy and ShallowCopy create a new instance of the runtime type by reflection.
 * They then rebuild its input and output placeholder collections from copies of this block's
 * placeholders and copy the extension handle state across. A test-only helper grows or trims the
 * input list directly.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.Models.Pathfinding;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    public partial class BlockElement : BaseElement, ISelectable, IOrdered
    {
        /// <summary>
        /// Returns the outline and, through intersectionPoints, one drawing-data entry per visible
        /// input that is non-null and has no CustomSize.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1129:DoNotUseDefaultValueTypeConstructor", Justification = "Compatbility")]
        internal PathFigure GetLeftArrowPathFigure(double cornerRadius, out List<PlaceholderDrawingData> intersectionPoints)
        {
            var leftArrow = new PathFigure();

            // The height is never smaller than the corner radius, so a large radius still fits
            // within the rectangle.
            var height = Math.Max(DefaultSize.Height, cornerRadius);

            double currentInputStartYPosition;
            double deltaOffset;

            intersectionPoints = new List<PlaceholderDrawingData>();

            // The figure's StartPoint is left at its default (0,0); these four lines trace the
            // top, right side, bottom and back to the bottom-left corner.
            AddSegments(leftArrow, 0, 0);
            AddSegments(leftArrow, DefaultSize.Width, 0);
            AddSegments(leftArrow, DefaultSize.Width, height);
            AddSegments(leftArrow, 0, height);

            // Walking from the last input to the first makes the points climb the left edge upward
            // from the bottom-left corner.
            for (var i = VisibleInputPlaceholders.Count - 1; i >= 0; i--)
            {
                // Each input slot is 45 units below the previous one. For example, with a header
                // height of 30 and i = 1, this gives 30 + 2 + 45 = 77; with a grid size of 10 the
                // remainder 7 is then added, plus 2, giving 86 before the placeholder height.
                currentInputStartYPosition = _headerHeight + 2 + 45 * i;

                deltaOffset = currentInputStartYPosition % Pathfinder.GridSize;

                currentInputStartYPosition += deltaOffset + 2;

                currentInputStartYPosition += VisibleInputPlaceholders[i].BlockIoElementBounds.Height;

                // The edge point is added for every index, including inputs that are skipped
                // below.
                AddSegments(leftArrow, 0, currentInputStartYPosition);

                var visibleInputPlaceholder = VisibleInputPlaceholders[i];

                if (visibleInputPlaceholder == null)
                {
                    continue;
                }

                var point = new Point(0, currentInputStartYPosition);

                // Custom-sized placeholders keep the plain edge point but get no drawn shape and
                // no drawing data.
                if (visibleInputPlaceholder.CustomSize != null)
                {
                    continue;
                }

                visibleInputPlaceholder.DrawBlockInputPlaceholder(leftArrow, point);

                intersectionPoints.Add(visibleInputPlaceholder.GetInputPlaceholderDrawingData(point));
            }

            // Closing the figure joins the last point back to the start at the top-left.
            leftArrow.IsClosed = true;

            return leftArrow;
        }

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1116:SplitParametersMustStartOnLineAfterDeclaration", Justification = "Compatibility")]
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1111:ClosingParenthesisMustBeOnLineOfLastParameter", Justification = "Compatibility")]
        private void AddSegments(PathFigure leftArrow, double x, double y)
        {
            leftArrow.Segments.Add(new LineSegment(
                new Point(x, y), true));
        }

        /// <summary>
        /// Builds a full copy whose placeholders are deep copies of this block's placeholders.
        /// </summary>
        public override BaseElement DeepCopy()
        {
            var t = GetType();
            BlockElement myClone;
            // If the runtime type has a public one-parameter constructor, it is given _blockType;
            // otherwise the parameterless constructor is used.
            if (t.GetConstructors().Any(x => x.GetParameters().Length == 1))
            {
                myClone = Activator.CreateInstance(t, new object[] { _blockType }) as BlockElement;
            }
            else
            {
                myClone = Activator.CreateInstance(t) as BlockElement;
            }

            this.CopyMembers(myClone);

            if (myClone == null)
            {
                return null;
            }

            myClone._headerText = _headerText;

            // The clone's constructor may have created its own inputs; these are cleared and
            // replaced by a new collection of deep copies.
            myClone.InputPlaceholders.Clear();
            var inputCopies = InputPlaceholders.Select(p => (BlockIoPlaceholder)p.DeepCopy()).ToList();
            var placeholders = new ObservableCollection<BlockIoPlaceholder>();
            inputCopies.ForEach(placeholders.Add);
            myClone.InputPlaceholders = placeholders;

            myClone._outputPlaceholders.Clear();
            var outputCopies = _outputPlaceholders.Select(p => (BlockIoPlaceholder)p.DeepCopy()).ToList();
            placeholders = new ObservableCollection<BlockIoPlaceholder>();
            outputCopies.ForEach(placeholders.Add);
            // Outputs go through SetOutputPlaceholders. SetPlaceholdersIoElements runs only after
            // both collections are in place.
            myClone.SetOutputPlaceholders(placeholders);
            myClone.SetPlaceholdersIoElements();

            myClone.IsExtendable = IsExtendable;
            myClone.MinVisibleInputCount = MinVisibleInputCount;
            myClone.MaxVisibleInputCount = MaxVisibleInputCount;
            myClone.ExecutionId = ExecutionId;
            myClone.BlockIdentifier = BlockIdentifier;
            myClone.Text = Text;

            myClone.ExtensionHandle.AdditiveInputGroups.Clear();
            // The group entries are added as they are, not copied, so both blocks' lists refer to
            // the same group objects.
            ExtensionHandle.AdditiveInputGroups.ForEach(myClone.ExtensionHandle.AdditiveInputGroups.Add);

            myClone.ExtensionHandle.DestinationIndexForNextAdditiveInputGroup = ExtensionHandle.DestinationIndexForNextAdditiveInputGroup;
            myClone.ExtensionHandle.NextAdditiveInputInOnlyInputGroup = ExtensionHandle.NextAdditiveInputInOnlyInputGroup;
            myClone.ExtensionHandle.NextAdditiveInputGroup = ExtensionHandle.NextAdditiveInputGroup;
            myClone.ExtensionHandle.Location = ExtensionHandle.Location;
            myClone.ExtensionHandle.Size = ExtensionHandle.Size;

            return myClone;
        }

        /// <summary>
        /// Builds a copy from shallow copies of the placeholders. Unlike DeepCopy, it does not
        /// carry over _headerText, ExecutionId or BlockIdentifier.
        /// </summary>
        public override BaseElement ShallowCopy()
        {
            var t = GetType();
            BlockElement myClone;
            if (t.GetConstructors().Any(x => x.GetParameters().Length == 1))
            {
                myClone = Activator.CreateInstance(t, new object[] { _blockType }) as BlockElement;
            }
            else
            {
                myClone = Activator.CreateInstance(t) as BlockElement;
            }

            // The fresh clone and the inputs its constructor made are unregistered before those
            // inputs are discarded below.
            myClone.Unregister();

            foreach (var p in myClone.InputPlaceholders)
            {
                p.Unregister();
            }

            myClone.InputPlaceholders.Clear();
            var inputs = InputPlaceholders.Select(p => (BlockIoPlaceholder)p.ShallowCopy()).ToList();
            var placeholders = new ObservableCollection<BlockIoPlaceholder>();
            inputs.ForEach(placeholders.Add);
            myClone.InputPlaceholders = placeholders;

            myClone._outputPlaceholders.Clear();
            var outputs = _outputPlaceholders.Select(p => (BlockIoPlaceholder)p.ShallowCopy()).ToList();
            placeholders = new ObservableCollection<BlockIoPlaceholder>();
            outputs.ForEach(placeholders.Add);
            myClone.SetOutputPlaceholders(placeholders);

            myClone.IsExtendable = IsExtendable;
            myClone.MinVisibleInputCount = MinVisibleInputCount;
            myClone.MaxVisibleInputCount = MaxVisibleInputCount;
            // Visibility is recomputed after the min and max visible counts are set, because it
            // depends on them.
            myClone.SetPlaceHolderVisibility();

            myClone.ExtensionHandle.AdditiveInputGroups.Clear();
            ExtensionHandle.AdditiveInputGroups.ForEach(myClone.ExtensionHandle.AdditiveInputGroups.Add);

            myClone.ExtensionHandle.DestinationIndexForNextAdditiveInputGroup = ExtensionHandle.DestinationIndexForNextAdditiveInputGroup;
            myClone.ExtensionHandle.NextAdditiveInputInOnlyInputGroup = ExtensionHandle.NextAdditiveInputInOnlyInputGroup;
            myClone.ExtensionHandle.NextAdditiveInputGroup = ExtensionHandle.NextAdditiveInputGroup;
            myClone.ExtensionHandle.Location = ExtensionHandle.Location;
            myClone.ExtensionHandle.Size = ExtensionHandle.Size;
            myClone.Text = Text;

            return myClone;
        }

        /// <summary>
        /// Makes the input count equal newInputCount. For example, with 5 inputs and a target of 3,
        /// the last two are removed. With 2 inputs and a target of 4, two are appended: analog for
        /// Numeric, digital for any other type. An equal count leaves the list unchanged.
        /// </summary>
        public void SetInputCountForNonExpandableBlocks_ONLY_UNIT_TESTS(int newInputCount, BlockType type)
        {
            if (newInputCount < InputPlaceholders.Count)
            {
                var deltaOffset = InputPlaceholders.Count - newInputCount;

                for (var i = 0; i < deltaOffset; i++)
                {
                    InputPlaceholders.RemoveAt(InputPlaceholders.Count - 1);
                }
            }

            if (newInputCount > InputPlaceholders.Count)
            {
                var missingCount = newInputCount - InputPlaceholders.Count;

                for (var i = 0; i < missingCount; i++)
                {
                    if (type == BlockType.Numeric)
                    {
                        InputPlaceholders.Add(new AnalogInputPlaceholder());
                    }
                    else
                    {
                        InputPlaceholders.Add(new DigitalInputPlaceholder());
                    }
                }
            }
        }
    }
}
