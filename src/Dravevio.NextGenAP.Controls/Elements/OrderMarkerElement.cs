/*
 * Draws a small marker showing an integer order number and flashes its colours whenever that
 * number changes. Setting Order re-measures the element, which rebuilds the text in
 * MeasureOverride, and OnRender then draws that text inside a right-triangle outline sized from
 * it. Changing from one positive order to another raises OrderChanged, and the constructor binds
 * that event to a background-plus-foreground animation. Background is a per-element clone of the
 * DefaultMarkedBrush resource, reset again whenever print mode changes.
 */
using Dravevio.NextGenAP.Core.Animation;
using Dravevio.NextGenAP.Core.Animation.AnimationParameters;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Controls.Resources;
using Core.Lib.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Elements
{
    internal class OrderMarkerElement : BaseElement
    {
        /// <summary>
        /// Default -1 means no order is assigned yet, so the first real assignment does not trigger
        /// the change animation.
        /// </summary>
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(int), typeof(OrderMarkerElement), new PropertyMetadata(-1, new PropertyChangedCallback(OrderMarkerElement.OnOrderChanged)));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(OrderMarkerElement), new PropertyMetadata(Brushes.Black));
        public static readonly RoutedEvent OrderChangedEvent = EventManager.RegisterRoutedEvent("OrderChanged", RoutingStrategy.Direct, typeof(RoutedEventArgs), typeof(OrderMarkerElement));

        private FormattedText formattedText;
        /// <summary>
        /// Space added on each side of the text, so the width is the text width plus 4.
        /// </summary>
        private int horizontalPadding = 2;
        /// <summary>
        /// Fixed marker height in device-independent units, independent of the text height.
        /// </summary>
        private int markerHeight = 11;

        static OrderMarkerElement()
        {
            // Replaces the inherited print-mode metadata so that toggling print mode in either
            // direction restores the background brush.
            BaseElement.IsPrintModeProperty.OverrideMetadata(typeof(OrderMarkerElement), new PropertyMetadata(false, new PropertyChangedCallback(OrderMarkerElement.OnIsPrintModeChanged)));
        }

        public OrderMarkerElement()
        {
            // Places the transform origin at the bottom-right corner, where the marker's vertical
            // edge meets its base.
            base.RenderTransformOrigin = new Point(1.0, 1.0);
            // The clone gives this element its own brush for the background animation, instead of
            // the shared resource instance.
            SolidColorBrush solidColorBrush = (base.FindResource("DefaultMarkedBrush") as SolidColorBrush).Clone();
            SolidColorBrush markedBrush = base.FindResource("DefaultMarkedBrush") as SolidColorBrush;
            Background = solidColorBrush;
            Foreground = new SolidColorBrush(Colors.Black);

            // When OrderChanged fires, the background animates from the marked colour to this
            // element's brush colour over 3 s, and the foreground goes to white over 1.5 s.
            AnimationManager.SetAnimationOnEvent(this, OrderMarkerElement.OrderChangedEvent, new AggregateAnimationParameters(new BaseAnimationParameters[]
            {
                new BackgroundAnimationParameters(TimeSpan.FromMilliseconds(3000.0), 0.8, markedBrush.Color, solidColorBrush.Color, 0),
                new ForegroundAnimationParameters(TimeSpan.FromMilliseconds(1500.0), Colors.White, Colors.White, 0)
            }));
        }

        protected override void OnUnloaded()
        {
            // Clears the triggers on this element before the base unload logic runs.
            base.Triggers.Clear();
            base.OnUnloaded();
        }

        public int Order
        {
            get
            {
                return (int)base.GetValue(OrderMarkerElement.OrderProperty);
            }
            set
            {
                base.SetValue(OrderMarkerElement.OrderProperty, value);
            }
        }

        public Brush Foreground
        {
            get
            {
                return (Brush)base.GetValue(OrderMarkerElement.ForegroundProperty);
            }
            set
            {
                base.SetValue(OrderMarkerElement.ForegroundProperty, value);
            }
        }

        private static void OnIsPrintModeChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            OrderMarkerElement element = (OrderMarkerElement)d;
            // Replaces Background with a new clone of the resource, ignoring the new print-mode
            // value.
            Brush brush = (element.FindResource("DefaultMarkedBrush") as Brush).Clone();
            element.Background = brush;
        }

        private static void OnOrderChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            OrderMarkerElement element = (OrderMarkerElement)d;
            // The event is raised only when a positive order existed before, so a change from the
            // default -1 or from 0 does not animate.
            if ((int)e.OldValue > 0)
            {
                if (e.NewValue != e.OldValue)
                {
                    element.RaiseEvent(new RoutedEventArgs(OrderMarkerElement.OrderChangedEvent));
                }
            }
            // Re-measuring is needed because the text width, and therefore the marker width,
            // depends on the number of digits.
            element.InvalidateMeasure();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The text is built at 10-unit size with the current foreground and culture, and
            // OnRender reuses it.
            this.formattedText = new FormattedText(this.Order.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, ResourceConstants.DefaultTypeface, 10.0, this.Foreground, this.GetPixelsPerDip());
            // For example, a text width of 12 gives a 16 × 11 size.
            return new Size(this.formattedText.Width + 2 * this.horizontalPadding, this.markerHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Uses the measured size and ignores the size offered by the layout.
            return base.DesiredSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A selected marker is outlined with the marked brush, and any other marker with
            // MarkerDefaultBrush.
            Brush penBrush = this.IsSelected ? (base.FindResource("DefaultMarkedBrush") as Brush) : (base.FindResource("MarkerDefaultBrush") as Brush);
            Brush fillBrush = base.Background;
            // Points run from the top-right down to the bottom-right, then 9 units past the left
            // edge, and the figure closes back to the top-right, which gives a slanted left side.
            List<Point> points = new List<Point>
            {
                new Point(this.formattedText.Width + 2 * this.horizontalPadding, 0.0),
                new Point(this.formattedText.Width + 2 * this.horizontalPadding, this.markerHeight),
                new Point(-9.0, this.markerHeight)
            };
            PathFigure pathFigure = new PathFigure();
            PolyLineSegment polyLineSegment = new PolyLineSegment(points, true);
            pathFigure.Segments.Add(polyLineSegment);
            pathFigure.IsClosed = true;
            List<PathFigure> pathFigures = new List<PathFigure> { pathFigure };
            PathGeometry geometry = new PathGeometry(pathFigures);
            drawingContext.DrawGeometry(fillBrush, new Pen(penBrush, 1.0), geometry);
            // The text starts at the element's origin, inside the horizontal padding span.
            drawingContext.DrawText(this.formattedText, new Point(0.0, 0.0));
        }
    }
}
