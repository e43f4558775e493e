namespace d3qv2yT6FHex920gYR
{
    using Dravevio.NextGenAP.Controls.Hosts;
    using System.Windows;

    /// <summary>
    /// Draws the rectangle the user drags with the mouse on a diagram host, and selects the elements in it.
    /// </summary>
    internal partial class ClpLTsatqxLs1BpQhG
    {
        /// <summary>
        /// The diagram host the rectangle is drawn on.
        /// </summary>
        private readonly DiagramHost tFEB88OL79;

        /// <summary>
        /// Whether the mouse button is down on the host.
        /// </summary>
        private bool baoBJMhDRf;

        /// <summary>
        /// The corner where the rectangle started.
        /// </summary>
        private Point PqpBlaXgn5;

        /// <summary>
        /// The corner at the mouse.
        /// </summary>
        private Point YYeB92cIHY;

        public ClpLTsatqxLs1BpQhG(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
            tFEB88OL79 = (DiagramHost)adornedElement;
            tFEB88OL79.MouseLeftButtonDown += OnHostMouseDown;
            tFEB88OL79.MouseMove += OnHostMouseMove;
            tFEB88OL79.MouseLeftButtonUp += OnHostMouseUp;
        }
    }
}
