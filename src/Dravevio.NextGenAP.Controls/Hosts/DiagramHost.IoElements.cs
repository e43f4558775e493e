using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.IOElements;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    /// <summary>
    /// Interaction logic for DiagramHost
    /// </summary>
    public partial class DiagramHost : BaseConnectionHost
    {
        /// <summary>
        /// Gets all block output elements in this DiagramHost
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BaseBlockIoElement> GetBlockOutputs()
        {
            var blocks = GetBlockElements();
            // Every block must have a non-null OutputPlaceholder. Every output IoElement must be a
            // BaseBlockIoElement, otherwise the cast throws InvalidCastException. Union drops
            // duplicate references.
            return blocks.Where(block => block.OutputPlaceholder.IoElement != null)
                         .Select(block => (BaseBlockIoElement)block.OutputPlaceholder.IoElement)
                         .Union(blocks.SelectMany(block => block.GetAdditionalOutputs()).Select(output => (BaseBlockIoElement)output.IoElement));
        }

        /// <summary>
        /// Gets all inputs of block and standalone
        /// IoPlaceholders with an IoElement
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BaseBlockIoElement> GetAllInputs()
        {
            var result = new List<BaseBlockIoElement>();

            // Block inputs come first, then stand-alone elements. Empty input placeholders are
            // skipped.
            foreach (var input in GetBlockElements().SelectMany(block => block.InputPlaceholders))
            {
                if (input.IoElement != null)
                {
                    result.Add((BaseBlockIoElement)input.IoElement);
                }
            }

            result.AddRange(GetStandAloneIoElements());

            return result;
        }


        /// <summary>
        /// Gets the IoPlaceholder of a block by block id. The mouse is required to check if it is located on a specified input (this can happen if there are multiple inputs)
        /// </summary>
        public BlockIoPlaceholder GetIoPlaceholder(Guid blockId, Point screenMousePoint)
        {
            var block = GetBlockElement(blockId);
            // Inputs are checked first, so where an input's bounds overlap the output's bounds,
            // the input wins. All bounds are compared in host coordinates.
            var placeholder = block.InputPlaceholders.FirstOrDefault(ipd =>
            {
                var inputPoint = ConvertBlockPointToHostPoint(block, new Point(ipd.X, ipd.Y));
                var inputBounds = new Rect(inputPoint, new Size(ipd.Bounds.Width, ipd.Bounds.Height));
                return screenMousePoint.IsInsideRect(inputBounds);
            });

            if (placeholder != null)
            {
                return placeholder;
            }

            // No input under the mouse, check the output placeholder
            var output = block.OutputPlaceholder;
            // Coordinates to screen coordinates:
            var p = ConvertBlockPointToHostPoint(block, new Point(output.X, output.Y));
            var placeholderBounds = new Rect(p, new Size(output.Bounds.Width, output.Bounds.Height));
            // Here we need to check if the mouse lays on the placeholder coordinates
            if (screenMousePoint.IsInsideRect(placeholderBounds)) return output;

            return null;
        }

        /// <summary>
        /// Converts the click point on a block to a coordinate that can be used by ContextMenus for correct placement
        /// </summary>
        /// <param name="block"></param>
        /// <param name="point">Point on the block that was clicked</param>
        /// <returns>Point on the surface the block is on (not including Canvas panning)</returns>
        public Point ConvertBlockPointToHostPoint(BlockElement block, Point point)
        {
            // TranslatePoint throws InvalidOperationException when the block and this host have no
            // common visual ancestor.
            return block.TranslatePoint(new Point(point.X, point.Y), this);
        }


        /// <summary>
        /// Gets an IoPlaceholder by Id
        /// </summary>
        /// <param name="placeholderId"></param>
        /// <returns></returns>
        public BlockIoPlaceholder GetIoPlaceholder(Guid placeholderId)
        {
            // For each block the search goes through inputs, then the main output, then additional
            // outputs. The first id match wins, and null is returned when nothing matches.
            foreach (var element in GetBlockElements())
            {
                var foundPlaceholder = element.InputPlaceholders.FirstOrDefault(p => p.Id == placeholderId);
                if (foundPlaceholder != null)
                {
                    return foundPlaceholder;
                }

                if (element.OutputPlaceholder.Id.Equals(placeholderId))
                {
                    return element.OutputPlaceholder;
                }

                foundPlaceholder = element.GetAdditionalOutputs().FirstOrDefault(p => p.Id == placeholderId);
                if (foundPlaceholder != null)
                {
                    return foundPlaceholder;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves the 3x3 area around every block out- and input placeholder to prevent placing new StandAloneElements there.
        /// </summary>
        /// <param name="thickness"></param>
        /// <returns></returns>
        private IEnumerable<Rect> GetBlockAreas(Thickness thickness)
        {
            // Each rect starts at the placeholder position minus Left and Top. Its size grows by
            // Right and Bottom only.
            return GetBlockElements().SelectMany(e => e.InputPlaceholders).Select(p => new Rect(p.X - thickness.Left, p.Y - thickness.Top, p.Bounds.Width + thickness.Right, p.Bounds.Height + thickness.Bottom));
        }

        /// <summary>
        /// Gets the first of the given blocks. Selction based on Y- and Xpositions
        /// </summary>
        /// <param name="blocks"></param>
        /// <returns></returns>
        private BlockElement GetFirstBlock(List<BlockElement> blocks)
        {
            // blocks must not be empty, otherwise indexing throws ArgumentOutOfRangeException. The
            // topmost block wins, and on equal Y the leftmost does. For example, of (300, 40) and
            // (100, 40), the one at X 100 is returned.
            var block = blocks[0];
            foreach (var b in blocks)
            {
                if (b.Y < block.Y)
                {
                    block = b; 
                } else if (b.Y == block.Y && b.X < block.X)
                {
                    block = b;
                }
            }

            return block;
        }

        /// <summary>
        /// Retrieves all InputPlaceholders of all BaseBlockElements in this Diagram.
        /// </summary>
        /// <returns></returns>
        public List<BlockIoPlaceholder> GetBlockIoPlaceholders()
        {
            var blocks = GetBlockElements().ToList();
            var result = blocks.SelectMany(b => b.InputPlaceholders).ToList();
            result.AddRange(blocks.Select(b => b.OutputPlaceholder));
            // OfType also drops null OutputPlaceholders, so the list holds inputs first and then
            // the non-null outputs.
            return result.OfType<BlockIoPlaceholder>().ToList();
        }

        /// <summary>
        /// Retrieves all IoElements in Block InputPlaceholders and OutputPlaceholders.
        /// </summary>
        /// <returns></returns>
        public List<BaseBlockIoElement> GetBlockIoElements()
        {
            var result = new List<BaseBlockIoElement>();
            foreach (var input in GetBlockIoPlaceholders().Where(p => p.IoElement != null))
            {
                result.Add((BaseBlockIoElement)input.IoElement);
            }

            return result;

        }

        /// <summary>
        /// Gets all LabeledElemtents of BlockElements (all inputs + outputs), as well as
        /// all unconnected StandAloneIoElements
        /// </summary>
        /// <returns></returns>
        private IEnumerable<LabeledElement> GetAllLabeledElements()
        {
            var result = new List<LabeledElement>();

            var inputs = GetAllInputs();
            result.AddRange(inputs);

            // Outputs that are already used are left out. Inputs and stand-alone elements are
            // always included.
            var outputs = GetBlockOutputs().Where(o => !o.IsUsed);
            result.AddRange(outputs);

            return result;
        }

        /// <summary>
        /// Retrieves all positions of a grid, where the top left of the draggedElement can be placed onto, without overlapping with the block area or with other StandAloneElements.
        /// </summary>
        /// <param name="draggedElement"></param>
        /// <returns></returns>
        public IEnumerable<Point> GetAvailableStandAloneInputPoints(BaseBlockIoElement draggedElement)
        {
            var result = new List<Point>();
            var blockAreas = GetBlockAreasWithDiagramOutputs().ToList();
            var standaloneIoAreas = GetStandAloneIoElementTotalAreas().ToList();
            var stepX = 60;
            var stepY = 60;
            // Candidate points: y = 60, 180, 300, … and x = 210, 345, 480, …. Returns an empty
            // list while the host has not been measured, when ActualWidth and ActualHeight are 0.
            for (double y = stepY; y < ActualHeight; y += 2 * stepY)
            {
                for (double x = 3 * stepX + 30; x < ActualWidth; x += 2 * stepX + 15)
                {
                    // The test rect extends the dragged element's bounds by 60 on every side, so a
                    // candidate must keep at least that gap to blocks, diagram outputs and other
                    // stand-alone elements.
                    var r = new Rect(x - stepX, y - stepY, draggedElement.Bounds.Width + stepX * 2, draggedElement.Bounds.Height + stepY * 2);
                    var intersectsWithBlockArea = blockAreas.Any(r.IntersectsWith);
                    var intersectsWithStandAloneIo = standaloneIoAreas.Any(r.IntersectsWith);

                    if (!intersectsWithBlockArea && !intersectsWithStandAloneIo)
                    {
                        result.Add(new Point(x, y));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all BooleanIoElements that support ValueInverters from the DiagramHost
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ValueInverter> GetAllValueInverters()
        {
            return GetAllInputs().OfType<BooleanIoElement>().Where(e => e.ValueInverter != null).Select(e => e.ValueInverter).ToList();
        }

        /// <summary>
        /// Gets all connections that are crossing the specified block area.
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public List<BaseConnectionElement> GetConnectionsInArea(BlockElement block)
        {
            var result = new List<BaseConnectionElement>();
            var blockBounds = block.GetTotalBoundsWithDiagramOutputList();
            var margin = new Thickness(0, 5, 0, 5);
            // The margin only grows the rect vertically. For example, bounds (100, 50, 80, 40)
            // become (100, 45, 80, 50). Connections without a Path are skipped.
            var blockBoundsWithMargin = new Rect(blockBounds.X - margin.Left, blockBounds.Y - margin.Top, blockBounds.Width + margin.Left + margin.Right, blockBounds.Height + margin.Top + margin.Bottom);
            foreach (var connection in Connections)
            {
                if (connection.Path != null)
                {
                    if (connection.Path.AllPoints.Any(p => p.IsInsideRect(blockBoundsWithMargin)))
                    {
                        result.Add(connection);   
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all connections that are crossing the specified standalone area.
        /// </summary>
        /// <param name="standAloneInput"></param>
        /// <returns></returns>
        public List<BaseConnectionElement> GetConnectionsInArea(BaseBlockIoElement standAloneInput)
        {
            var result = new List<BaseConnectionElement>();
            var bounds = standAloneInput.GetTotalBounds();
            var margin = new Thickness(0,5,0,5);
            var boundsWithMargin = new Rect(bounds.X - margin.Left, bounds.Y - margin.Top, bounds.Width + margin.Left + margin.Right, bounds.Height + margin.Top + margin.Bottom);
            foreach (var connection in Connections)
            {
                if (connection.Path != null)
                {
                    if (connection.Path.AllPoints.Any(p => p.IsInsideRect(boundsWithMargin)))
                    {
                        result.Add(connection);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all connections of a block (including crossing connections)
        /// </summary>
        /// <returns></returns>
        public List<BaseConnectionElement> GetConnectionsOfBlock(BlockElement block)
        {
            var result = new List<BaseConnectionElement>();
            var outputConnections = GetConnections(block.OutputPlaceholder);
            result.AddRange(outputConnections);

            foreach (var input in block.InputPlaceholders)
            {
                result.AddRange(GetConnections(input));
            }

            // The block's own connections also end inside its area, so the result can hold the
            // same connection more than once.
            result.AddRange(GetConnectionsInArea(block));

            return result;
        }

        /// <summary>
        /// Gets a list of connections crossing the block.
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public List<BaseConnectionElement> GetConnectionsOfBlockAndCrossingConnections(BlockElement block)
        {
            var result = GetConnectionsOfBlock(block);
            result.AddRange(GetConnectionsInArea(block));

            // Distinct removes the repeats, because GetConnectionsOfBlock already includes the
            // area connections.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Collects all connections that are crossing the block bounds, but are not attached to the block
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BaseConnectionElement> CollectConnectionsInBlockArea(BlockElement block)
        {
            var result = new List<BaseConnectionElement>();
            var blockBounds = block.GetTotalBoundsWithDiagramOutputList();

            foreach (var connection in Connections)
            {
                // Connections starting at this block's output are not counted as crossing it.
                if (connection.Path != null && !connection.OutputElement.Equals(block.OutputPlaceholder))
                {
                    foreach (var p in connection.Path.AllPoints)
                    {
                        if (p.IsInsideRect(blockBounds))
                        {
                            // A connection is skipped if its only point inside the block is its
                            // last point, which is where it enters one of the block's inputs. One
                            // match is enough, so the loop breaks.
                            if (!connection.Path.AllPoints.LastOrDefault().Equals(p))
                            {
                                result.Add(connection);
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        public override bool HasConnection(BaseElement element1, BaseElement element2)
        {
            // The direction of the connection is ignored: either element may be the output side.
            return Connections.Where(c => (c.OutputElement.Equals(element1) && c.InputElement.Equals(element2) || (c.OutputElement.Equals(element2) && c.InputElement.Equals(element1)))).ToList().Count > 0;
        }
    }
}
