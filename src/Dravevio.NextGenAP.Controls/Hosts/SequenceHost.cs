using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    /// <summary>
    /// A host for modeling sequence programs in the WorkUnit Explorer and
    /// implementing hierarchical structure in the Block Designer. It contains all necessary components to create SFC-compliant sequence graphs.
    /// </summary>
    public partial class SequenceHost : BaseConnectionHost, IStateExtractable
    {
        #region Fields
        private bool _needUpdate;
        private AutoScrollMessage.ScrollingDirection _currentDirection;
        #endregion

        #region Properties
        /// <summary>
        /// Property for Printing, which makes every elment Background Transparent
        /// </summary>
        public static DependencyProperty IsPrintModeProperty = DependencyProperty.Register(nameof(IsPrintMode), typeof(bool), typeof(SequenceHost), new PropertyMetadata(false, (b, c) => ((SequenceHost)b).UpdatePrintModeOfStates()));

        /// <summary>
        /// Value whether the host is in print mode or not
        /// </summary>
        public bool IsPrintMode
        {
            get => (bool)GetValue(IsPrintModeProperty);
            set => SetValue(IsPrintModeProperty, value);
        }

        /// <summary>
        /// The start state.
        /// </summary>
        public SequenceStateElement BaseProgramSequenceState { get; set; }

        /// <summary>
        /// The active state.
        /// </summary>
        public SequenceStateElement ActiveSequenceState { get; set; }

        /// <summary>
        /// The state selected in the chart, or null.
        /// </summary>
        public SequenceStateElement SelectedSequenceState => Items.OfType<SequenceStateElement>().FirstOrDefault(x => x.IsSelected);

        /// <summary>
        /// A flag to check if positions for <see cref="SequenceStateElement"/>s need to be recalculated when the host is loaded
        /// </summary>
        public bool UpdatePositionsOfStates { get; set; } = false;
        /// <summary>
        /// A flag to check if Lock is running, so that values change properly
        /// </summary>
        public bool UpdatingIsMaximizedFlags { get; set; } = false;

        /// <summary>
        /// A flag for avoiding start Value Updates during the loading of the state. This only works when the state is in a specific state of ActiveWaitingforStart.
        /// </summary>
        public bool StartValueUpdatesWhenActiveStateLoaded = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for a <see cref="SequenceHost"/>
        /// </summary>
        /// <param name="states">States, which implements a <see cref="IEnumerable{T}"/></param>
        public SequenceHost(IEnumerable<SequenceStateElement> states) : this()
        {
            // A null collection leaves the host empty.
            if (states == null)
            {
                return;
            }

            foreach (var state in states)
            {
                Items.Add(state);
            }
        }

        #endregion

        #region Override Methods

        protected override void OnLoaded()
        {
            SequenceStatePositionsAdorner.Initialize(this);

            if (UpdatePositionsOfStates)
            {
                ValidatePositionsOfStates();

                foreach (var state in GetSequenceStates())
                {
                    if (state.IsSelected)
                    {
                        state.InvalidateVisual();
                    }
                }

                // The flag must be cleared before RefreshConnections, because RefreshConnections
                // returns without doing anything while UpdatePositionsOfStates is true.
                UpdatePositionsOfStates = false;
                RefreshConnections(Connections);
            }

            // Both handlers are removed before they are added because the messenger is a shared
            // instance and OnLoaded can run more than once, so this keeps exactly one subscription
            // per handler.
            Messager.Instance.Unsubscribe<AutoScrollMessage>(OnAutoScrollMessageReceived);
            Messager.Instance
                .Unsubscribe<DeleteSequenceStateResultMessage>(OnDeleteSequenceStateResultMessageReceived);
            Messager.Instance.Subscribe<AutoScrollMessage>(OnAutoScrollMessageReceived);
            Messager.Instance.Subscribe<DeleteSequenceStateResultMessage>(OnDeleteSequenceStateResultMessageReceived);

            // The handler is removed and added again so that repeated loads never attach a second
            // OnMouseUp.
            RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));
            AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));

            base.OnLoaded();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // add selected items to the current selection
            foreach (var item in e.AddedItems.OfType<ISelectable>())
            {
                SelectSequenceState(item);
            }

            // unselect the removed items
            foreach (var item in e.RemovedItems.OfType<ISelectable>())
            {
                UnselectSequenceState(item);
            }

            // Execute the base implementation
            base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Unselects a <see cref="SequenceStateElement"/>
        /// </summary>
        /// <param name="item">The Item to unselect</param>
        public void UnselectSequenceState(ISelectable item)
        {
            if (item == null)
            {
                return;
            }

            // unselecting a sequencestate forcefully, because not unselecting happens when we click in the designer
            item.IsSelected = false;
        }

        /// <summary>
        /// Selects a <see cref="SequenceStateElement"/>
        /// </summary>
        /// <param name="item">The Item to be selected</param>
        public void SelectSequenceState(ISelectable item)
        {
            // Unselect other items
            UnselectSequenceState(SelectedSequenceState);

            // And now select current item
            item.IsSelected = true;
        }

        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the host itself are also passed to the diagram of the active state.
            if (sender is SequenceHost && ActiveSequenceState?.DiagramHost != null)
            {
                ActiveSequenceState.DiagramHost.OnMouseUp(sender, e);
            }

            var selectionDelegate = GetSelectionDelegate(e.OriginalSource.GetType());
            var nonSelectionDelegate = GetNonSelectionDelegate(e.OriginalSource.GetType());

            // A selection handler takes priority over a non-selection handler. The source is cast
            // directly, so a delegate is expected only for types implementing the matching
            // interface.
            if (selectionDelegate != null)
            {
                selectionDelegate.Invoke((ISelectable)e.OriginalSource);
                return;
            }

            if (nonSelectionDelegate != null)
            {
                nonSelectionDelegate.Invoke((INonSelectable)e.OriginalSource);
                return;
            }

            // A click on anything without a handler closes every open name editor.
            CloseNameEditors();
        }

        private void CloseNameEditors()
        {
            foreach (var state in GetSequenceStates())
            {
                state.CloseNameEditor();
            }
        }

        private void OnAutoScrollMessageReceived(AutoScrollMessage message)
        {
            var parent = this.GetParent<ScrollViewer>();

            if (parent == null)
            {
                return;
            }

            // Every host receives auto-scroll messages, so only the one inside the ScrollViewer
            // named in the message reacts.
            if (!parent.Equals(message.ScrollViewer))
            {
                return;
            }

            if (message.Direction == AutoScrollMessage.ScrollingDirection.None || message.Direction == AutoScrollMessage.ScrollingDirection.Horizontal)
            {
                return;
            }

            // The next measure pass consumes this flag once. Only directions other than None and
            // Horizontal reach this point.
            _needUpdate = true;
            _currentDirection = message.Direction;
            InvalidateMeasure();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return CalculateSize();
        }

        private Size CalculateSize()
        {
            var parent = this.GetParent<ScrollViewer>();

            if (parent == null)
            {
                return new Size();
            }

            // One-shot growth after an auto-scroll. Example: ActualHeight 400 and ViewportHeight
            // 500 give a height of 530. The flag is reset so the following measure returns to the
            // content-based size.
            if (_needUpdate)
            {
                var maxWidth = Math.Max(ActualWidth, parent.ViewportWidth);
                var maxHeight = Math.Max(ActualHeight, parent.ViewportHeight);

                if (_currentDirection == AutoScrollMessage.ScrollingDirection.Horizontal)
                {
                    maxWidth += 30;
                }
                else if (_currentDirection == AutoScrollMessage.ScrollingDirection.Vertical)
                {
                    maxHeight += 30;
                }

                _needUpdate = false;
                return new Size(maxWidth, maxHeight);
            }

            // With no elements at all the host asks for no space.
            if (!Items.OfType<BaseElement>().Any())
            {
                return new Size();
            }

            var states = GetSequenceStates().ToList();

            // There are elements but no states, so the host fills the visible viewport.
            if (states.Count <= 0)
            {
                return new Size(parent.ViewportWidth, parent.ViewportHeight);
            }

            // Find the maximum X and Y coordinates
            double maxXState = states.Max(s => s.X + s.DefaultSize.Width);
            double maxYState = states.Max(s => s.Y + s.DefaultSize.Height);

            double maxX = Math.Max(maxXState, FindBiggestX(Connections));
            maxYState = Math.Max(maxYState, FindBiggestY(Connections));

            // Update the layout of this control based on the maximum coordinates
            double width = maxX + 10; // Add some padding
            double height = maxYState + 10; // Add some padding
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);
            // The returned size is at least the desired size, so content larger than the slot is
            // reported in full and the surrounding ScrollViewer can scroll to it.
            return new Size(Math.Max(arrangeBounds.Width, DesiredSize.Width), Math.Max(arrangeBounds.Height, DesiredSize.Height));
        }

        protected override BaseConnectionElement InternalAddConnection(BaseElement element1, BaseElement element2)
        {
            if (element1 is not SequenceStateElement firstState)
            {
                Logger.Instance.Error(Dravevio.NextGenAP.Controls.Resources.Strings.Error_CheckLogs);
                return null;
            }

            if (element2 is not SequenceStateElement secondState)
            {
                Logger.Instance.Error(Dravevio.NextGenAP.Controls.Resources.Strings.Error_CheckLogs);
                return null;
            }

            // At most one connection is created per source and target pair; an existing pair
            // yields null.
            if (HasConnection(firstState, secondState))
            {
                return null;
            }

            return CreateConnection(firstState, secondState);
        }

        public override bool HasConnection(BaseElement element1, BaseElement element2)
        {
            // Direction matters: element1 is matched as the output (source) and element2 as the
            // input (target).
            return Connections.Where(x => x.OutputElement.Equals(element1) && x.InputElement.Equals(element2)).ToList()
                       .Count > 0;
        }

        public override BaseConnectionElement GetConnection(BaseElement element1, BaseElement element2)
        {
            var connections = Connections.Where(x => x.OutputElement.Equals(element1) && x.InputElement.Equals(element2)).ToList();
            // More than one connection for the same pair is logged as an error and yields null
            // rather than an arbitrary one.
            if (connections.Count > 1)
            {
                Logger.Instance.Error(Dravevio.NextGenAP.Controls.Resources.Strings.Error_CheckLogs);
                return null;
            }

            return connections.FirstOrDefault();
        }

        public override void RefreshConnections(List<BaseConnectionElement> connectionsRequiringCalculation, List<BaseConnectionElement> connectionsRequiringMerging = null, bool analyzeAllConnections = false)
        {
            if (ConnectionFactory is not SequenceHostConnectionFactory factory)
            {
                return;
            }

            // While state positions are still pending, connections are not routed; OnLoaded clears
            // the flag and then calls this method again.
            if (UpdatePositionsOfStates)
            {
                return;
            }

            // The wait cursor is shown while connections are calculated and cleared at the end of
            // the method.
            Mouse.OverrideCursor = Cursors.Wait;

            var states = GetSequenceStates().ToList();

            var modified = factory.CalculateConnections(Connections, states);

            ValidatePositionsOfStatesAndConnections();

            ConnectionFactory.CollectCrossingPointsAndArrowPositions();

            if (modified)
            {
                // A connection without a path (a transition from a state to itself) is not drawn again: its OnRender would
                // refresh again, and two such connections would redraw each other without end.
                Connections.Where(x => x.Path != null).ToList().ForEach(x => x.InvalidateVisual());
                // The same event arguments instance is raised on every connection.
                var newEventArgs = new RoutedEventArgs(BaseConnectionElement.ConnectionRenderedEvent);
                Connections.ForEach(
                    x => { x.RaiseEvent(newEventArgs); });
            }

            InvalidateMeasure();
            Mouse.OverrideCursor = null;
        }

        public void ValidatePositionsOfStatesAndConnections()
        {
            // find out if a part of the connection is outside of the borders
            var hasValueSmallerThanZero = HasValueSmallerThanZero(out var left, out var top, out var right, out var bottom);

            if (hasValueSmallerThanZero)
            {
                AdjustPositions(left, top);
            }
        }

        /// <summary>
        /// Returns true whenever the first connection has at least one point, not only when a
        /// coordinate is negative. AdjustPositions decides whether a shift is needed, using a 10 px
        /// margin.
        /// </summary>
        private bool HasValueSmallerThanZero(out double left, out double top, out double right,
            out double bottom)
        {
            var element = Connections.FirstOrDefault();
            // The bounds start at the first point of the first connection. If that connection has
            // no points, the method reports false even when later connections have points.
            if (element is { Path: { AllPoints: not null } } && element.Path.AllPoints.Any())
            {
                var point = element.Path.AllPoints.FirstOrDefault();

                left = point.X;
                top = point.Y;

                right = point.X;
                bottom = point.Y;
            }
            else
            {
                left = 0;
                top = 0;
                right = 0;
                bottom = 0;
                return false;
            }

            foreach (var connection in Connections)
            {
                if (connection.Path?.AllPoints == null)
                {
                    continue;
                }

                foreach (var point in connection.Path.AllPoints)
                {
                    if (point.X < left)
                    {
                        left = point.X;
                    }

                    if (point.X > right)
                    {
                        right = point.X;
                    }

                    if (point.Y < top)
                    {
                        top = point.Y;
                    }

                    if (point.Y > bottom)
                    {
                        bottom = point.Y;
                    }
                }
            }

            return true;
        }

        private void AdjustPositions(double left, double top)
        {
            // left and top values below the margin are the ones that need to be fixed
            var x = 0.0;
            var y = 0.0;

            // Left is below the margin, so the corresponding element positions in X need to be adjusted by moving it by this amount
            if (left < 10)
            {
                x = 10 - left;
            }

            // Top is below the margin, so the corresponding element positions in Y need to be adjusted by moving it by this amount
            if (top < 10)
            {
                y = 10 - top;
            }

            // States and connection points are shifted by the same offset so the connections stay
            // attached to their states.
            MoveStates(x, y);
            MoveConnections(x, y);
        }

        private void MoveConnections(double x, double y)
        {
            foreach (var connection in Connections)
            {
                if (connection.Path?.AllPoints == null)
                {
                    continue;
                }

                var newAllPoints = new List<Point>();
                foreach (var point in connection.Path.AllPoints)
                {
                    newAllPoints.Add(new Point(point.X + x, point.Y + y));
                }

                var newPoints = new List<Point>();
                // PathPoints and MergedPoints are iterated without a null check, so they must be
                // non-null whenever AllPoints is.
                foreach (var point in connection.Path.PathPoints)
                {
                    newPoints.Add(new Point(point.X + x, point.Y + y));
                }

                var newMergedPoints = new List<Point>();
                foreach (var point in connection.Path.MergedPoints)
                {
                    newMergedPoints.Add(new Point(point.X + x, point.Y + y));
                }

                // update the ConnectionPoints of the Connection
                connection.Path.AllPoints = newAllPoints;
                connection.Path.PathPoints = newPoints;
                connection.Path.MergedPoints = newMergedPoints;
            }
        }

        private void MoveStates(double x, double y)
        {
            foreach (var state in GetSequenceStates())
            {
                state.X = state.X + x;
                state.Y = state.Y + y;
            }
        }

        /// <summary>
        /// Retrieves all sequence states contained within this instance.
        /// </summary>
        /// <returns>
        /// An enumerable collection of sequence state elements. Each element represents a distinct state
        /// within the sequence, including its own internal state and transitions.
        /// </returns>
        public IEnumerable<SequenceStateElement> GetSequenceStates()
        {
            // A snapshot list is returned, so callers can change Items while iterating it.
            return Items.OfType<SequenceStateElement>().ToList();
        }

        /// <summary>
        /// Retrieves the order of the active sequence state for a given host.
        /// </summary>
        /// <param name="host">The SequenceHost instance whose active sequence state's order is to be retrieved.</param>
        /// <returns>
        /// Returns the order of the active sequence state if the host and its active sequence state are valid; otherwise, returns -1.
        /// </returns>
        public static int GetOrderOfActiveSequenceState(SequenceHost host)
        {
            // Yields -1 when the host is null or has no active state.
            return host is { ActiveSequenceState: not null } ? host.ActiveSequenceState.Order : -1;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // Every new element inherits the host's print mode.
                foreach (var item in e.NewItems.OfType<BaseElement>())
                {
                    item.IsPrintMode = IsPrintMode;
                }

                foreach (var item in e.NewItems.OfType<SequenceStateElement>())
                {
                    // New states get a back-reference to this host.
                    item.SequenceHost = this;
                }
            }

            base.OnItemsChanged(e);
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            if (newValue != null)
            {
                // Here only SequenceStateElements get print mode and the host reference, whereas
                // OnItemsChanged sets print mode on every BaseElement.
                foreach (var item in newValue.OfType<SequenceStateElement>())
                {
                    item.IsPrintMode = IsPrintMode;
                    item.SequenceHost = this;
                }
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        private void UpdatePrintModeOfStates()
        {
            foreach (var item in this.Items.OfType<SequenceStateElement>())
            {
                item.IsPrintMode = IsPrintMode;
            }
        }

        #endregion

        #region Methods
        public void ValidatePositionsOfBlocks()
        {
            // BaseProgramSequenceState and its DiagramHost, and every state's DiagramHost, must be
            // non-null here; none of them are checked.
            BaseProgramSequenceState.DiagramHost.ValidatePositionsOfBlocks();

            foreach (var item in this.Items.OfType<SequenceStateElement>().ToList())
            {
                item.DiagramHost.ValidatePositionsOfBlocks();
            }
        }

        /// <summary>
        /// Informs the <see cref="SequenceHost"/> that the <see cref="Core.BaseClasses.BaseHost.WorkMode"/> has been
        /// changed.
        /// </summary>
        public void OnWorkModeChanged()
        {
            foreach (var state in GetSequenceStates().ToList())
            {
                state.DiagramHost.OnWorkModeChanged();
            }
        }

        /// <summary>
        /// Create a <see cref="SequenceHostConnectionElement"/>
        /// </summary>
        /// <param name="element1">Connection source</param>
        /// <param name="element2">Connection target</param>
        /// <returns>A <see cref="SequenceHostConnectionElement"/>, which can be enhanced furthermore</returns>
        protected override BaseConnectionElement CreateConnection(BaseElement element1, BaseElement element2)
        {
            var connection = new SequenceHostConnectionElement(this.ConnectionFactory, element1, element2);

            _ = Items.Add(connection);
            return connection;
        }

        /// <summary>
        /// Gets the next available position for a sequence state element.
        /// </summary>
        /// <param name="state">The sequence state element for which to find the next available position.</param>
        /// <returns>The next available position as a Point object.</returns>
        public Point GetNextAvailablePosition(SequenceStateElement state)
        {
            // A coordinate of -1 marks a state that has not been positioned yet.
            var positionedStates = Items.OfType<SequenceStateElement>()
                .Where(s => s.X != -1 && s.Y != -1).ToList();

            if (positionedStates.Any())
            {
                // Find the element with the biggest Y property
                var biggestY = positionedStates.Max(s => s.Y);
                // When several states share the largest Y, the first one in Items order is used,
                // and its X is reused so new states stack in a column.
                var lastState = positionedStates.FirstOrDefault(s => s.Y == biggestY);
                if (lastState == null)
                {
                    return new Point();
                }

                // Y is derived from the Order of that state, not from its current Y. Example: with
                // Order 3 the result is 6 × SpaceBetweenStates + SelectionRectMargins + 50.
                var biggestElementHeight = SequenceStateElement.SpaceBetweenStates * lastState.Order * 2 + SequenceStateElement.SelectionRectMargins + 50;
                return new Point(lastState.X, biggestElementHeight);
            }

            var width = ActualWidth;
            // DesiredSize is used only when it lies within MinWidth and MaxWidth; otherwise
            // ActualWidth is used.
            if (DesiredSize.Width >= this.MinWidth && DesiredSize.Width <= this.MaxWidth)
            {
                width = DesiredSize.Width;
            }

            // Centres the state horizontally. Example: width 800 and state width 120 give 340. A
            // negative result is clamped to 0.
            var newXPosition = width / 2 - state.DefaultSize.Width / 2;
            var newYPosition = SequenceStateElement.SelectionRectMargins + 50;

            return new Point(newXPosition > 0 ? newXPosition : 0, newYPosition);
        }

        //--------------------------------------------Validate Positions ----------------------------------------------------------------------
        #region Validate Positions

        /// <summary>
        /// Validates the positions of sequence states within the SequenceHostElement.
        /// </summary>
        /// <remarks>
        /// - This method iterates over all sequence states within the SequenceHostElement in the order of the states.
        /// - If the X or Y coordinate of a sequence state is not set (-1), the state is moved to the next available position.
        /// </remarks>
        public void ValidatePositionsOfStates()
        {
            // States are placed in Order sequence. Each placement reads the positions already
            // assigned, so earlier states determine where later ones go.
            foreach (var state in GetSequenceStates().OrderBy(x => x.Order).ToList())
            {
                if (state.X != -1 && state.Y != -1)
                {
                    continue;
                }

                var currentPosition = GetNextAvailablePosition(state);

                state.X = currentPosition.X;
                state.Y = currentPosition.Y;
            }

            InvalidateMeasure();
        }
        #endregion
        //-------------------------------------END Validate Positions ----------------------------------------------------------------------


        /// <summary>
        /// Retrieves all blocks within the diagram hosts associated with the sequence elements
        /// in the base program sequence state and the list of items.
        /// </summary>
        /// <returns>
        /// A list of <see cref="BlockElement"/> objects that represent all the blocks
        /// within the diagram hosts associated with the sequence elements.
        /// </returns>
        public List<BlockElement> GetBlocksFromAllStates()
        {
            var blocks = new List<BlockElement>();

            // Blocks of the base program state come first, followed by those of the contained
            // states in Order sequence.
            if (BaseProgramSequenceState is { DiagramHost: not null })
            {
                // Add the blocks from the base program state's diagram host
                var stateBlocks = BaseProgramSequenceState.DiagramHost.GetBlockElements().ToList();
                if (stateBlocks.Any())
                {
                    blocks.AddRange(stateBlocks);
                }
            }

            // Add the blocks from the diagram hosts of the items in this instance
            foreach (var containedState in Items.OfType<SequenceStateElement>().OrderBy(x => x.Order))
            {
                if (containedState.DiagramHost != null)
                {
                    var stateBlocks = containedState.DiagramHost.GetBlockElements().ToList();
                    if (stateBlocks.Any())
                    {
                        blocks.AddRange(stateBlocks);
                    }
                }
            }

            return blocks;
        }

        /// <summary>
        /// This method restores the connections between sequence states based on st transitionoutputs and their diagram elements.
        /// </summary>
        /// <remarks>
        /// The method removes the existing connections and processes the items within the SequenceHostElement that are instances of SequenceStateElement.
        /// It iterates over their diagram output elements and identifies the ones that are instances of StateTransitionDiagramOutput.
        /// Next, it finds the corresponding SequenceState for the StateTransitionDiagramOutput and, using the Order property, creates a connection between the two states.
        /// </remarks>
        public void RestoreConnections()
        {
            // All existing sequence connections are removed before rebuilding, so this method can
            // be called repeatedly without piling up connections.
            Items.OfType<SequenceHostConnectionElement>().ToList().ForEach(x => Items.Remove(x));

            var sequenceStates = Items.OfType<SequenceStateElement>().ToList();

            foreach (var state in sequenceStates)
            {
                if (state.DiagramHost == null)
                {
                    continue;
                }

                foreach (var diagramElement in state.DiagramHost.GetAllDiagramOutputElements())
                {
                    if (diagramElement is not StateTransitionDiagramOutput stOutput)
                    {
                        continue;
                    }

                    var start = state;
                    // The target is found by Order, and outputs whose Order matches no state are
                    // skipped.
                    var end = sequenceStates.FirstOrDefault(x => x.Order == stOutput.Order);
                    if (end == null)
                    {
                        continue;
                    }

                    // One connection is added per transition output without a HasConnection check,
                    // so two outputs to the same target yield two connections.
                    var connection = new SequenceHostConnectionElement(this.ConnectionFactory, start, end);
                    Items.Add(connection);
                }
            }
        }

        /// <summary>
        /// Deletes the command execute logic for the sequence host element.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments containing the original source of the command.</param>
        public override void DeleteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.ActiveSequenceState?.DiagramHost == null)
            {
                return;
            }

            // Delete always acts on the active state's diagram, which is passed as the sender
            // together with null arguments.
            this.ActiveSequenceState.DiagramHost.DeleteCommandExecute(
                this.ActiveSequenceState.DiagramHost, null);
        }

        /// <summary>
        /// Updates the <see cref="StateTransitionDiagramOutput"/>s within the
        /// SequenceStates so that the parent state of each output is the state with the output's order.
        /// </summary>
        /// <param name="states">The states the function should update on</param>
        public static void UpdateParentStateForStOutputs(List<SequenceStateElement> states)
        {
            /* Removing a state which is not initial requires that all targets of st transitions
             * which were sourced by the state are not targeting the state anymore, in order to
             * prevent access of illegal states.
             */
            foreach (var state in states)
            {
                // Every state passed in must have a DiagramHost, since it is used without a check.
                foreach (var diagramOutput in state.DiagramHost.GetAllDiagramOutputElements())
                {
                    if (diagramOutput is not StateTransitionDiagramOutput stOutput)
                    {
                        continue;
                    }

                    // ParentState becomes the state whose Order equals the output's Order, or null
                    // when no such state is in the list.
                    stOutput.ParentState = states.FirstOrDefault(x => x.Order == stOutput.Order);
                }
            }
        }

        #endregion Methods
        private void OnDeleteSequenceStateResultMessageReceived(DeleteSequenceStateResultMessage message)
        {
            // Deletion happens only on a positive result, and only in the host that contains the
            // state, because the message reaches every subscribed host.
            if (!message.Result)
            {
                return;
            }

            if (Items.Contains(message.SelectedSequenceState))
            {
                message.SelectedSequenceState.DeleteElement();
            }
        }
    }
}
