namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    using Dravevio.NextGenAP.Controls.Hosts;
    using System.Windows;

    /// <summary>
    /// Draws the rectangle the user drags with the mouse on a diagram host, and selects the elements in it.
    /// </summary>
    internal partial class SelectionRectangleAdorner
    {
        /// <summary>
        /// The diagram host the rectangle is drawn on.
        /// </summary>
        private readonly DiagramHost _host;

        /// <summary>
        /// Whether the mouse button is down on the host.
        /// </summary>
        private bool _isMouseDown;

        /// <summary>
        /// The corner where the rectangle started.
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// The corner at the mouse.
        /// </summary>
        private Point _endPoint;

        /// <summary>
        /// The adorned element must be a DiagramHost, or the cast below throws.
        /// </summary>
        public SelectionRectangleAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Not hit-testable, so clicks reach the host and its elements underneath and the
            // handlers below keep getting the mouse events.
            IsHitTestVisible = false;
            _host = (DiagramHost)adornedElement;
            _host.MouseLeftButtonDown += OnHostMouseDown;
            _host.MouseMove += OnHostMouseMove;
            _host.MouseLeftButtonUp += OnHostMouseUp;
        }
    }
}
