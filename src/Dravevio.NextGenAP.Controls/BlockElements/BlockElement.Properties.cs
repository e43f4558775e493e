/*
 * Holds the block's state: input and output placeholder collections, dependency-backed settings
 * for visible input counts, execution id and extendability, and the handlers that rebuild the
 * block when these change. Each collection is swapped by unsubscribing the old one and subscribing
 * a copy of the new items, so the block only observes its own copy. The first output placeholder
 * is the block's main output. Further output placeholders are extensions: they are added on an
 * extension click and removed once their signal is no longer used, through the parent DiagramHost.
 * Any change to the output collection resizes the block by the net change in items, reassigns io
 * elements and visibility, redraws the block and rewires the additional outputs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Models;
using Dravevio.NextGenAP.Controls.Models.Events;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    public partial class BlockElement : BaseElement, ISelectable, IOrdered
    {
        public BlockType BlockType
        {
            // The checks only write diagnostics; _blockType is returned whether or not an output
            // placeholder with an io element exists.
            get
            {
                if (this.OutputPlaceholder == null)
                {
                    Debug.WriteLine("No output placeholder available for the block");
                }
                else if (this.OutputPlaceholder.IoElement == null)
                {
                    Debug.WriteLine("The output placeholder of the block has no io element");
                }

                return this._blockType;
            }
        }

        public uint BlockIdentifier
        {
            get
            {
                return this._blockIdentifier;
            }

            set
            {
                this._blockIdentifier = value;
            }
        }

        private EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>> _valueChanged;
        private EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>> _notUsed;
        private RoutedEventHandler _connectionsChangedHandler;

        /// <summary>
        /// OnNewExtensionClick does nothing while this is false.
        /// </summary>
        private bool _additionalOutputPlaceholderRemoved = false;

        private BlockType _blockType;

        private uint _blockIdentifier;

        public ObservableCollection<BlockIoPlaceholder> InputPlaceholders
        {
            get
            {
                return this._inputPlaceholders;
            }

            set
            {
                // Created lazily so the unsubscribe below always has a collection to act on.
                if (this._inputPlaceholders == null)
                {
                    this._inputPlaceholders = new ObservableCollection<BlockIoPlaceholder>();
                }

                // A null value keeps the current collection, but the refresh below still runs over
                // it.
                if (value != null)
                {
                    // unsubcribe from the "old" collection
                    this._inputPlaceholders.CollectionChanged -= this.OnInputCollectionChanged;

                    // Items are copied, so later changes to the passed collection are not
                    // observed; only changes made through InputPlaceholders raise
                    // OnInputCollectionChanged.
                    this._inputPlaceholders = new ObservableCollection<BlockIoPlaceholder>(value);

                    // subscribe to the "new" collection
                    this.InputPlaceholders.CollectionChanged += this.OnInputCollectionChanged;
                }

                this.RefreshInputPlaceholders();
            }
        }

        /// <summary>
        /// Each access builds a new list; a placeholder counts as hidden when it is Hidden or
        /// Collapsed.
        /// </summary>
        public List<BlockIoPlaceholder> VisibleInputPlaceholders => this.InputPlaceholders.Where(x => x.Visibility == Visibility.Visible).ToList();

        public List<BlockIoPlaceholder> HiddenInputPlaceholders => this.InputPlaceholders.Where(x => x.Visibility != Visibility.Visible).ToList();

        /// <summary>
        /// Bool whether additional outputs are available -> output handle visibility
        /// </summary>
        public bool HasAdditionalOutputs
        {
            get
            {
                // The first entry is the main output, so the count must exceed one; a main output
                // plus one extension gives 2, which is true.
                return this._outputPlaceholders.Count() > 1;
            }
        }

        public BlockIoPlaceholder OutputPlaceholder
        {
            get
            {
                return this.GetOutputPlaceholder();
            }

            set
            {
                if (value == null)
                {
                    // A null value is ignored rather than clearing the main output.
                    Debug.WriteLine($"No placeholder given - {nameof(OutputPlaceholder)}");
                    return;
                }

                if (this._outputPlaceholders == null)
                {
                    // The collection passed here is not null, so the new collection is subscribed
                    // to OnOutputCollectionChanged before the item is stored.
                    this.SetOutputPlaceholders(new ObservableCollection<BlockIoPlaceholder>());
                }

                // replace the first placeholder if available
                if (this._outputPlaceholders.Any())
                {
                    // Replacing index 0 raises a Replace with one old and one new item, so
                    // OnOutputCollectionChanged computes 1 - 1 = 0 and the size change is zero.
                    this._outputPlaceholders[0] = value;
                }
                else
                {
                    // add the output
                    this._outputPlaceholders.Add(value);
                }

                // update the size of this object
                this.SetSize(0);
            }
        }

        #region Visible Count DependencyProperty

        public static DependencyProperty MinVisibleInputCountProperty;

        public int MinVisibleInputCount
        {
            get
            {
                return (int)this.GetValue(BlockElement.MinVisibleInputCountProperty);
            }

            set
            {
                this.SetValue(BlockElement.MinVisibleInputCountProperty, value);
            }
        }

        private static void OnMinVisibleInputCountChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var thisBlock = (BlockElement)d;
            // Only writes a diagnostic; the new minimum is still stored, for example min 5 with
            // max 3.
            if (thisBlock.MaxVisibleInputCount < (int)e.NewValue)
            {
                Debug.WriteLine("Value for min input count can't be bigger than value for max input count");
            }
        }

        public static DependencyProperty MaxVisibleInputCountProperty;

        public int MaxVisibleInputCount
        {
            get
            {
                return (int)this.GetValue(BlockElement.MaxVisibleInputCountProperty);
            }

            set
            {
                this.SetValue(BlockElement.MaxVisibleInputCountProperty, value);
            }
        }

        private static void OnMaxVisibleInputCountChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var thisBlock = (BlockElement)d;
            // Neither check rejects the value; the new maximum is stored even when it is below 1
            // or below the minimum.
            if ((int)e.NewValue < 1)
            {
                Debug.WriteLine("Value for max input count need to be minimum 1");
            }
            else if (thisBlock.MinVisibleInputCount > (int)e.NewValue)
            {
                Debug.WriteLine("Value for max input count can't be smaller than value for min input count");
            }
        }
        #endregion

        protected Size DefaultSize = new Size(60, 60);
        /// <summary>
        /// Starts as empty text at size 17; pixels-per-dip is taken from the DPI of a new
        /// TextBlock.
        /// </summary>
        private FormattedText _headerText = new FormattedText(
            string.Empty,
            System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface(
                new FontFamily(),
                FontStyles.Normal,
                FontWeights.Normal,
                new FontStretch()),
            17,
            Brushes.Black,
            VisualTreeHelper.GetDpi(new System.Windows.Controls.TextBlock()).PixelsPerDip);

        public static DependencyProperty ExecutionIdProperty;
        public static DependencyProperty IsExtendableProperty;
        private double RotationAngle = 0;

        private BlockElementState _elementState;

        /// <summary>
        /// Input IoElements of the placeholders.
        /// Access through InputPlaceholders
        /// </summary>
        protected ObservableCollection<BlockIoPlaceholder> _inputPlaceholders;

        /// <summary>
        /// Output IoElements of the placeholders.
        /// Access through OutputPlaceholder;
        /// </summary>
        protected ObservableCollection<BlockIoPlaceholder> _outputPlaceholders;

        /// <summary>
        /// handle for the extension maker for the blockelement
        /// </summary>
        private ExtensionHandle _extensionHandle;

        public uint ExecutionId
        {
            get { return (uint)this.GetValue(ExecutionIdProperty); }
            set { this.SetValue(ExecutionIdProperty, value); }
        }

        public bool IsExtendable
        {
            get { return (bool)this.GetValue(IsExtendableProperty); }
            set { this.SetValue(IsExtendableProperty, value); }
        }

        public ExtensionHandle ExtensionHandle { get => _extensionHandle; private set => _extensionHandle = value; }

        /// <summary>
        /// Maps each input placeholder to the io element created for it.
        /// </summary>
        private Dictionary<BlockIoPlaceholder, BaseIoElement> _inputIoElements = new Dictionary<BlockIoPlaceholder, BaseIoElement>();

        private List<BaseIoElement> _outputIoElements = new List<BaseIoElement>();

        #region Events
        private static void OnIsExtendableChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var blockElement = (BlockElement)d;

            // Rebuilds in sequence: old inputs and outputs are removed, placeholders are created,
            // io elements are assigned, and visibility is applied last over the full set.
            blockElement.RemovePreviousInputsAndOutputs();
            blockElement.CreateIoPlaceholder();
            blockElement.SetPlaceholdersIoElements();
            blockElement.SetPlaceHolderVisibility();
        }

        private void OnInputCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Io elements are rebuilt first, so the assignment and visibility steps work on the
            // current placeholders.
            this.RefreshInputPlaceholders();

            // we need to set the IoElements to all placeholders
            this.SetPlaceholdersIoElements();

            // set visibility (between min & max)
            this.SetPlaceHolderVisibility();

            this.InvalidateVisual();
        }

        private void OnOutputCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // set the size of this object
            int outputCountBefore = e.OldItems == null ? 0 : e.OldItems.Count;
            int outputCountAfter = e.NewItems == null ? 0 : e.NewItems.Count;
            this.SetSize(outputCountBefore - outputCountAfter);

            // We need to set the ioElements to all placeholders
            this.SetPlaceholdersIoElements();

            // set visibility (between min & max)
            this.SetPlaceHolderVisibility();

            this.InvalidateVisual();

            // refresh the outputs: wire the additional outputs to the block's output
            this.HandleVisDataUpdated();
        }

        private void OutputPlaceholder_ValueChanged(object sender, ValueChangedEventArgs<BaseDiagramOutputElement> e)
        {
        }

        private void OnNewExtensionClick(object sender, RoutedEventArgs e)
        {
            // Extensions are added only after this flag has been set.
            if (!this._additionalOutputPlaceholderRemoved)
            {
                return;
            }

            // A click that originates from the main output's io element never adds an extension.
            if (e.OriginalSource == this.OutputPlaceholder.IoElement)
            {
                return;
            }

            // The handle is resized before the new output is added, and io elements and visibility
            // are then reapplied to include it.
            this.ResetNewExtensionHandleSize();
            this.AddOutputPlaceholder();
            this.SetPlaceholdersIoElements();
            this.SetPlaceHolderVisibility();
        }

        private void OutputPlaceholder_NotUsed(object sender, ValueChangedEventArgs<BaseDiagramOutputElement> e)
        {
            // The main output is skipped here, so it is never removed by this handler.
            if (e.OriginalSource == this.OutputPlaceholder.IoElement)
            {
                return;
            }

            // Retrieve the output placeholder where the signal removed
            var placeholderToRemove = this._outputPlaceholders.FirstOrDefault(p => p.IoElement == e.OriginalSource);

            // Remove the respective output placeholder. The idea is to always have a free
            // output handle where a new connection can be created
            this.RemoveOutputPlaceholder(placeholderToRemove);
        }

        public void RemoveOutputPlaceholder(BlockIoPlaceholder placeholderToremove)
        {
            // With nothing to remove, only the extension handle size is reset.
            if (placeholderToremove == null)
            {
                this.ResetNewExtensionHandleSize();
                return;
            }

            DiagramHost host = this.GetParent<DiagramHost>();
            // Without a DiagramHost parent, the placeholder stays in the collection and only a
            // diagnostic is written.
            if (host == null)
            {
                Debug.WriteLine($"Exception was thrown - {nameof(RemoveOutputPlaceholder)}");
                return;
            }

            // The canvas element is removed before the collection entry; the Remove below raises
            // OnOutputCollectionChanged, which resizes by 1 - 0 = 1 and rewires the outputs.
            host.RemoveInkCanvasElement(placeholderToremove);

            this._outputPlaceholders.Remove(placeholderToremove);

            this.ResetNewExtensionHandleSize();
        }
        #endregion

        #region Private methods

        private BlockIoPlaceholder GetOutputPlaceholder()
        {
            // Returns null when the collection is missing or empty, so callers of
            // OutputPlaceholder must handle null.
            if (this._outputPlaceholders == null)
            {
                return null;
            }

            return this._outputPlaceholders.Any() ? this._outputPlaceholders[0] : null;
        }

        private void SetOutputPlaceholders(IEnumerable<BlockIoPlaceholder> outputPlaceholders)
        {
            if (this._outputPlaceholders == null)
            {
                this._outputPlaceholders = new ObservableCollection<BlockIoPlaceholder>();
            }

            // Uses the same swap as the InputPlaceholders setter: a null argument keeps the
            // current collection, and the resize still runs.
            if (outputPlaceholders != null)
            {
                // unsubcribe from the "old" collection
                this._outputPlaceholders.CollectionChanged -= this.OnOutputCollectionChanged;

                this._outputPlaceholders = new ObservableCollection<BlockIoPlaceholder>(outputPlaceholders);

                // subscribe to the "new" collection
                this._outputPlaceholders.CollectionChanged += this.OnOutputCollectionChanged;
            }

            this.SetSize(0);
        }

        private void AddOutputPlaceholder()
        {
            // Without a DiagramHost parent, no extension is added.
            DiagramHost host = this.GetParent<DiagramHost>();
            if (host == null)
            {
                return;
            }

            List<BaseConnectionElement> connections = host.GetConnections(this.OutputPlaceholder);
            // Reads the io element held by the placeholder of the main output's io element; this
            // is the element that gets moved to an extension.
            var outputIoElement = ((BaseBlockIoElement)this.OutputPlaceholder.IoElement).Placeholder.IoElement;

            // Nothing is moved unless the main output has at least one connection and that inner
            // io element exists.
            if (!connections.Any() || outputIoElement == null)
            {
                return;
            }

            ((BaseBlockIoElement)this.OutputPlaceholder.IoElement).Placeholder.SetIoElement(null);
            // The inner placeholder is cleared before the moved element's DataContext is passed
            // on; a DataContext that is not a BaseDiagramOutputElement arrives as null.
            this.AddAdditionalOutput(outputIoElement.DataContext as BaseDiagramOutputElement);
        }

        private void RefreshInputPlaceholders()
        {
            // All existing input io elements are dropped first, so a placeholder removed from the
            // collection leaves no element behind.
            this.RemoveInputIoElements();
            // Iterates a snapshot copy of the placeholders and adds one io element for each.
            this.InputPlaceholders.ToList().ForEach(this.AddInputIoElement);
            // Requests a new measure pass, since the input count can change the block's layout.
            this.InvalidateMeasure();
        }
        #endregion
    }
}
