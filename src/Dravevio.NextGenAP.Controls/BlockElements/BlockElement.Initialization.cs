using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Behaviors;
using Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Models.Events;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    /// <summary>
    /// Elements are all childs of a diagramhost
    /// These elements do have one or more place holders
    /// </summary>
    public partial class BlockElement : BaseElement, ISelectable, IOrdered
    {
        /// <summary>
        /// Called when the vis data of the block changes
        /// </summary>
        private void HandleVisDataUpdated()
        {
            // Handle the height
            HandleHeaderText();

            // Update the outputs
            _outputPlaceholders.ToList().ForEach(HandleOutputRemoved);

            //// Update the diagram output
            foreach (var placeHolder in GetAdditionalOutputs())
            {
                var host = this.GetParent<DiagramHost>();
                if (host == null)
                {
                    continue;
                }

                // Is there any line leading to this point?
                if (host.GetConnections(placeHolder).Any())
                {
                    continue;
                }
                // Only additional outputs with no connection get their dynamic connections to the
                // main output reset.
                host.ResetDynamicConnectionsBetween(OutputPlaceholder, placeHolder);
            }
            if (_outputPlaceholders.Any())
            {
                // Set the block type
                _blockType = (OutputPlaceholder is NumericOutputPlaceholder) ? BlockType.ClosedLoop : BlockType.SingleLoop;
            }
            ToggleMonitoringState();
            InvalidateMeasure();
            InvalidateVisual();
            // Outputs are re-added after the measure is invalidated.
            HandleOutputAdded();
        }

        /// <summary>
        /// Handles the header text.
        /// </summary>
        private void HandleHeaderText()
        {
            // InitializeDefaults calls this from the constructor before InputPlaceholders and
            // _outputIoElements are assigned. These guards then keep the 60x60 default.
            if (InputPlaceholders == null)
            {
                return;
            }
            if (_outputIoElements == null)
            {
                return;
            }
            // Set the header text
            SetHeaderText();
            // Depending on extended or not
            var defaultSize = 45 * VisibleInputPlaceholders.Count + _headerHeight + 2;
            if (IsExtendable)
            {
                defaultSize += 12;
            }

            DefaultSize = new Size(66, defaultSize);
        }

        /// <summary>
        /// Sets the header text.
        /// </summary>
        public void SetHeaderText()
        {
            var fontSize = 10d;
            _headerText = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Arial Bold"), fontSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip)
            {
                TextAlignment = TextAlignment.Center,
                Trimming = TextTrimming.None,
                MaxTextWidth = DefaultSize.Width - 2
            };
            // Text too wide for the block is scaled to about 60: a width of 80 gives a font size
            // of 10 * 60 / 80 = 7.5.
            if (_headerText.Width + 4 + 2 > 66)
            {
                fontSize = fontSize * 60 / _headerText.Width;
                _headerText.SetFontSize(fontSize);
            }
            _headerText.SetFontWeight(FontWeights.Bold);
        }

        /// <summary>
        /// Called when the collection of inputs changes
        /// </summary>
        protected virtual void OnInputCollectionChanged()
        {

        }
        /// <summary>
        /// Called when the collection of outputs changes
        /// </summary>
        protected virtual void OnOutputCollectionChanged()
        {

        }

        /// <summary>
        /// Called when the collection of outputs changes
        /// </summary>
        protected virtual void OnDiagramOutputCollectionChanged()
        {

        }

        #region BaseElement

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockElement"/> class.
        /// </summary>
        public BlockElement()
        {
            _isTrackingConnectionsChanged = true;
            // Must be set before InitializeDefaults, which computes the height from it.
            _headerHeight = 22;
            InitializeDefaults();
            Focusable = true;
            InputPlaceholders = new ObservableCollection<BlockIoPlaceholder>();
            SetOutputPlaceholders(new ObservableCollection<BlockIoPlaceholder>());
            _inputIoElements = new Dictionary<BlockIoPlaceholder, BaseIoElement>();
            _outputIoElements = new List<BaseIoElement>();
            ExtensionHandle = new ExtensionHandle();
            _selectionHandle = new SelectionHandle();
            _selectionHandle.SetBinding(SelectionHandle.SelectHandleProperty, new Binding("IsSelected") { Source = this });
            _selectionHandle.SetBinding(IsSelectedProperty, new Binding("IsSelected") { Source = this });
            Tag = "BlockElement";
            // The handlers are kept in fields so OnUnloaded removes the same delegates that were
            // added here.
            _valueChanged = OutputPlaceholder_ValueChanged;
            _notUsed = OutputPlaceholder_NotUsed;
            _connectionsChangedHandler = OnConnectionsChanged;
            AddHandler(BlockIoPlaceholder.DiagramOutputSetEvent, _valueChanged);
            AddHandler(BlockIoPlaceholder.DiagramOutputClearedEvent, _notUsed);
            AddHandler(ConnectionsChangedEvent, _connectionsChangedHandler);
        }

        /// <summary>
        /// Called when [unloaded].
        /// </summary>
        protected override void OnUnloaded()
        {
            RemoveHandler(BlockIoPlaceholder.DiagramOutputSetEvent, _valueChanged);
            RemoveHandler(BlockIoPlaceholder.DiagramOutputClearedEvent, _notUsed);
            RemoveHandler(ConnectionsChangedEvent, _connectionsChangedHandler);
            UnloadSignals();
        }

        /// <summary>
        /// Adds the diagram output cleared event handler.
        /// </summary>
        public void AddDiagramOutputClearedEventHandler()
        {
            // Paired with the remove method below, so callers can suspend diagram-output-cleared
            // handling and restore it.
            AddHandler(BlockIoPlaceholder.DiagramOutputClearedEvent, _notUsed);
        }

        /// <summary>
        /// Removes the diagram output cleared event handler.
        /// </summary>
        public void RemoveDiagramOutputClearedEventHandler()
        {
            RemoveHandler(BlockIoPlaceholder.DiagramOutputClearedEvent, _notUsed);
        }

        /// <summary>
        /// Called when the element is loaded
        /// </summary>
        protected override void OnLoaded()
        {
            // Remove-then-add keeps these handlers from stacking when the element is loaded more
            // than once.
            RemoveHandler(BlockIoPlaceholder.DiagramOutputSetEvent,
                new EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>>(OutputPlaceholder_ValueChanged));
            RemoveHandler(BlockIoPlaceholder.DiagramOutputClearedEvent,
                new EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>>(OutputPlaceholder_NotUsed));
            RemoveHandler(ConnectionsChangedEvent, new RoutedEventHandler(OnConnectionsChanged));
            AddHandler(BlockIoPlaceholder.DiagramOutputSetEvent,
                new EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>>(OutputPlaceholder_ValueChanged));
            AddHandler(BlockIoPlaceholder.DiagramOutputClearedEvent,
                new EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>>(OutputPlaceholder_NotUsed));
            AddHandler(ConnectionsChangedEvent, new RoutedEventHandler(OnConnectionsChanged));
            InvalidateMeasure();
            InvalidateVisual();
            SetPlaceholdersIoElements();
        }

        /// <summary>
        /// Initializes the behaviors
        /// </summary>
        /// <param name="behaviors">The behaviors.</param>
        protected override void InitializeBehaviors(BehaviorCollection behaviors)
        {
            behaviors.Add(new BlockElementDragBehavior());
            behaviors.Add(new BlockSnappingBehavior());
            InitializeDataVisBehavior(behaviors);
        }

        /// <summary>
        /// Inits the element defaults
        /// </summary>
        private void InitializeDefaults()
        {
            ToolTip = String.Empty;
            Text = String.Empty;
            DefaultSize = new Size(60, 60);
            HandleHeaderText();
            InvalidateArrange();
        }

        /// <summary>
        /// Inits the element
        /// </summary>
        protected virtual void InitializeElement()
        {
        }

        #endregion

        /// <summary>
        /// Deletes the element.
        /// </summary>
        /// <param name="recalculateConnections">if set to <c>true</c> [recalculate connections].</param>
        /// <param name="recalculateSequenceHostConnections">if set to <c>true</c> [recalculate sequence host connections].</param>
        /// <param name="addToUndoStack">if set to <c>true</c> [add to undo stack].</param>
        /// <returns>List&lt;BaseConnectionElement&gt;.</returns>
        public List<BaseConnectionElement> DeleteElement(bool recalculateConnections,
            out bool recalculateSequenceHostConnections, bool addToUndoStack)
        {
            // Without a host nothing is removed, no undo state is saved, and an empty list is
            // returned.
            recalculateSequenceHostConnections = false;
            // Get the parent
            var diagram = this.GetParent<DiagramHost>();
            if (diagram == null)
            {
                Logger.Instance.Error("Could not find parent diagram host for element.");
                return new List<BaseConnectionElement>();
            }

            // Save the state
            if (addToUndoStack)
            {
                UndoRedo.Instance.SaveStateToUndoStack("Deleted Block: ParentBlox=AA1 Ctrl", -1, -1);
            }

            // Collected before any removal, so the returned list and the refresh include every
            // connection of the block.
            var removedConnections = diagram.GetConnectionsOfBlock(this);

            // Remove all of the connections
            foreach (var placeHolder in InputPlaceholders)
            {
                diagram.RemoveConnections(placeHolder);
            }

            // Remove the iomodules
            foreach (var baseConnectionElement in diagram.GetConnections(OutputPlaceholder))
            {
                // The far end of each output connection is picked, and a placeholder there that
                // holds an IO element is emptied.
                var destination = ((baseConnectionElement.OutputElement).Equals(OutputPlaceholder))
                    ? baseConnectionElement.InputElement
                    : baseConnectionElement.OutputElement;

                if (destination is BlockIoPlaceholder placeholder && placeholder.IoElement != null)
                {
                    placeholder.SetIoElement(null);
                    placeholder.ParentBlock.InvalidateMeasure();
                    placeholder.ParentBlock.InvalidateVisual();
                }
            }

            // Remove the output connections
            diagram.RemoveConnections(OutputPlaceholder);

            // Remove the block from the list
            diagram.Items.Remove(this);

            // Recalculate connections ?
            if (recalculateConnections && removedConnections.Any())
            {
                diagram.RefreshConnections(null, removedConnections, false);
            }

            // Recalculate the sequence if required
            diagram.RecalculateSequence();
            diagram.InvalidateMeasure();

            // Publish if required
            if (OutputPlaceholder.HasDiagramOutput() || HasAdditionalOutputs)
            {
                Messager.Instance.Publish(new DiagramOutputListChangedMessage());
                // Set only when the block had a diagram output or additional outputs, and
                // otherwise left false.
                recalculateSequenceHostConnections = IsSequenceActive(diagram.ParentSequenceState);
            }

            // Return the deleted connections
            return removedConnections;
        }
    }
}
