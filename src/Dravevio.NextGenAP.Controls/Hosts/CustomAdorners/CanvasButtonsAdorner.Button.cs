using System.Windows;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class CanvasButtonsAdorner
    {
        /// <summary>
        /// The diagram host whose maximize and restore button the adorner draws.
        /// </summary>
        private readonly UIElement xmbBuwtRnF;

        /// <summary>
        /// The top left of the button.
        /// </summary>
        private Point Bt7BaA2nGY;

        /// <summary>
        /// Whether the button is pressed.
        /// </summary>
        private bool PCbBTwMAkw;

        /// <summary>
        /// Initializes a new instance of the <see cref="CanvasButtonsAdorner"/> class, which draws the maximize and
        /// restore button of <paramref name="host"/>.
        /// </summary>
        public CanvasButtonsAdorner(DiagramHost host)
            : base(host)
        {
            xmbBuwtRnF = host;
            MouseLeftButtonDown += HandleMouseDown;
            MouseLeftButtonUp += HandleMouseUp;
        }
    }
}
