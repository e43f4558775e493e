/*
 * Keeps the diagram's execution IDs, print mode and block layout consistent as its contents
 * change. When the items or the items source change, it trims connections, renumbers the local
 * blocks so their IDs avoid those used in other states of the parent sequence, and copies the
 * host's print mode onto every element and connection. After item changes it also publishes this
 * host's block count while the parent state is active. When a block grows, the size-changed
 * handler pushes blocks and stand-alone inputs below it into 60-unit steps and refreshes the
 * connections touching anything that moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Helper;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    /// <summary>
    /// The Diagram Host contains blocks and inputs which can be freely arranged. 
    /// </summary>
    public partial class DiagramHost : BaseConnectionHost
    {
        /// <inheritdoc />
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e) 
        {
            // Connections are trimmed, IDs renumbered and print mode applied before the base
            // handler runs, so the base handler sees the updated state.
            TrimConnections();
            Synchronize();
            ApplyPrintMode();
            base.OnItemsChanged(e);
            // The count indicator is only updated for an active parent state, and it counts the
            // blocks of this host alone.
            if (ParentSequenceState != null)
            {
                if (ParentSequenceState.IsActive)
                {
                    Messager.Instance.Publish(
                        new UpdateBlockCountIndicatorMessage(
                            ParentSequenceState.DisplayName, GetBlockElements().Count()));
                }
            }
        }

        /// <inheritdoc />
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            TrimConnections();
            Synchronize();
            ApplyPrintMode();
            base.OnItemsSourceChanged(oldValue, newValue);
        }
        
        /// <summary>
        /// Gives each local block an execution ID counting up from 1 and skips IDs held by blocks
        /// in other states of the sequence. For example, if other states use 1 and 3, local blocks
        /// A, B and C get 2, 4 and 5. Local blocks' old IDs are not reserved, so they are freely
        /// reassigned.
        /// </summary>
        private void Synchronize()
        {
            uint nextExecutionId = 1;
            List<uint> existingIds = new List<uint>();
            var sequenceState = ParentSequenceState;
            List<BlockElement> bodyElements;
            if (sequenceState != null)
            {
                // Without a sequence host this falls back to the local blocks, so no IDs are
                // reserved and numbering starts cleanly at 1.
                var blocksFromAllStates = sequenceState.SequenceHost?.GetBlocksFromAllStates() ?? GetBlockElements().ToList();
                List<BlockElement> localElements = GetBlockElements().ToList();
                existingIds.AddRange(blocksFromAllStates.Where(x => !localElements.Contains(x)).Select(x => x.ExecutionId).ToList());
                // The order comes from the all-states list rather than from this host's items, so
                // numbering follows the sequence's block order.
                bodyElements = blocksFromAllStates.Where(x => localElements.Contains(x)).ToList();
            }
            else
            {
                bodyElements = GetBlockElements().ToList();
            }
            
            foreach (var item in bodyElements)
            {
                // IDs stop below 65535. Once the counter reaches that value, any remaining blocks
                // keep whatever ID they already had.
                while (nextExecutionId < 65535u)
                {
                    if (!existingIds.Contains(nextExecutionId))
                    {
                        item.ExecutionId = nextExecutionId;
                        nextExecutionId++;
                        break;
                    }

                    nextExecutionId++;
                }
            }
        }

        private void ApplyPrintMode()
        {
            if (Items == null)
            {
                return;
            }

            // Connections are included so they print in the same mode as the blocks and inputs.
            foreach (var element in Items.OfType<BaseElement>().Concat(Connections))
            {
                element.IsPrintMode = IsPrintMode;
            }
        }
        
        /// <summary>
        /// Ignores messages whose element is not a BaseElement or whose block belongs to another
        /// diagram host.
        /// </summary>
        private void OnBlockSizeChanged(BlockSizeChangedMessage message)
        {
            BaseElement element = message.Element as BaseElement;
            if (element == null)
            {
                return;
            }

            if (!Equals(message.DiagramHostOfBlock))
            {
                return;
            }
            
            MoveOtherBlocksAndStandAloneInputsOrDownIfNeeded(element as BlockElement);
        }
        
        /// <summary>
        /// Moves any overlapping blocks and stand alone inputs below the given block and runs down the rest until there are no overlaps.
        /// </summary>
        /// <param name="changedBlock">the block which created overlaps because it got bigger</param>
        /// <param name="recalculateConnections">if the connections should be recalculated in the given region - true for ongoing changes, false for operations which recalculate anyway</param>
        /// <returns>A list of all connections which have been modified during the operation</returns>
        public List<BaseConnectionElement> MoveOtherBlocksAndStandAloneInputsOrDownIfNeeded(BlockElement changedBlock, bool recalculateConnections = true)
        {
            IEnumerable<BaseElement> elements = GetBlocksAndStandAloneElements();
            // Measures with unlimited space so the block's size reflects its new content before
            // its area is read.
            changedBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Rect boundsWithMargin = GetBlockAreaWithDiagramOutputs(changedBlock);
            // Widens the area by 60 above and 60 below. For example, an area at Y=100 with height
            // 200 becomes a band from 40 to 360.
            var totalBoundsWithMargin = new Rect(boundsWithMargin.X, boundsWithMargin.Y - 60d, boundsWithMargin.Width, boundsWithMargin.Height + 120d);

            List<BlockElement> movedBlockElements = new List<BlockElement>();
            List<BaseBlockIoElement> movedIoElements = new List<BaseBlockIoElement>();
            List<BaseElement> movedPlaceholders = new List<BaseElement>();
            List<BaseElement> validationList = new List<BaseElement>();
            
            foreach (var element in elements)
            {
                // Elements whose top lies above the changed block are never moved.
                if (element.Y < changedBlock.Y)
                {
                    continue;
                }
                
                // Other blocks are tested by their area including diagram outputs. Stand-alone
                // inputs and outputs are tested by their total bounds.
                if (element is BlockElement potentialNewBlockPosition)
                {
                    if (!Equals(changedBlock,potentialNewBlockPosition))
                    {

                        if(GetBlockAreaWithDiagramOutputs(potentialNewBlockPosition).IntersectsWith(totalBoundsWithMargin))
                        {
                            validationList.Add(potentialNewBlockPosition);
                        }

                    }
                }

                if (element is BaseBlockIoElement potentialNewStandAloneInputPosition)
                {
                    if (potentialNewStandAloneInputPosition.GetTotalBounds().IntersectsWith(totalBoundsWithMargin))
                    {
                        validationList.Add(potentialNewStandAloneInputPosition);
                    }
                }
            }

            // Order and move any intersected elements sequentially under the specified element and check again if all elements are valid now
            List<BaseElement> validatedElements = new List<BaseElement>();
            // Takes the first overlapping element and moves it under the changed block. It then
            // restacks every element lower than that one, in comparer order, each under the
            // previous, and removes all of them from the list of elements still to check.
            while (validationList.Count > 0)
            {
                var intersectingElement = validationList.FirstOrDefault();
                if (!validatedElements.Contains(intersectingElement))
                {
                    List<BaseElement> intersectingElements = elements
                        .Where(x => !Equals(intersectingElement, x))
                        .Where(x => x.Y > intersectingElement.Y).ToList();

                    // Sorting by ElementPositionComparer fixes the order in which lower elements
                    // are stacked one under another.
                    intersectingElements.Sort(new ElementPositionComparer());

                    SetToNextValidPositionBelow(intersectingElement, changedBlock);
                    if (intersectingElement is BlockElement intersectingBlockElement)
                    {
                        // Placeholders of moved blocks are collected so their connections can be
                        // found afterwards.
                        movedPlaceholders.AddRange(intersectingBlockElement.InputPlaceholders);
                        movedPlaceholders.Add(intersectingBlockElement.OutputPlaceholder);
                        movedBlockElements.Add(intersectingBlockElement);
                    }

                    if (intersectingElement is BaseBlockIoElement intersectingBlockIoElement)
                    {
                        movedIoElements.Add(intersectingBlockIoElement);
                    }

                    validatedElements.Add(intersectingElement);

                    BaseElement elementAbove = intersectingElement;
                    for (int i = 0; i < intersectingElements.Count; i++)
                    {
                        // Elements placed in this cascade need no separate check later.
                        if (validationList.Contains(intersectingElements[i]))
                        {
                            validationList.Remove(intersectingElements[i]);
                        }

                        // Already placed elements keep their position, and the cascade continues
                        // under the last element that was placed.
                        if (validatedElements.Contains(intersectingElements[i]))
                        {
                            continue;
                        }

                        // Every lower element is set directly under the previous one, not just
                        // those that overlapped. An element far below is pulled up into the stack,
                        // and gaps close as well as overlaps.
                        SetToNextValidPositionBelow(intersectingElements[i], elementAbove);
                        if (intersectingElements[i] is BlockElement intersectedBlockElement)
                        {
                            movedPlaceholders.AddRange(intersectedBlockElement.InputPlaceholders);
                            movedPlaceholders.Add(intersectedBlockElement.OutputPlaceholder);
                            movedBlockElements.Add(intersectedBlockElement);
                        }
                        if (intersectingElements[i] is BaseBlockIoElement intersectedBlockIoElement)
                        {
                            movedIoElements.Add(intersectedBlockIoElement);
                        }

                        validatedElements.Add(intersectingElements[i]);
                        elementAbove = intersectingElements[i];
                    }

                    validationList.Remove(intersectingElement);
                }
            }

            // Find any connections of the modified placeholders
            List<BaseConnectionElement> modifiedConnections = GetConnections(movedPlaceholders);
            // Connections near the changed block itself are included even though it did not move.
            List<BaseConnectionElement> connections = GetConnectionsInArea(changedBlock);
            modifiedConnections.AddRange(connections);

            foreach (var changed in movedBlockElements)
            {
                connections = GetConnectionsInArea(changed);
                modifiedConnections.AddRange(connections);
            }

            foreach (var modifiedIoElement in movedIoElements)
            {
                connections = GetConnectionsInArea(modifiedIoElement);
                modifiedConnections.AddRange(connections);
            }

            // With false, nothing is refreshed here and the caller must refresh the returned
            // connections itself.
            if (recalculateConnections)
            {
                RefreshConnections(modifiedConnections, null, false);
            }

            return modifiedConnections;
        }

        /// <summary>
        /// Places the element below the elementAbove with at least a block margin of spacing between them
        /// </summary>
        /// <param name="element">The element which should be placed below</param>
        /// <param name="elementAbove">The element which sits above</param>
        public void SetToNextValidPositionBelow(BaseElement element, BaseElement elementAbove)
        {
            // Calculate the new lowest possible point for the intersectedBlock
            var elementAboveHost = elementAbove.GetParent<DiagramHost>();
            // Without a host of the element above, the element is left where it is.
            if (elementAboveHost == null)
            {
                Logger.Instance.Error("");
                return;
            }

            // Candidate positions start at 60 and rise in steps of 60, so placed elements always
            // land on a multiple of 60. For example, with the element above at Y=100 and height
            // 130, the threshold is 290 and the element goes to 300.
            double tempY = 60d;

            var elementAboveAsBlockElement = elementAbove as BlockElement;
            var elementAboveAsBlockIoElement = elementAbove as BaseBlockIoElement;
            // The search ends at the host's actual height plus 600. If no step reaches the
            // threshold before then, the element is not moved.
            while (tempY < elementAboveHost.ActualHeight + 600d)
            {
                // For a block above, its height includes its diagram outputs.
                if (elementAboveAsBlockElement != null)
                {
                    var intersectedBlocksSize = elementAboveHost.GetBlockAreaWithDiagramOutputs(elementAboveAsBlockElement).Size;
                    if (tempY >= elementAbove.Y + intersectedBlocksSize.Height + 60d)
                    {
                        element.SetCurrent(y: tempY);
                        return;
                    }
                }

                if (elementAboveAsBlockIoElement != null)
                {
                    // For an input or output above, the height of its total bounds is used.
                    var intersectedBlocksSize = elementAboveAsBlockIoElement.GetTotalBounds();
                    if (tempY >= elementAbove.Y + intersectedBlocksSize.Height + 60d)
                    {
                        element.SetCurrent(y: tempY);
                        return;
                    }
                }

                tempY += 60d;
            }
        }

        /// <summary>
        /// Reapplies print mode to all items and connections like ApplyPrintMode, then refreshes
        /// every connection without recalculating its route.
        /// </summary>
        private void RecalculateConnections()
        {
            foreach (var element in Items.OfType<BaseElement>().Concat(Connections))
            {
                element.IsPrintMode = IsPrintMode;
            }

            RefreshConnectionsWithoutRecalculation(Connections);
        }
    }
}
