using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop
{
    public partial class ExtensionHandleDragBehavior
    {
        /// <summary>
        /// Gets or sets the adorner of the extension handle being dragged; the drop behavior of the diagram updates it.
        /// </summary>
        public static ExtensionHandleAdorner ExtensionHandleAdorner { get; set; }
    }
}
