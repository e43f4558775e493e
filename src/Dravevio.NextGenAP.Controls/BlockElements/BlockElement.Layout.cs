using System;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.Components;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.Models.Pathfinding;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    public partial class BlockElement
    {
        /// <summary>
        /// AffectsRender makes a new caption redraw the block.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(BlockElement),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The handle shown above the block while it is selected and inputs can be added.
        /// </summary>
        private SelectionHandle _selectionHandle;

        /// <summary>
        /// The height of the header that shows <see cref="Text"/>.
        /// </summary>
        private double _headerHeight;

        /// <summary>
        /// Whether the block follows the changes of its connections.
        /// </summary>
        private bool _isTrackingConnectionsChanged;

        /// <summary>
        /// Gets or sets the caption of the block, shown in its header.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Gets the number of inputs that can still be added to an extendable block.
        /// </summary>
        public int AddableInputs => IsExtendable ? Math.Max(0, MaxVisibleInputCount - VisibleInputPlaceholders.Count) : 0;

        /// <summary>
        /// Gets or sets whether the block is drawn without the arrows of its inputs.
        /// </summary>
        public bool IsCollapsed { get; set; }

        /// <summary>
        /// Gets or sets whether the block lies above the other blocks of its diagram.
        /// </summary>
        public bool IsProtected { get; set; }

        /// <summary>
        /// Gets or sets how the block shows its connections.
        /// </summary>
        public ConnectionModeType ConnectionModeType { get; set; }

        /// <summary>
        /// Moves the block to the nearest point of the diagram's grid.
        /// </summary>
        public void CorrectionForSnapping()
        {
            // Math.Round rounds halves to even. With a grid size of 10, X = 25 snaps to 20 and X =
            // 35 snaps to 40.
            X = Math.Round(X / Pathfinder.GridSize) * Pathfinder.GridSize;
            Y = Math.Round(Y / Pathfinder.GridSize) * Pathfinder.GridSize;
        }

        /// <summary>
        /// Adds the behaviors that show the values of the block while the drive runs; a plain block has none.
        /// </summary>
        protected virtual void InitializeDataVisBehavior(BehaviorCollection behaviors)
        {
            // Hook for blocks that show their values.
        }

        /// <summary>
        /// Sets the size of the block from its visible inputs; when the number of outputs changed by
        /// <paramref name="delta"/>, the diagram makes room for the new size.
        /// </summary>
        private void SetSize(int delta)
        {
            HandleHeaderText();
            InvalidateMeasure();
            InvalidateVisual();

            var host = this.GetParent<DiagramHost>();
            // Only a change in the output count, on a block inside a diagram host, asks the
            // diagram to make room.
            if (delta != 0 && host != null)
            {
                Messager.Instance.Publish(new BlockSizeChangedMessage(this, host));
            }
        }

        /// <summary>
        /// Links every placeholder, its io element and the diagram output placeholder of the io element to the block,
        /// and gives every output placeholder an io element.
        /// </summary>
        private void SetPlaceholdersIoElements()
        {
            // While either placeholder list is missing there is nothing to link.
            if (InputPlaceholders == null || _outputPlaceholders == null)
            {
                return;
            }

            // Every output placeholder without an io element gets its own deep copy of the main
            // output's io element. The list is taken before any io element is set.
            foreach (var placeholder in _outputPlaceholders.Where(p => p.IoElement == null && OutputPlaceholder?.IoElement != null).ToList())
            {
                placeholder.SetIoElement(OutputPlaceholder.IoElement.DeepCopy() as BaseIoElement);
            }

            foreach (var placeholder in InputPlaceholders.Concat(_outputPlaceholders))
            {
                placeholder.ParentBlock = this;

                if (placeholder.IoElement is BaseBlockIoElement ioElement && ioElement.DiagramOutputPlaceholder != null)
                {
                    ioElement.DiagramOutputPlaceholder.ParentBlock = this;
                    ioElement.DiagramOutputPlaceholder.ParentIoElement = ioElement;
                }
            }
        }

        /// <summary>
        /// Shows the inputs up to <see cref="MaxVisibleInputCount"/> and hides the others.
        /// </summary>
        private void SetPlaceHolderVisibility()
        {
            if (InputPlaceholders == null)
            {
                return;
            }

            for (var index = 0; index < InputPlaceholders.Count; index++)
            {
                // Inputs past MaxVisibleInputCount stay in InputPlaceholders but are collapsed.
                // Example: 10 placeholders with a maximum of 8 hide indices 8 and 9.
                InputPlaceholders[index].Visibility = index < MaxVisibleInputCount ? Visibility.Visible : Visibility.Collapsed;
            }

            HandleHeaderText();
            InvalidateMeasure();
        }

        /// <summary>
        /// Gives an extendable block the inputs of its first additive input groups, up to
        /// <see cref="MinVisibleInputCount"/>.
        /// </summary>
        private void CreateIoPlaceholder()
        {
            if (IsExtendable && InputPlaceholders.Count < MinVisibleInputCount)
            {
                // This call only adds inputs, so no connection messages are needed.
                SetInputCount(MinVisibleInputCount);
            }
        }

        /// <summary>
        /// Removes the placeholders and io elements the block shows, so that the next layout shows the current ones.
        /// </summary>
        private void RemovePreviousInputsAndOutputs()
        {
            InternalChildren.Clear();
            InvalidateMeasure();
        }

        /// <summary>
        /// Links an input placeholder to the block.
        /// </summary>
        private void AddInputIoElement(BlockIoPlaceholder placeholder)
        {
            placeholder.ParentBlock = this;
            placeholder.IsPrintMode = IsPrintMode;
        }

        /// <summary>
        /// Removes the input placeholders the block shows, and their io elements.
        /// </summary>
        private void RemoveInputIoElements()
        {
            // The matches are copied first, so removing children does not change the sequence
            // being enumerated.
            foreach (var placeholder in InternalChildren.OfType<BlockIoPlaceholder>().Where(p => p.Type == BlockIoPlaceholderType.Input).ToList())
            {
                InternalChildren.Remove(placeholder);
                if (placeholder.IoElement != null)
                {
                    InternalChildren.Remove(placeholder.IoElement);
                }
            }
        }

        /// <summary>
        /// Gives the extension handle its size again and lays the block out anew.
        /// </summary>
        private void ResetNewExtensionHandleSize()
        {
            ExtensionHandle.Size = ExtensionHandle.HandleSize;
            ExtensionHandle.InvalidateMeasure();
            InvalidateMeasure();
        }

        /// <summary>
        /// Orders the io elements of the visible inputs as the inputs are ordered.
        /// </summary>
        private void SortHashSet()
        {
            // ToList runs the deferred OrderBy before Clear empties its source. Entries whose key
            // is not in InputPlaceholders get index -1 and sort first.
            var sorted = _inputIoElements.OrderBy(entry => InputPlaceholders.IndexOf(entry.Key)).ToList();
            _inputIoElements.Clear();
            sorted.ForEach(entry => _inputIoElements.Add(entry.Key, entry.Value));
        }

        /// <summary>
        /// Gets whether <paramref name="state"/> belongs to a sequence chart, whose connections then depend on the block.
        /// </summary>
        private bool IsSequenceActive(SequenceStateElement state)
        {
            return state?.SequenceHost != null;
        }

        /// <summary>
        /// Links the outputs after they have changed.
        /// </summary>
        private void HandleOutputAdded()
        {
            SetPlaceholdersIoElements();
        }

        /// <summary>
        /// Removes an output placeholder and its io element from what the block shows; the next layout adds them again.
        /// </summary>
        private void HandleOutputRemoved(BlockIoPlaceholder placeholder)
        {
            InternalChildren.Remove(placeholder);
            if (placeholder.IoElement != null)
            {
                InternalChildren.Remove(placeholder.IoElement);
            }
        }

        /// <summary>
        /// Switches the io elements of the block between showing their values, while the diagram is not edited, and
        /// showing their names, while it is.
        /// </summary>
        private void ToggleMonitoringState()
        {
            // Without a host, the io elements use the normal display mode.
            var mode = this.GetParent<DiagramHost>()?.WorkModeDisplayMode ?? IoDisplayMode.Normal;
            foreach (var ioElement in InputPlaceholders.Concat(_outputPlaceholders).Select(p => p.IoElement).Where(io => io != null))
            {
                ioElement.DisplayMode = mode;
            }
        }

        /// <summary>
        /// Switches the io elements of the block to the new work mode of its host, and lays the block out and draws it again.
        /// </summary>
        public override void WorkModeChanged()
        {
            // The io elements get the new mode before the base handling runs.
            ToggleMonitoringState();
            base.WorkModeChanged();
        }

        /// <summary>
        /// Follows a change of the block's connections, while the block tracks them.
        /// </summary>
        private void OnConnectionsChanged(object sender, RoutedEventArgs e)
        {
            // AddDiagramOutput switches tracking off while it moves outputs, so those intermediate
            // changes are ignored here.
            if (!_isTrackingConnectionsChanged)
            {
                return;
            }

            OnNewExtensionClick(sender, e);
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Releases the io elements the block gathered for its layout.
        /// </summary>
        private void UnloadSignals()
        {
            _inputIoElements.Clear();
            _outputIoElements.Clear();
        }
    }
}
