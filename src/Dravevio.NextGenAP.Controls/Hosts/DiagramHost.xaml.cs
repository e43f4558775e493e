/*
 * Hosts an editable block diagram in which block inputs and outputs are wired by connections, with
 * its owning sequence state supplying the channel and drive node. The static constructor attaches
 * the print-mode and work-mode callbacks, and the instance constructor registers the selection
 * delegates and the drop behaviors. Connection requests come in through InternalAddConnection,
 * which sends each pair of placeholders to one of two factory paths, while the obstacle methods
 * give connection routing the areas it must avoid. OnLoaded and OnUnloaded pair up the message
 * subscriptions and the maximize handler, and OnLoaded also replays any connections queued in
 * ConnectionsWaitingRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.UserInterface.Factories;
using Dravevio.Tools.Common.Messaging;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Controls.Hosts;
using System.Xml.Serialization;
using System.Windows.Markup;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    /// <summary>
    /// Interaction logic for DiagramHost.xaml
    /// </summary>
    public partial class DiagramHost : BaseConnectionHost
    {
        static DiagramHost()
        {
            // IsPrintMode starts as false, and every change recalculates the connections through
            // OnIsPrintMode; WorkMode keeps its base registration and only gains the
            // ChangeWorkMode callback for this type.
            IsPrintModeProperty = DependencyProperty.Register("IsPrintMode", typeof(bool), typeof(DiagramHost), new PropertyMetadata(false, OnIsPrintMode));
            WorkModeProperty.OverrideMetadata(typeof(DiagramHost), new PropertyMetadata(ChangeWorkMode));
        }

        public DiagramHost()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;

            // Connections queued here are refreshed once on the next load and the list is then
            // emptied.
            ConnectionsWaitingRefresh = new List<BaseConnectionElement>();
            ConnectionFactory = new DiagramHostConnectionFactory(this);
            Resources.MergedDictionaries.Add(ResourceDictionaries.ColorsAndBrushes);

            // Blocks and diagram outputs share one drag-selection handler, while IO elements and
            // connections each have their own.
            RegisterSelectionDelegate<BlockElement>(SelectDragItem);
            RegisterSelectionDelegate<BaseDiagramOutputElement>(SelectDragItem);
            RegisterSelectionDelegate<BaseBlockIoElement>(SelectIoElementDragItem);
            RegisterSelectionDelegate<BaseConnectionElement>(SelectConnectionDragItem);

            var behaviors = Interaction.GetBehaviors(this);
            behaviors.Add(new BlockElementDropBehavior());
            behaviors.Add(new IoElementDropBehavior());
            behaviors.Add(new ExtensionHandleDropBehavior());
        }
        public override BaseConnectionElement GetConnection(BaseElement element1,
                                                            BaseElement element2)
        {
            // The match ignores direction, so a link stored with the two elements swapped is still
            // found.
            var connections = Connections.Where(c => (c.InputElement.Equals(element1) && c.OutputElement.Equals(element2)) ||
                                                     c.InputElement.Equals(element2) && c.OutputElement.Equals(element1)).ToList();
            // Two or more links between the same pair are logged as an error and give null, and no
            // match also gives null through FirstOrDefault.
            if (connections.Count > 1)
            {
                Logger.Instance.Error("Errors Found");
                return default;
            }
            else
            {
                return connections.FirstOrDefault();
            }
        }
        private static void OnIsPrintMode(object sender, DependencyPropertyChangedEventArgs e)
        {

            var host = (DiagramHost)sender;
            // The cast throws if sender is some other type, so the null check only guards against
            // a null sender.
            host?.RecalculateConnections();
        }

        public bool IsPrintMode
        {
            get { return (bool)GetValue(IsPrintModeProperty); }
            set { SetValue(IsPrintModeProperty, value); }
        }

        public SequenceStateElement ParentSequenceState
        {
            get { return _parentSequenceState; }
            internal set { _parentSequenceState = value; }
        }

        public double DiagramScale
        {
            get { return _diagramScale; }
            set { _diagramScale = value; }
        }

        /// <summary>
        /// Gives -1 when there is no owning sequence state or that state has no parent; otherwise
        /// the value comes from the parent SequenceHost.
        /// </summary>
        public override int Channel => ParentSequenceState != null && ParentSequenceState.Parent != null
                ? ((SequenceHost)ParentSequenceState.Parent).Channel
                : -1;

        public override int DriveNode => ParentSequenceState != null && ParentSequenceState.Parent != null
                ? ((SequenceHost)ParentSequenceState.Parent).DriveNode
                : -1;

        protected override BaseConnectionElement InternalAddConnection(BaseElement oldElement,
                                                                       BaseElement newElement)
        {
            var oldBlockInputPlaceholder = oldElement as BlockIoPlaceholder;
            var newBlockInputPlaceholder = newElement as BlockIoPlaceholder;
            // Only placeholder-to-placeholder links are supported, and any other element type is
            // logged and rejected.
            if (oldBlockInputPlaceholder == null || newBlockInputPlaceholder == null)
            {
                Logger.Instance.Error("Errors Found");
                return null;
            }

            BaseConnectionElement element;
            // Input-to-input takes over the source of the old input; output-to-input or
            // input-to-output wires directly; output-to-output falls through to null.
            if (oldBlockInputPlaceholder.Type == BlockIoPlaceholderType.Input &&
                newBlockInputPlaceholder.Type == BlockIoPlaceholderType.Input)
            {
                element = CreateConnectionFromInputSource(oldBlockInputPlaceholder,
                                                          newBlockInputPlaceholder);
            }
            else if (oldBlockInputPlaceholder.Type != BlockIoPlaceholderType.Output ||
                     newBlockInputPlaceholder.Type != BlockIoPlaceholderType.Output)
            {
                element = CreateConnection(oldBlockInputPlaceholder,
                                           newBlockInputPlaceholder);
            }
            else
            {
                return null;
            }

            return element;
        }

        internal override IEnumerable<Rect> GetObstacles()
        {
            var rectangles = new List<Rect>();
            // Thickness is ordered left, top, right, bottom, so blocks get 5 units above and
            // below, while diagram outputs and stand-alone IO elements also get 5 units on the
            // right.
            rectangles.AddRange(GetBlockAreasWithMargins(new Thickness(0, 5,
                                                                       0, 5)));
            rectangles.AddRange(GetDiagramOutputListAreasWithMargins(new Thickness(0, 5,
                                                                                   5, 5)));
            rectangles.AddRange(GetStandAloneIoElementAreasWithMargins(new Thickness(0, 5,
                                                                                     5, 5)));

            return rectangles;
        }

        internal override Dictionary<BaseElement, Rect> GetInputObstacles()
        {
            var obstacles = new Dictionary<BaseElement, Rect>();
            foreach (var inputPlaceholder in GetInputPlaceholders())
            {
                var inputBounds = inputPlaceholder.GetBounds();
                // The rectangle grows to the left by the inverter width plus 18 while its right
                // edge stays fixed; for example, with an inverter width of 10, X=100 and Width=20,
                // it becomes X=72 and Width=48, and 72+48 is still 120.
                var newBounds = new Rect(inputBounds.X - (ValueInverter.InverterItemSize.Width + 3) - 15,
                                         inputBounds.Y,
                                         ValueInverter.InverterItemSize.Width + 3 + 15 + inputBounds.Width,
                                         inputBounds.Height);
                // Dictionary.Add throws if the same placeholder is returned twice.
                obstacles.Add(inputPlaceholder,
                              newBounds);
            }

            return obstacles;
        }

        internal override Dictionary<BaseElement, Rect> GetOutputObstacles()
        {
            var obstacles = new Dictionary<BaseElement, Rect>();
            foreach (var outputPlaceholder in GetBlockOutputPlaceholders())
            {
                var outputBounds = outputPlaceholder.GetBounds();
                // Outputs are padded by 15 units on the right side only.
                var newBounds = new Rect(outputBounds.X,
                                         outputBounds.Y,
                                         outputBounds.Width + 15,
                                         outputBounds.Height);
                obstacles.Add(outputPlaceholder,
                              newBounds);
            }

            return obstacles;
        }
        private BaseConnectionElement CreateConnection(BlockIoPlaceholder startElement,
                                                       BlockIoPlaceholder endElement)
        {
            // Any existing links on the end placeholder are removed first, so the new straight
            // line replaces them.
            RemoveConnections(endElement);
            return (BaseConnectionElement)DiagramFactory.CreateConnectionStraightLineBetween(startElement,
                                                                                         endElement);
        }

        private BaseConnectionElement CreateConnectionFromInputSource(BlockIoPlaceholder oldBlockInputPlaceholder,
                                                                      BlockIoPlaceholder newBlockInputPlaceholder)
        {
            // The links are copied into a list before the removals below, so the loop still sees
            // the old input's links.
            var currentConnections = GetConnections(oldBlockInputPlaceholder).ToList();
            if (newBlockInputPlaceholder.Type == BlockIoPlaceholderType.Input)
            {
                RemoveConnections(newBlockInputPlaceholder);
            }

            if (oldBlockInputPlaceholder.Type == BlockIoPlaceholderType.Input)
            {
                RemoveConnections(oldBlockInputPlaceholder);
            }

            // Only the first captured link is used: its OutputElement becomes the source for the
            // new input. When there were no links, the method returns null after both inputs have
            // been cleared.
            foreach (var baseConnectionElement in currentConnections)
            {
                if (!(baseConnectionElement.OutputElement is BlockIoPlaceholder secondBlockInputPlaceholder))
                {
                    Logger.Instance.Error("Errors Found");
                    return null;
                }

                return (BaseConnectionElement)DiagramFactory.CreateConnectionStraightLineBetween(secondBlockInputPlaceholder,
                                                                                                 newBlockInputPlaceholder);
            }

            return null;
        }
        protected override void OnLoaded()
        {
            // Removing before adding keeps repeated loads from attaching OnMouseUp more than once.
            RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));
            AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));

            // Print copies skip the helper registration and the canvas adorners, so their pages
            // carry no interactive overlays.
            if (!IsPrintCopy)
            {
                DiagramHostHelper.Resolve().SetHost(this);
                CanvasButtonsAdorner.Initialize(this);
                SelectionRectangleAdorner.Attach(this);
            }

            // These subscriptions are undone in OnUnloaded, so each load and unload cycle leaves
            // one subscription at most.
            Messager.Instance.Subscribe<BlockSizeChangedMessage>(OnBlockSizeChanged);
            Messager.Instance.Subscribe<AutoScrollMessage>(HandleAutoScroll);

            AdaptHostPositionsToScrollPosition();
            ScreenScroll();
            UpdateSeqStateSelection();
            AdjustMinSize();
            AdaptDropTargetPlaceholderState();
            AdjustHostIfInPrintMode();

            AddHandler(BaseHost.IsMaximizedChangedEvent, new EventHandler(IsMaximized_Changed));

            // The true flag is passed to ValueUpdatesMessage, and the message is published only
            // when the owning SequenceHost asks for updates on the active state's load.
            var initialize = true;
            if (ParentSequenceState != null && ParentSequenceState.Parent != null)
            {
                var sequenceHost = (SequenceHost)ParentSequenceState.Parent;
                if (sequenceHost.StartValueUpdatesWhenActiveStateLoaded)
                {
                    Messager.Instance.Publish(new ValueUpdatesMessage(sequenceHost.Channel,
                                                                       sequenceHost.DriveNode,
                                                                       initialize));
                }
            }

            // Additional outputs added before the first layout could not be wired then.
            foreach (var block in GetBlockElements())
            {
                foreach (var output in block.GetAdditionalOutputs().Where(placeholder => !GetConnections(placeholder).Any()))
                {
                    // Only additional outputs with no links yet are wired to the block's main
                    // output.
                    ResetDynamicConnectionsBetween(block.OutputPlaceholder, output);
                }
            }

            if (ConnectionsWaitingRefresh.Any())
            {
                // The queued connections are refreshed in one call, and the list is cleared
                // afterwards so the next load does not repeat the work.
                RefreshConnections(ConnectionsWaitingRefresh, null, false);
                ConnectionsWaitingRefresh.Clear();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Messager.Instance.Unsubscribe<BlockSizeChangedMessage>(OnBlockSizeChanged);
            Messager.Instance.Unsubscribe<AutoScrollMessage>(HandleAutoScroll);
            // Leaving the visual tree is handled the same way as a minimize.
            OnHostMinimized();
            RemoveHandler(BaseHost.IsMaximizedChangedEvent, new EventHandler(IsMaximized_Changed));
        }

        private static void ChangeWorkMode(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var diagram = (DiagramHost)dependencyObject;
            // ProgramView and ProgramCommandView make the diagram read-only, and every other mode
            // makes it editable.
            diagram.IsReadOnly = (ApWorkMode)args.NewValue == ApWorkMode.ProgramView ||
                                 (ApWorkMode)args.NewValue == ApWorkMode.ProgramCommandView;

            // A diagram with connections gets a plain white background, and an empty or null
            // connection set shows the grid brush; the as cast gives null if that resource is not
            // a SolidColorBrush.
            if (diagram.Connections != null && diagram.Connections.Count > 0)
            {
                diagram.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                diagram.Background = diagram.FindResource("HostBackgrounBrushGrid") as SolidColorBrush;
            }
        }
    }
}
