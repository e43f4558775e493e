using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
    /// <summary>
    /// The handle on top of a selected block that can be extended by inputs.
    /// </summary>
    public class SelectionHandle : BaseElement
    {
        private static readonly Size HandleSize = new Size(20, 8);

        public static readonly DependencyProperty SelectHandleProperty = DependencyProperty.Register(
            nameof(SelectHandle), typeof(bool), typeof(SelectionHandle),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets whether the handle is shown, i.e. whether its block is selected.
        /// </summary>
        public bool SelectHandle
        {
            get => (bool)GetValue(SelectHandleProperty);
            set => SetValue(SelectHandleProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return HandleSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return HandleSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!SelectHandle || IsPrintMode)
            {
                return;
            }

            var brush = FindResource("IG05DarkBlue") as Brush;
            drawingContext.DrawRoundedRectangle(brush, null, new Rect(HandleSize), HandleSize.Height / 2, HandleSize.Height / 2);
        }
    }
}
