using System;
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;

namespace Dravevio.NextGenAP.Core.BaseClasses.Dummy
{
    /// <summary>
    /// An io element that only holds a place: it draws nothing, has no label and stands for no io of the drive.
    /// </summary>
    public class DummyBlockIoElement : BaseBlockIoElement
    {
        private object _value;

        /// <inheritdoc />
        public override Type ValueType => typeof(object);

        /// <inheritdoc />
        public override object GetValue()
        {
            return _value;
        }

        /// <inheritdoc />
        public override void SetValue(object newValue)
        {
            _value = newValue;
        }

        /// <inheritdoc />
        protected override void InitializeValue()
        {
            _value = null;
        }

        /// <summary>
        /// Draws nothing: a dummy has no placeholder outline.
        /// </summary>
        public override void DrawInputPlaceholder(PathFigure figure, Point startPoint)
        {
            // A dummy takes no room on the block's outline.
        }

        /// <summary>
        /// Gets drawing data without segments, starting at <paramref name="startPoint"/>.
        /// </summary>
        public override PlaceholderDrawingData GetInputPlaceholderDrawingData(Point startPoint)
        {
            return new PlaceholderDrawingData { StartingPoint = startPoint, PathSegments = new PathSegmentCollection() };
        }

        /// <summary>
        /// Gives an empty outline.
        /// </summary>
        public override void DrawBlockIoElement(ref PathFigure figure)
        {
            figure = new PathFigure();
        }

        /// <summary>
        /// A dummy stays where it is: it has no stand-alone form.
        /// </summary>
        public override void ConvertsToStandAloneInput()
        {
            // Nothing to convert.
        }

        /// <inheritdoc />
        protected override Brush GetLabelBackgroundBrush()
        {
            return Brushes.Transparent;
        }

        /// <inheritdoc />
        protected override Brush GetLabelTextBoxBackgroundBrush()
        {
            return Brushes.Transparent;
        }

        /// <inheritdoc />
        protected override Brush GetLabelForegroundBrush()
        {
            return Brushes.Transparent;
        }
    }
}
