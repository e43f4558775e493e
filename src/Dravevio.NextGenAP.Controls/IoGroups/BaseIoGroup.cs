using System;
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core.BaseClasses;
using Core.Lib.Extensions;

namespace Dravevio.NextGenAP.Controls.IoGroups
{
    /// <summary>
    /// Base for the figures drawn next to a block's io group. Subclasses draw their own figure, and
    /// this class supplies the shared name text and the brushes.
    /// </summary>
    public abstract class BaseIoGroup : BaseElement
    {
        protected Brush _fillBrush;

        protected Brush _fillBrushWhenBlockSelected;

        protected BaseIoGroup()
        {
            // Brushes are looked up once, here. A later change to the resources does not reach an
            // existing instance, and `as` leaves a field null if the resource is not a Brush.
            _fillBrush = this.FindResource("WhiteBrush") as Brush;
            _fillBrushWhenBlockSelected = this.FindResource("HighlightColorBrush") as Brush;
        }

        /// <summary>
        /// Gets or sets the name of the io group.
        /// </summary>
        /// <value>The name of the io group.</value>
        public string IoGroupName { get; set; }

        /// <summary>
        /// Gets the relative position of the text to the point of origin of the enclosing block figure.
        /// </summary>
        /// <value>The relative position of the text.</value>
        public Point TextPosition { get; protected set; }

        /// <summary>
        /// Get the formatted text, for drawing on a <see cref="DrawingContext"/>.
        /// </summary>
        /// <returns>The formatted text.</returns>
        public FormattedText GetIoGroupName(bool blockIsSelected)
        {
            Brush brushToUse = blockIsSelected ? _fillBrushWhenBlockSelected : _fillBrush;

            string text = IoGroupName;
            // FormattedText throws on null text, so a missing name is drawn as empty text.
            if (text == null)
                text = string.Empty;

            return new FormattedText(text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                ResourceConstants.DefaultTypeface,
                10d,
                brushToUse,
                this.GetPixelsPerDip());
        }

        public abstract void RenderIoGroupFigure(DrawingContext drawingContext, Point point, bool blockIsSelected);

        public override BaseElement DeepCopy()
        {
            var copy = base.DeepCopy() as BaseIoGroup;
            // Returns null when the base copy is not a BaseIoGroup.
            if (copy == null)
                return null;

            copy.IoGroupName = IoGroupName == null ? null : String.Copy(IoGroupName);
            return copy;
        }
    }
}
