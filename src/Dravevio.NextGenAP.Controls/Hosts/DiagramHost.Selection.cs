/*
 * Clears and sets selection and edit-mode flags on the diagram host's block elements, their input
 * and output placeholders, connections, stand-alone I/O elements and value inverters, and assigns
 * block z-order. UnselectAll runs four private reset passes and then drops the active component.
 * The drag-selection helpers mark a dragged item and the elements wired to it. Every pass walks
 * what GetBlockElements and GetStandAloneIoElements return at the time of the call. SetBlockZOrder
 * numbers unprotected blocks from 1 and then stacks protected blocks above the highest index.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Messages;
using Dravevio.NextGenAP.Core.Messaging;
using Dravevio.Tools.Common.Localization;
using Dravevio.Tools.Common.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    public partial class DiagramHost : BaseConnectionHost
    {
        /// <summary>
        /// Takes every editable element out of edit mode without touching selection: block inputs,
        /// the label under the main output, the labels under additional outputs, and stand-alone
        /// elements.
        /// </summary>
        public void CloseAllLabels()
        {
            foreach (var blockElement in GetBlockElements())
            {
                foreach (var ioChildren in blockElement.InputPlaceholders.Where(x => x?.IoElement != null).Select(x => x.IoElement))
                {
                    ioChildren.IsEditMode = false;
                }

                // The main output's element counts as a block I/O element only when this cast
                // succeeds; its label is the element held in its DiagramOutputPlaceholder.
                var leadInElement = blockElement.OutputPlaceholder.IoElement as BaseBlockIoElement;
                if (leadInElement != null && leadInElement.DiagramOutputPlaceholder.IoElement != null)
                {
                    leadInElement.DiagramOutputPlaceholder.IoElement.IsEditMode = false;
                }

                // This uses a direct cast, so every non-null additional output element must be a
                // BaseBlockIoElement, or an InvalidCastException is thrown.
                foreach (var ioChildren in blockElement.GetAdditionalOutputs().Where(x => x?.IoElement != null).Select(x => (BaseBlockIoElement)x.IoElement))
                {
                    if (ioChildren.DiagramOutputPlaceholder.IoElement != null)
                    {
                        ioChildren.DiagramOutputPlaceholder.IoElement.IsEditMode = false;
                    }
                }
            }
            foreach (var standAloneIoElement in this.GetStandAloneIoElements())
            {
                standAloneIoElement.IsEditMode = false;
            }
        }

        public void CloseAllValueInverterLists()
        {
            // ToList turns the inverters into a list so List.ForEach can close each one's list.
            this.GetAllValueInverters().ToList().ForEach(i => i.IsListOpen = false);
        }

        /// <summary>
        /// Runs the block, connection, I/O and label resets in turn, then clears ActiveComponent;
        /// SelectedElement is nulled by both the block pass and the connection pass.
        /// </summary>
        public void UnselectAll()
        {
            this.UnselectAllBlockElements();
            this.UnselectAllConnectionElements();
            this.UnselectAllIoElements();
            this.UnselectAllLabels();
            ActiveComponent = null;
        }

        private void UnselectAllBlockElements()
        {
            this.SelectedElement = null;

            foreach (BlockElement item in this.GetBlockElements())
            {
                item.IsSelected = false;
            }
        }

        private void UnselectAllConnectionElements()
        {
            this.SelectedElement = null;

            foreach (var connectionElement in this.Connections)
            {
                connectionElement.IsSelected = false;
            }
        }

        private void SelectDragItem(ISelectable dragItem)
        {
            dragItem.IsSelected = true;
        }

        /// <summary>
        /// Selects a dragged connection together with the I/O elements at both of its ends, when
        /// those ends are block placeholders; ends of any other type are left unchanged.
        /// </summary>
        private void SelectConnectionDragItem(ISelectable dragItem)
        {
            var connection = dragItem as BaseConnectionElement;
            if (connection == null)
            {
                // An item that is not a connection publishes an error by resource key name, and
                // nothing is selected.
                MessageHelper.Instance.PublishError(nameof(CommandTexts.NoConnectionFoundForConnectionRemovalMessage));
                return;
            }

            connection.IsSelected = true;

            var sourcePlaceholder = connection.OutputElement as BlockIoPlaceholder;
            if (sourcePlaceholder != null)
                sourcePlaceholder.IoElement.IsSelected = true;

            var targetPlaceholder = connection.InputElement as BlockIoPlaceholder;
            if (targetPlaceholder != null)
                targetPlaceholder.IoElement.IsSelected = true;
        }

        /// <summary>
        /// Selects a dragged block I/O element, every connection on its placeholder and both ends
        /// of each connection, so all the wiring of that element is highlighted.
        /// </summary>
        private void SelectIoElementDragItem(ISelectable dragItem)
        {
            if (!(dragItem is BaseBlockIoElement ioElement))
            {
                // Any other item type publishes the same error key and selects nothing.
                MessageHelper.Instance.PublishError(nameof(CommandTexts.NoConnectionFoundForConnectionRemovalMessage));
                return;
            }

            ioElement.IsSelected = true;

            var connections = GetConnections(ioElement.Placeholder).ToList();
            if (!connections.Any())
            {
                return;
            }

            foreach (var con in connections)
            {
                con.OutputElement.IsSelected = true;
                con.InputElement.IsSelected = true;
                con.IsSelected = true;
            }
        }

        /// <summary>
        /// Clears selection and edit mode on I/O elements and their placeholders. Placeholders
        /// without an element are skipped, so their own IsSelected stays as it was.
        /// </summary>
        public void UnselectAllIoElements()
        {
            foreach (var blockElement in GetBlockElements())
            {

                foreach (var input in blockElement.InputPlaceholders)
                {
                    if (input.IoElement == null)
                    {
                        continue;
                    }

                    input.IsSelected = false;
                    input.IoElement.IsSelected = false;
                    input.IoElement.IsEditMode = false;
                }

                // ToList copies the additional outputs, so the main output placeholder can be
                // appended without changing the block's own collection; one loop then covers all
                // outputs.
                var ioElementsOfBlockComponent = blockElement.GetAdditionalOutputs().ToList();
                ioElementsOfBlockComponent.Add(blockElement.OutputPlaceholder);

                foreach (var ioElement in ioElementsOfBlockComponent)
                {
                    if (ioElement.IoElement == null)
                    {
                        continue;
                    }

                    ioElement.IsSelected = false;
                    ioElement.IoElement.IsSelected = false;
                    ioElement.IoElement.IsEditMode = false;
                }
            }

            foreach (var ioElement in GetStandAloneIoElements())
            {
                ioElement.IsSelected = false;
                ioElement.IsEditMode = false;
            }
        }

        /// <summary>
        /// For blocks this clears the output elements themselves; for stand-alone elements it
        /// clears the label held in each DiagramOutputPlaceholder.
        /// </summary>
        private void UnselectAllLabels()
        {
            foreach (var blockElement in GetBlockElements())
            {
                var ioElementsOfBlockComponent = blockElement.GetAdditionalOutputs().ToList();
                ioElementsOfBlockComponent.Add(blockElement.OutputPlaceholder);

                foreach (var ioElement in ioElementsOfBlockComponent.Where(x => x?.IoElement != null).Select(x => x.IoElement))
                {
                    ioElement.IsSelected = false;
                    ioElement.IsEditMode = false;
                }
            }

            foreach (var ioElement in GetStandAloneIoElements())
            {
                // A null reference passes through this cast, so stand-alone elements without a
                // label are skipped by the check below.
                var label = (BaseDiagramOutputElement)ioElement.DiagramOutputPlaceholder.IoElement;
                if (label == null)
                {
                    continue;
                }

                label.IsSelected = false;
                label.IsEditMode = false;
            }
        }

        /// <summary>
        /// Sets the Z-order of block elements in the current diagram host.
        /// </summary>
        /// <remarks>
        /// Non-protected block elements are ordered first; protected block elements are placed above them.
        /// </remarks>
        internal void SetBlockZOrder()
        {
            var blockElements = GetBlockElements();

            if (!blockElements.Any())
            {
                return;
            }

            List<BlockElement> noProtectBlockElements = blockElements.Where(block => !block.IsProtected).ToList();

            int zIndex = 1;

            while (noProtectBlockElements.Count > 0)
            {
                // Taking whatever GetFirstBlock returns from the shrinking list numbers the blocks
                // in that method's order; three unprotected blocks receive 1, 2 and 3.
                var nextBlock = GetFirstBlock(noProtectBlockElements);

                // If no next block is found, the method stops here, and the remaining unprotected
                // blocks and all protected blocks keep their old indexes.
                if (nextBlock == null)
                {
                    return;
                }

                nextBlock.ZIndex = zIndex++;
                noProtectBlockElements.Remove(nextBlock);
            }

            List<BlockElement> outputBlocks = blockElements.Where(block => block.IsProtected).ToList();

            // The maximum spans every block, protected ones included, and is floored at 0. For
            // example, unprotected blocks at 1 to 3 and protected blocks at 0 give a start of 3,
            // so the protected blocks get 4 and 5. If a protected block already had 10, they would
            // get 11 and 12.
            int outBlockInitialZIndex = Math.Max(0, blockElements.Max(block => block.ZIndex));

            foreach (var block in outputBlocks)
            {
                block.ZIndex = ++outBlockInitialZIndex;
            }
        }
    }
}
