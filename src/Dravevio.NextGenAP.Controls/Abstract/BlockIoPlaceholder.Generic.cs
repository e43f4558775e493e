using Dravevio.NextGenAP.Controls.Event.ElementDroppedOnDiagramMessageHandlers;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// A placeholder that holds io elements of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">Type of the io elements the placeholder holds</typeparam>
    public abstract class BlockIoPlaceholder<T> : BlockIoPlaceholder where T : BaseIoElement
    {
        /// <summary>
        /// Initializes the placeholder for <typeparamref name="T"/> on a side of a block, holding <paramref name="ioElement"/>.
        /// </summary>
        /// <param name="ioElement">The io element it holds at first, or null</param>
        /// <param name="type">The side of the block</param>
        protected BlockIoPlaceholder(T ioElement, BlockIoPlaceholderType type)
        {
            _ioElementType = typeof(T);
            Type = type;
            InitializeShadowInstanceElement(typeof(T));

            if (ioElement != null)
            {
                SetIoElement(ioElement);
            }

            Messager.Instance.Subscribe<DeviceConfigurationChangedMessage>(Handle);
        }

        /// <summary>
        /// Gets the io element of the placeholder.
        /// </summary>
        public new T IoElement => base.IoElement as T;

        /// <summary>
        /// Handles a change of the drive's configuration: the io element is laid out and drawn again.
        /// </summary>
        /// <param name="message">The message</param>
        public virtual void Handle(DeviceConfigurationChangedMessage message)
        {
            IoElement?.InvalidateMeasure();
            InvalidateVisual();
        }

        /// <inheritdoc />
        protected override void OnIoElementSet(BaseIoElement ioElement)
        {
            switch (ioElement)
            {
                case BaseBlockIoElement blockIoElement:
                    blockIoElement.Placeholder = this;
                    break;
                case BaseDiagramOutputElement diagramOutput:
                    diagramOutput.DiagramOutputPlaceholder = this;
                    break;
            }
        }
    }
}
