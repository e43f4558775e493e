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
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(int), typeof(OrderMarkerElement), new PropertyMetadata(-1, new PropertyChangedCallback(OrderMarkerElement.OnOrderChanged)));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(OrderMarkerElement), new PropertyMetadata(Brushes.Black));
        public static readonly RoutedEvent OrderChangedEvent = EventManager.RegisterRoutedEvent("OrderChanged", RoutingStrategy.Direct, typeof(RoutedEventArgs), typeof(OrderMarkerElement));

        private FormattedText formattedText;
        private int horizontalPadding = 2;
        private int markerHeight = 11;

        static OrderMarkerElement()
        {
            BaseElement.IsPrintModeProperty.OverrideMetadata(typeof(OrderMarkerElement), new PropertyMetadata(false, new PropertyChangedCallback(OrderMarkerElement.OnIsPrintModeChanged)));
        }

        public OrderMarkerElement()
        {
            base.RenderTransformOrigin = new Point(1.0, 1.0);
            SolidColorBrush solidColorBrush = (SolidColorBrush)(base.FindResource("DefaultMarkedBrush") as SolidColorBrush).Clone();
            SolidColorBrush markedBrush = base.FindResource("DefaultMarkedBrush") as SolidColorBrush;
            Background = solidColorBrush;
            Foreground = new SolidColorBrush(Colors.Black);

            AnimationManager.SetAnimationOnEvent(this, OrderMarkerElement.OrderChangedEvent, new AggregateAnimationParameters(new BaseAnimationParameters[]
            {
                new BackgroundAnimationParameters(TimeSpan.FromMilliseconds(3000.0), 0.8, markedBrush.Color, solidColorBrush.Color, 0),
                new ForegroundAnimationParameters(TimeSpan.FromMilliseconds(1500.0), Colors.White, Colors.White, 0)
            }));
        }

        protected override void OnUnloaded()
        {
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

        private static void OnIsPrintModeChanged(object b, DependencyPropertyChangedEventArgs c)
        {
            OrderMarkerElement element = (OrderMarkerElement)b;
            Brush brush = (element.FindResource("DefaultMarkedBrush") as Brush).Clone();
            element.Background = brush;
        }

        private static void OnOrderChanged(object b, DependencyPropertyChangedEventArgs c)
        {
            OrderMarkerElement element = (OrderMarkerElement)b;
            if ((int)c.OldValue > 0)
            {
                if (c.NewValue != c.OldValue)
                {
                    element.RaiseEvent(new RoutedEventArgs(OrderMarkerElement.OrderChangedEvent));
                }
            }
            element.InvalidateMeasure();
        }

        protected override Size MeasureOverride(Size b)
        {
            this.formattedText = new FormattedText(this.Order.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, ResourceConstants.DefaultTypeface, 10.0, this.Foreground, this.GetPixelsPerDip());
            return new Size(this.formattedText.Width + (double)(2 * this.horizontalPadding), (double)this.markerHeight);
        }

        protected override Size ArrangeOverride(Size b)
        {
            return base.DesiredSize;
        }

        protected override void OnRender(DrawingContext b)
        {
            Brush penBrush = this.IsSelected ? (base.FindResource("DefaultMarkedBrush") as Brush) : (base.FindResource("MarkerDefaultBrush") as Brush);
            Brush fillBrush = base.Background;
            List<Point> points = new List<Point>
            {
                new Point(this.formattedText.Width + (double)(2 * this.horizontalPadding), 0.0),
                new Point(this.formattedText.Width + (double)(2 * this.horizontalPadding), 11.0),
                new Point(-9.0, 11.0)
            };
            PathFigure PathFigure = new PathFigure();
            PolyLineSegment PolyLineSegment = new PolyLineSegment(points, true);
            PathFigure.Segments.Add(PolyLineSegment);
            PathFigure.IsClosed = true;
            List<PathFigure> pathFigures = new List<PathFigure> { PathFigure };
            PathGeometry g = new PathGeometry(pathFigures);
            b.DrawGeometry(fillBrush, new Pen(penBrush, 1.0), g);
            b.DrawText(this.formattedText, new Point(0.0, 0.0));
        }
    }
}
