/*
 * Manages a block's output side: the main output placeholder sits first in _outputPlaceholders and
 * any additional output placeholders follow it. Each placeholder's IO element carries a
 * DiagramOutputPlaceholder that holds at most one diagram output. AddDiagramOutput decides whether
 * a new diagram output goes into the main slot or into additional placeholders. When it needs
 * additional placeholders, AddAdditionalOutput appends them and asks the parent DiagramHost to
 * move neighbouring blocks, returning the connections that result. State-transition outputs are
 * found across these slots, swapped in place and linked to the host's parent sequence state. Input
 * and output placeholders are laid out relative to the block header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Automation;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.Models.Pathfinding;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    public partial class BlockElement : BaseElement, ISelectable, IOrdered
    {
        /// <summary>
        /// Registers the block's dependency properties once per type, before any instance exists.
        /// </summary>
        static BlockElement()
        {
            // The visible input count defaults to a range of 1 to 8, and both bounds have change
            // callbacks.
            MinVisibleInputCountProperty = DependencyProperty.Register(
                nameof (MinVisibleInputCount),
                typeof (int),
                typeof (BlockElement),
                new PropertyMetadata(1, OnMinVisibleInputCountChanged));
            MaxVisibleInputCountProperty = DependencyProperty.Register(
                nameof (MaxVisibleInputCount),
                typeof (int),
                typeof (BlockElement),
                new PropertyMetadata(8, OnMaxVisibleInputCountChanged));
            // ExecutionId has no metadata, so it defaults to 0 and changes raise no callback.
            ExecutionIdProperty = DependencyProperty.Register(nameof (ExecutionId),
                                                              typeof (uint), typeof (BlockElement));

            // IsExtendable starts false, and its callback runs whenever the value changes.
            IsExtendableProperty = DependencyProperty.Register(nameof (IsExtendable),
                                                               typeof (bool),
                                                               typeof (BlockElement),
                                                               new PropertyMetadata(false, OnIsExtendableChanged));
        }

        /// <summary>
        /// The explicit interface members just forward to the block's own IsSelected and Order
        /// properties.
        /// </summary>
        bool ISelectable.IsSelected
        {
            get =>
                this.IsSelected;
            set =>
                this.IsSelected = value;
        }

        int IOrdered.Order
        {
            get =>
                this.Order;
            set =>
                this.Order = value;
        }

        /// <summary>
        /// Adds a new additional output and connects it to the element's output placeholder which previously only had a diagram output
        /// </summary>
        /// <param name="systemOutput">The output which has to be connected</param>
        /// <returns>The new created connections</returns>
        public List<BaseConnectionElement> AddAdditionalOutput(BaseDiagramOutputElement systemOutput)
        {
            // Builds a fresh placeholder of the same runtime type as the main output, so that type
            // needs a public parameterless constructor; the diagram slot comes from the new
            // placeholder's IO element.
            var blockPlaceHolder = Activator.CreateInstance(this.OutputPlaceholder.GetType()) as BlockIoPlaceholder;
            var diagramPlaceholder =
                ((BaseBlockIoElement) blockPlaceHolder.IoElement).DiagramOutputPlaceholder;
            // Accepts the output only when its type equals or derives from the slot's
            // IoElementType; otherwise it logs the error and returns an empty list without adding
            // anything.
            if ((systemOutput.GetType() != diagramPlaceholder.IoElementType) &&
                (!systemOutput.GetType().IsSubclassOf(diagramPlaceholder.IoElementType)))
            {
                Logger.Instance.Error("The output type must be equal or drived from its output placeholder base type.");
                return new List<BaseConnectionElement>();
            }

            // Fills the new slot and links it back to this block and to its IO element before the
            // placeholder is appended.
            diagramPlaceholder.SetIoElement(systemOutput);
            blockPlaceHolder.Type            = BlockIoPlaceholderType.Input;
            diagramPlaceholder.ParentBlock   = this;
            diagramPlaceholder.ParentIoElement = blockPlaceHolder.IoElement;

            // Appending after index 0 makes this an additional output, and GetAdditionalOutputs
            // will return it in insertion order.
            this._outputPlaceholders.Add(blockPlaceHolder);

            DiagramHost parentDiagramHost = this.GetParent<DiagramHost>();
            // Without a hosting DiagramHost the placeholder stays added, but no layout change or
            // connections are produced.
            if(parentDiagramHost == null)
            {
                return new List<BaseConnectionElement>();
            }

            // The host shifts surrounding blocks and stand-alone inputs to make room, and its
            // returned connections are the result.
            return parentDiagramHost.MoveOtherBlocksAndStandAloneInputsOrDownIfNeeded(this, false);
        }

        /// <summary>
        /// Returns all additional outputs of the element
        /// </summary>
        /// <returns>All additional additional outputs of the element</returns>
        public IEnumerable<BlockIoPlaceholder> GetAdditionalOutputs() =>
            this._outputPlaceholders.Skip(1).ToList();

        /// <summary>
        /// Clears all additional outputs of the element
        /// </summary>
        public void ClearAdditionalOutputs()
        {
            // GetAdditionalOutputs returns a ToList copy, so removing from _outputPlaceholders
            // inside this loop is allowed; the main output at index 0 is never removed.
            foreach (var additionalOutputsPlaceholder in this.GetAdditionalOutputs())
            {
                this._outputPlaceholders.Remove(additionalOutputsPlaceholder);
            }
        }

        /// <summary>
        /// Positions each visible input placeholder on the left edge and then arranges the outputs;
        /// VisibleInputPlaceholders must have at least as many entries as _inputIoElements.
        /// </summary>
        internal void RepositionBlockInputPlaceholders()
        {
            // _inputIoElements is indexed by placeholder, so its count bounds the loop and each
            // visible placeholder looks up its linked IO element.
            for (int blockInputPlaceholderIndex = 0; blockInputPlaceholderIndex < this._inputIoElements.Count; ++blockInputPlaceholderIndex)
            {
                BaseIoElement linkedIoElement =
                    this._inputIoElements[this.VisibleInputPlaceholders[blockInputPlaceholderIndex]];

                // The negative X places two thirds of the placeholder left of the block edge; for
                // example, a width of 30 gives X = -20.
                double horizontalFixEndPosition =
                    -2d * this.VisibleInputPlaceholders[blockInputPlaceholderIndex].DesiredSize.Width / 3d;
                // Rows are 45 apart below the header; with a header height of 30, index 1 starts
                // at 30 + 2 + 45 = 77.
                double verticalFixEndPosition    = this._headerHeight + 2d + 45d * blockInputPlaceholderIndex;
                double verticalOffset = verticalFixEndPosition % Pathfinder.GridSize;

                // Then the remainder of that value modulo Pathfinder.GridSize, plus 2, is added to
                // it.
                verticalFixEndPosition += verticalOffset + 2d;

                this.VisibleInputPlaceholders[blockInputPlaceholderIndex].X = horizontalFixEndPosition;
                this.VisibleInputPlaceholders[blockInputPlaceholderIndex].Y = verticalFixEndPosition;

                // The placeholder keeps its new X and Y even when no IO element is linked; only
                // the Arrange call is skipped.
                if (linkedIoElement == null)
                {
                    continue;
                }

                linkedIoElement.Arrange(new Rect(horizontalFixEndPosition,
                                             verticalFixEndPosition,
                                             linkedIoElement.DesiredSize.Width,
                                             linkedIoElement.DesiredSize.Height));
            }

            // Each output IO element must be a BaseBlockIoElement, or the cast throws.
            for (int outputIndex = 0;
                 outputIndex < this._outputIoElements.Count;
                 outputIndex++)
            {
                BaseBlockIoElement outputIoElement =
                    (BaseBlockIoElement) this._outputIoElements[outputIndex];

                // The first output is the main output and is arranged on the left; every later one
                // is arranged on the right using its index.
                if (outputIndex == 0)
                {
                    this.ArrangeBlockIoElementLeft(outputIoElement);
                }
                else
                {
                    this.ArrangeBlockIoElementRight(outputIoElement, outputIndex);
                }
            }
        }

        /// <summary>
        /// Adds an additional diagram output
        /// </summary>
        /// <param name="element">The element which should be added as diagram output</param>
        /// <returns>The new created connections</returns>
        public List<BaseConnectionElement> AddDiagramOutput(BaseDiagramOutputElement element)
        {
            // Logs an error and returns an empty list when the block is not inside a DiagramHost.
            DiagramHost parentDiagramHost = this.GetParent<DiagramHost>();
            if(parentDiagramHost == null)
            {
                Logger.Instance.Error("Diagram host not found");
                return new List<BaseConnectionElement>();
            }

            return this.AddDiagramOutput(parentDiagramHost, element);
        }

        /// <summary>
        /// Adds an additional diagram output
        /// </summary>
        /// <param name="diagramHost">The diagram host where the connections should be created</param>
        /// <param name="element">The element which should be added as diagram output</param>
        /// <returns>The new created connections</returns>
        public List<BaseConnectionElement> AddDiagramOutput(DiagramHost diagramHost, BaseDiagramOutputElement element)
        {
            // Whether the main output already has connections decides between appending an
            // additional output and filling the main slot.
            var existingConnections = diagramHost.GetConnections(this.OutputPlaceholder);
            var resultConnections = new List<BaseConnectionElement>();

            // With existing connections, the element always becomes an additional output, and the
            // main output's refreshed connections are added to the result.
            if(existingConnections.Any())
            {
                resultConnections.AddRange(this.AddAdditionalOutput(element));
                resultConnections.AddRange(diagramHost.GetConnections(this.OutputPlaceholder));
            }
            else
            {
                // The main output's own diagram slot, which holds at most one diagram output.
                var newOutputContainer =
                    ((BaseBlockIoElement) this.OutputPlaceholder.IoElement).DiagramOutputPlaceholder;
                // An empty slot takes the element directly; measure and arrange are invalidated so
                // the IO element's layout is redone with the new child.
                if(newOutputContainer.IoElement == null)
                {
                    newOutputContainer.SetIoElement(element);
                    newOutputContainer.ParentBlock   = this;
                    newOutputContainer.ParentIoElement = this.OutputPlaceholder.IoElement;
                    this.OutputPlaceholder.IoElement.InvalidateMeasure();
                    this.OutputPlaceholder.IoElement.InvalidateArrange();
                }
                else
                {
                    // The slot is occupied, so the existing output is deep-copied and moved out:
                    // the copy becomes the first additional output and the element the second, and
                    // the main slot is emptied.
                    var newOutput =
                        newOutputContainer.IoElement.DeepCopy() as BaseDiagramOutputElement;
                    // _isTrackingConnectionsChanged stays false while the two placeholders are
                    // added and the main slot is cleared, and it is set back to true afterwards.
                    this.StopTrackConnectionsChanged();
                    resultConnections.AddRange(this.AddAdditionalOutput(newOutput));
                    resultConnections.AddRange(this.AddAdditionalOutput(element));
                    // The main slot is cleared only after the copy has been placed, so the old
                    // output is never missing from both places.
                    newOutputContainer.SetIoElement(null);
                    newOutput.UpdateAddressViewer();
                    this.StartTrackConnectionsChanged();

                    var newConnections = diagramHost.GetConnections(this.OutputPlaceholder);
                    resultConnections.AddRange(newConnections);
                }
            }

            // In every branch the element's address display is refreshed, and all connections
            // inside the block's area are appended to the result.
            element.UpdateAddressViewer();
            var connectionsToUpdate = diagramHost.CollectConnectionsInBlockArea(this).ToList();
            resultConnections.AddRange(connectionsToUpdate);
            return resultConnections;
        }

        /// <summary>
        /// Returns the state transition diagram output. If the output isn't a diagram output the state transition output will be also within the additional outputs.
        /// </summary>
        /// <returns>the state transition diagram output</returns>
        public StateTransitionDiagramOutput GetStateTransitionOutput()
        {
            // The main slot is checked first, so a state-transition output there wins over any in
            // the additional outputs.
            BlockIoPlaceholder diagramOutputPlaceholder =
                ((BaseBlockIoElement) this.OutputPlaceholder.IoElement).DiagramOutputPlaceholder;
            if((diagramOutputPlaceholder.IoElement != null) &&
               diagramOutputPlaceholder.IoElement is StateTransitionDiagramOutput)
            {
                return diagramOutputPlaceholder.IoElement as StateTransitionDiagramOutput;
            }

            // The additional outputs are scanned in order, and placeholders without a block IO
            // element or a diagram output are skipped; null means no state-transition output was
            // found.
            foreach(BlockIoPlaceholder outputPlaceholder in this.GetAdditionalOutputs())
            {
                var ioElement = outputPlaceholder.IoElement as BaseBlockIoElement;
                if(ioElement?.DiagramOutputPlaceholder?.IoElement == null)
                {
                    continue;
                }

                if(ioElement.DiagramOutputPlaceholder.IoElement is StateTransitionDiagramOutput)
                {
                    return ioElement.DiagramOutputPlaceholder.IoElement as StateTransitionDiagramOutput;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces or adds additional output
        /// </summary>
        /// <param name="newStOutput">The new state transition output which should be replaced.</param>
        /// <param name="existingStOutput">The existing state transition output which should replaced. Please set to null if there is no state transition output.</param>
        public void ReplaceStateTransitionOutput(
            StateTransitionDiagramOutput newStOutput,
            StateTransitionDiagramOutput existingStOutput)
        {
            // A null replacement does nothing, and when existingStOutput is null the call changes
            // nothing either.
            if(newStOutput == null)
            {
                return;
            }

            // The new output takes over the existing output's own slot, so it ends up in the same
            // position.
            if(existingStOutput != null)
            {
                existingStOutput.DiagramOutputPlaceholder.SetIoElement(newStOutput);
            }
        }

        /// <summary>
        /// Stops tracking connection changes (e.g. position change)
        /// </summary>
        public void StopTrackConnectionsChanged()
            => this._isTrackingConnectionsChanged = false;

        /// <summary>
        /// Starts tracking connection changes (e.g. position change)
        /// </summary>
        public void StartTrackConnectionsChanged()
            => this._isTrackingConnectionsChanged = true;

        /// <summary>
        /// Enables/disables the extension handle
        /// </summary>
        public void SetExtensionHandleState(bool isEnabled)
        {
            // With no extension handle the call has no effect.
            if(this.ExtensionHandle != null)
            {
                this.ExtensionHandle.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Supplies the UI Automation peer that represents this block to automation clients.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer() =>
            new BlockElementAutomationPeer(this);

        ///  <summary>                                                                                            
        /// Adds an additional state transition "script diagram output"                                           
        ///  </summary>                                                                                           
        /// <param name="newDiagramOutput">The new state transition output</param>                                
        /// <returns>The new created connections</returns>                                           
        public IEnumerable<BaseConnectionElement> AddStateTransitionOutput(                                      
                BaseDiagramOutputElement newDiagramOutput)  
        {                                        
                // Any output that is not a StateTransitionDiagramOutput is ignored and an empty
                // list is returned.
                StateTransitionDiagramOutput newStOutput =                                
                    newDiagramOutput as                                               
                        StateTransitionDiagramOutput;                          
                                                                                  
                if (newStOutput == null)                                    
                {                                                           
                    return new List<BaseConnectionElement>();               
                }                                                           
                                                                               
                List<BaseConnectionElement> resultConnections =             
                        new List<BaseConnectionElement>();                        
                DiagramHost parentDiagramHost =                             
                        this.GetParent<DiagramHost>();                      
                // Without a DiagramHost there is no parent sequence state to link to, so nothing
                // changes.
                if (parentDiagramHost == null)                              
                {                                                           
                    return resultConnections;                               
                }                                                           
                                                                               
                // A block keeps at most one state-transition output: a new one is added only when
                // none exists, and otherwise it replaces the existing one.
                StateTransitionDiagramOutput existingStOutput =             
                        this.GetStateTransitionOutput();                            
                if (existingStOutput == null)                               
                {                                                           
                    resultConnections.AddRange(AddDiagramOutput(newDiagramOutput));  
                }                                                           
                else                                                        
                {                                                           
                    // The replacement branch creates no connections, so the method returns an
                    // empty list for it.
                    this.ReplaceStateTransitionOutput(newStOutput, existingStOutput);  
                    // The old output's link to the host's parent sequence state is removed after
                    // it has left its slot.
                    existingStOutput.RemoveStateTransitionConnection(parentDiagramHost
                                                                             .ParentSequenceState, true);
                }

                // Both branches end by linking the new output to the host's parent sequence state.
                newStOutput.AddStateTransitionConnection(parentDiagramHost.ParentSequenceState);

                return resultConnections;
        }

        /// <summary>
        /// True when the connection's OutputElement is not the main output placeholder; the
        /// comparison calls Equals on OutputElement.
        /// </summary>
        private bool IsConnectionOutputIsNotBlockOutput(BaseConnectionElement connectionElement) =>
            !connectionElement.OutputElement.Equals(this.OutputPlaceholder);

        /// <summary>
        /// The same test applied to the connection's InputElement.
        /// </summary>
        private bool IsConnectionInputIsNotBlockOutput(BaseConnectionElement connectionElement) =>
            !connectionElement.InputElement.Equals(this.OutputPlaceholder);

        /// <summary>
        /// Only clears the placeholder's ParentBlock back-reference.
        /// </summary>
        private void UnsubscribeFromPropertyChanged(BlockIoPlaceholder placeholder) =>
            placeholder.ParentBlock = null;

        /// <summary>
        /// Only sets the placeholder's ParentBlock back to this block.
        /// </summary>
        private void NotifyPropertyChangedSubscriptions(BlockIoPlaceholder placeholder) =>
            placeholder.ParentBlock = this;
    }
}
