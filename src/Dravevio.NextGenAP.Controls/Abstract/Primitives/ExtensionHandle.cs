/*
 * A thin rounded bar that is dragged through an attached behaviour, with its size fixed by a
 * settable Size property instead of by layout. It carries groups of typed inputs and three index
 * values for other code. Nothing in this class reads those values. The bar is painted with a brush
 * from a merged resource dictionary, over a wider transparent band.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Colors = System.Windows.Media.Colors;

namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
    public class ExtensionHandle : BaseElement
    {
        /// <summary>
        /// A group is only a list of inputs, and the list is created with the group, so it starts
        /// empty rather than null.
        /// </summary>
        public class AdditiveInputGroup
        {
            public List<AdditiveInput> Inputs = new List<AdditiveInput>();
        }

        /// <summary>
        /// Each input pairs a name with a kind, either boolean or numeric.
        /// </summary>
        public class AdditiveInput
        {
            public enum InputType
            {
                Boolean,
                Numeric
            }

            public string Name { get; set; }
            public InputType Type { get; set; }
        }

        private List<AdditiveInputGroup> _additiveInputGroups;

        private int _nextAdditiveInputGroup;
        private int _nextAdditiveInputInOnlyInputGroup;


        public ExtensionHandle()
        {
            // Merging this dictionary into the element's own resources gives the FindResource call
            // in OnRender a place to find the brush key.
            Resources.MergedDictionaries.Add(ResourceDictionaries.ColorsAndBrushes);


            // Starting with an empty list means callers can add groups without checking for null
            // first.
            AdditiveInputGroups = new List<AdditiveInputGroup>();
        }


        public List<AdditiveInputGroup> AdditiveInputGroups
        {
            get => _additiveInputGroups;
            set => _additiveInputGroups = value;
        }

        public int NextAdditiveInputGroup
        {
            get => _nextAdditiveInputGroup;
            set => _nextAdditiveInputGroup = value;
        }

        public int NextAdditiveInputInOnlyInputGroup
        {
            get => _nextAdditiveInputInOnlyInputGroup;
            set => _nextAdditiveInputInOnlyInputGroup = value;
        }

        public int DestinationIndexForNextAdditiveInputGroup;

        // The size of a handle that has not been dragged.
        internal static readonly Size HandleSize = new Size(58, 3);

        // Gets or sets the position of the handle on its block.
        public Point Location
        {
            get => Position;
            // Writes pass the two coordinates separately to SetCurrent instead of assigning
            // Position, while reads return Position directly.
            set => SetCurrent(value.X, value.Y);
        }

        // Gets or sets the size of the handle.
        public Size Size { get; set; } = HandleSize;

        /// <summary>
        /// Dragging is provided by the attached behaviour; this class has no mouse handling of its
        /// own.
        /// </summary>
        protected override void InitializeBehaviors(BehaviorCollection behaviors)
        {
            behaviors.Add(new ExtensionHandleDragBehavior());
        }

        /// <summary>
        /// Measure and arrange both return Size, so the control is exactly as large as that
        /// property says, whatever space the layout offers.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return Size;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return Size;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush selectedBrushToUse = FindResource("IG05DarkBlue") as Brush;
            var colorTransparent = new SolidColorBrush(Colors.Transparent);

            // The transparent band reaches 5 units above and below the bar. With the default 58 by
            // 3 it covers (0, -5, 58, 13). A non-null brush, even a transparent one, is hit-tested
            // in WPF, so this widens the area that can be grabbed.
            drawingContext.DrawRoundedRectangle(colorTransparent, null,
                new Rect(0, -5, DesiredSize.Width, DesiredSize.Height + 10), DesiredSize.Height / 2,
                DesiredSize.Height / 2);

            // The visible bar uses a corner radius of half its height, 1.5 for the default size,
            // which gives fully rounded ends.
            drawingContext.DrawRoundedRectangle(selectedBrushToUse, null,
                new Rect(0, 0, DesiredSize.Width, DesiredSize.Height), DesiredSize.Height / 2,
                DesiredSize.Height / 2);
        }
    }
}
