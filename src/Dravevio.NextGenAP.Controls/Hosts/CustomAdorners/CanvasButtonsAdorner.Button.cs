using System.Windows;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class CanvasButtonsAdorner
    {
        /// <summary>
        /// The diagram host whose maximize and restore button the adorner draws.
        /// </summary>
        private readonly UIElement _host;

        /// <summary>
        /// The top left of the button.
        /// </summary>
        private Point _buttonPosition;

        /// <summary>
        /// Whether the button is pressed.
        /// </summary>
        private bool _isButtonPressed;

        /// <summary>
        /// Initializes a new instance of the <see cref="CanvasButtonsAdorner"/> class, which draws the maximize and
        /// restore button of <paramref name="host"/>.
        /// </summary>
        public CanvasButtonsAdorner(DiagramHost host)
            : base(host)
        {
            _host = host;
            // A press only marks the button as pressed. The maximize toggle happens on release, in
            // HandleMouseUp.
            MouseLeftButtonDown += HandleMouseDown;
            MouseLeftButtonUp += HandleMouseUp;
        }
    }
}
