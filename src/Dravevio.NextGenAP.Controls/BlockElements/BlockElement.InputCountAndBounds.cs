/*
 * Resizes a block's variable list of input placeholders and computes the rectangles the block
 * covers on screen. SetInputCount removes inputs from, or adds them to, InputPlaceholders using
 * cursors kept on ExtensionHandle. DestinationIndexForNextAdditiveInputGroup marks where the
 * additive inputs end in the list. NextAdditiveInputInOnlyInputGroup (one template group) or
 * NextAdditiveInputGroup (several groups) marks how much of the templates is used; the removal
 * loop and AddAdditionalInputsBasesOnType keep these cursors in step with the list. The bounds
 * methods re-measure the element and build rectangles from DesiredSize, X and Y; GetTotalBounds
 * adds a margin to GetTotalBoundsWithDiagramOutputList, which merges the block body with the
 * additional output list.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.Messages;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
	public partial class BlockElement : BaseElement, ISelectable, IOrdered
	{
        #region public methods
        /// <summary>
        /// Brings InputPlaceholders to newInputCount by first removing surplus inputs and then
        /// adding inputs from the ExtensionHandle templates; adding can stop short of the requested
        /// count when the templates run out or a group does not fit.
        /// </summary>
        public void SetInputCount(int newInputCount, bool updateConnections = false)
            {
                // A count below MinVisibleInputCount only logs a warning and leaves the list and
                // all cursors unchanged.
                if (newInputCount < MinVisibleInputCount)
                {
                    Trace.TraceWarning("<unreadable>");
                    return;
                }

                // remove input ports as needed
                if (newInputCount < InputPlaceholders.Count)
                {
                    var inputCountOfRemovedInputs = InputPlaceholders.Count - newInputCount;

                    for (var i = 0; i < inputCountOfRemovedInputs; i++)
                    {
                        // Removes the placeholder just before the destination cursor, which is the
                        // most recently inserted additive input; for example, with the cursor at 5
                        // it removes index 4 and the cursor drops to 4. The clamp keeps the index
                        // at 0 when the cursor is already 0.
                        var removeIndex = Math.Max(0, ExtensionHandle.DestinationIndexForNextAdditiveInputGroup - 1);
                        var removedPlaceholder = InputPlaceholders[removeIndex];

                        if (updateConnections)
                        {
                            // Only when updateConnections is true are subscribers told which
                            // placeholder is going away.
                            Messager.Instance.Publish(new ConnectionHolderRemovedMessage(removedPlaceholder));
                        }

                        InputPlaceholders.RemoveAt(removeIndex);
                        ExtensionHandle.DestinationIndexForNextAdditiveInputGroup--;

                        // With a single template group, inputs are added one at a time, so the
                        // per-input cursor steps back once for each removed input.
                        if (ExtensionHandle.AdditiveInputGroups.Count == 1)
                        {
                            ExtensionHandle.NextAdditiveInputInOnlyInputGroup--;
                        }
                    }

                    // With several groups, inputs are added group by group, so the group cursor
                    // steps back over whole groups; for example, groups of 2 and 2 with 4 removed
                    // subtract 2 and then 2, reaching exactly 0 after two decrements.
                    if (ExtensionHandle.AdditiveInputGroups.Count > 1)
                    {
                        var handlePosition = ExtensionHandle.NextAdditiveInputGroup - 1;
                        var handlingInputCount = inputCountOfRemovedInputs;

                        while (handlePosition >= 0)
                        {
                            handlingInputCount -= ExtensionHandle.AdditiveInputGroups[handlePosition].Inputs.Count;
                            ExtensionHandle.NextAdditiveInputGroup--;

                            if (handlingInputCount == 0)
                            {
                                break;
                            }

                            handlePosition--;
                        }
                    }
                }

                // Returns here when the count is equal or the removal above already reached it.
                if (newInputCount <= InputPlaceholders.Count) return;

                // add input ports as needed
                int inputCountOfHandledAdditiveInputs = newInputCount - InputPlaceholders.Count;

                // A single group is consumed one input at a time, so any count up to that group's
                // size can be reached.
                if (ExtensionHandle.AdditiveInputGroups.Count == 1)
                {
                    var additiveInputGroup = ExtensionHandle.AdditiveInputGroups[0];

                    while (inputCountOfHandledAdditiveInputs > 0)
                    {
                        // The template of the only group is exhausted, so the method returns with
                        // fewer inputs than requested.
                        if (ExtensionHandle.NextAdditiveInputInOnlyInputGroup >= additiveInputGroup.Inputs.Count) return;

                        AddAdditionalInputsBasesOnType(additiveInputGroup.Inputs[ExtensionHandle.NextAdditiveInputInOnlyInputGroup]);

                        ExtensionHandle.NextAdditiveInputInOnlyInputGroup++;

                        inputCountOfHandledAdditiveInputs--;
                    }
                }
                else if (ExtensionHandle.AdditiveInputGroups.Count > 1)
                {
                    // Several groups are consumed only as whole groups, in order.
                    while (inputCountOfHandledAdditiveInputs > 0)
                    {
                        if (ExtensionHandle.NextAdditiveInputGroup >= ExtensionHandle.AdditiveInputGroups.Count) return;

                        var nextAdditiveInputGroup = ExtensionHandle.AdditiveInputGroups[ExtensionHandle.NextAdditiveInputGroup];

                        // A group is never added in part; for example, 1 remaining input against a
                        // next group of 2 stops here and leaves the count 1 short.
                        if (inputCountOfHandledAdditiveInputs < nextAdditiveInputGroup.Inputs.Count) return;

                        foreach (var input in nextAdditiveInputGroup.Inputs)
                            AddAdditionalInputsBasesOnType(input);

                        ExtensionHandle.NextAdditiveInputGroup++;
                        inputCountOfHandledAdditiveInputs -= nextAdditiveInputGroup.Inputs.Count;
                    }
                }
            }

        /// <summary>
        /// Creates an analog placeholder for Numeric templates and a digital one for Boolean
        /// templates; any other type inserts nothing and leaves the destination cursor unchanged.
        /// </summary>
        private void AddAdditionalInputsBasesOnType(ExtensionHandle.AdditiveInput additiveInput)
        {
            BlockIoPlaceholder inputBase = null;

            if (additiveInput.Type == ExtensionHandle.AdditiveInput.InputType.Numeric)
            {
                inputBase = new AnalogInputPlaceholder(additiveInput.Name);
            }
            else if (additiveInput.Type == ExtensionHandle.AdditiveInput.InputType.Boolean)
            {
                inputBase = new DigitalInputPlaceholder(additiveInput.Name);
            }


            if (inputBase != null)
            {
                // Inserting at the cursor and then advancing it keeps the added inputs in template
                // order, after the earlier additive inputs and ahead of anything that follows them
                // in the list.
                InputPlaceholders.Insert(ExtensionHandle.DestinationIndexForNextAdditiveInputGroup, inputBase);
                ExtensionHandle.DestinationIndexForNextAdditiveInputGroup++;
            }
        }

            /// <summary>
            /// Passes the print-mode flag to every input and output placeholder and to the
            /// selection handle before the base class handles the block itself.
            /// </summary>
            protected override void SetPrintMode(bool printModeValue)
            {
                foreach (var inputPlaceholder in InputPlaceholders)
                {
                    inputPlaceholder.IsPrintMode = printModeValue;
                }

                foreach (var outputPlaceholder in _outputPlaceholders)
                {
                    outputPlaceholder.IsPrintMode = printModeValue;
                }

                _selectionHandle.IsPrintMode = printModeValue;

                base.SetPrintMode(printModeValue);
            }

            public Rect GetTotalBoundsWithoutAdditionalOutputs()
            {
                // Measuring with unlimited space refreshes DesiredSize on this element and its
                // children, which the calculations below rely on.
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // The inputs stick out to the left by two thirds of the widest input; for example,
                // a widest input of 30 gives 20. Max throws on an empty sequence, so
                // InputPlaceholders must contain at least one element.
                double maximumLeftAdditionalWidth = InputPlaceholders.Max(
                                                     inputBase => inputBase.DesiredSize.Width)
                                                  *2d / 3d;

                double rightAdditionalWidth = OutputPlaceholder.GetTotalBounds().Width * 1d / 3d;

                // The cast requires the output's IoElement to be a BaseBlockIoElement. When its
                // diagram output placeholder is filled, that placeholder's full width replaces the
                // one-third allowance on the right.
                var diagramOutputPlaceholder = ((BaseBlockIoElement)OutputPlaceholder.IoElement).DiagramOutputPlaceholder;
                if (diagramOutputPlaceholder != null && diagramOutputPlaceholder.IoElement != null)
                {
                    rightAdditionalWidth = diagramOutputPlaceholder.GetTotalBounds().Width;
                }

                // The rectangle also extends upward by the selection handle's height so that the
                // handle is included.
                return new Rect(X - maximumLeftAdditionalWidth, Y - _selectionHandle.ActualHeight,
                                                     DesiredSize.Width + maximumLeftAdditionalWidth + rightAdditionalWidth,
                                                     DesiredSize.Height + _selectionHandle.ActualHeight);
            }

            /// <summary>
            /// Same calculation as GetTotalBoundsWithoutAdditionalOutputs, except that the
            /// rectangle starts at Y and leaves out the selection handle's height.
            /// </summary>
            public Rect GetTotalBoundsWithoutAdditionalOutputsAndOrderLabel()
            {
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                double maximumLeftAdditionalWidth = InputPlaceholders.Max(
                                                    inputPort => inputPort.DesiredSize.Width)
                                                    * 2d / 3d;

                double rightAdditionalWidth = OutputPlaceholder.GetTotalBounds().Width * 1d / 3d;

                var diagramOutputPlaceholder = ((BaseBlockIoElement)OutputPlaceholder.IoElement).DiagramOutputPlaceholder;
                if (diagramOutputPlaceholder != null && diagramOutputPlaceholder.IoElement != null)
                {
                    rightAdditionalWidth = diagramOutputPlaceholder.GetTotalBounds().Width;
                }

                return new Rect(X - maximumLeftAdditionalWidth, Y, DesiredSize.Width + maximumLeftAdditionalWidth + rightAdditionalWidth, DesiredSize.Height);
            }

            public Rect GetTotalBoundsOfAdditionalOutputList()
            {
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // A block without additional outputs yields an empty Rect.
                if (!HasAdditionalOutputs)
                {
                    return new Rect();
                }

                var ports = GetAdditionalOutputs().ToList();

                // left most additional output port
                var firstPort = ports[0].IoElement as BaseBlockIoElement;

                // right most additional output port
                var lastPort = ports[ports.Count - 1].IoElement as BaseBlockIoElement;

                // Bounds are taken only from the first and last ports, so both must have a
                // BaseBlockIoElement with a filled diagram output placeholder; otherwise it logs a
                // warning and returns an empty Rect.
                if (firstPort == null || lastPort == null
                    || firstPort.DiagramOutputPlaceholder == null || lastPort.DiagramOutputPlaceholder == null
                    || firstPort.DiagramOutputPlaceholder.IoElement == null
                    || lastPort.DiagramOutputPlaceholder.IoElement == null)
                {
                    Trace.TraceWarning("<unreadable>");
                    return new Rect();
                }

                // total size
                var x = X + firstPort.X;
                var y = Y + firstPort.DiagramOutputPlaceholder.Y;

                // The width is two thirds of the first port's width plus the width of the first
                // diagram output element.
                var leftAdditionalOutputPortXOffset = firstPort.DesiredSize.Width * 2d / 3d;

                var additionaloutportSizeX = firstPort.DiagramOutputPlaceholder.IoElement.DesiredSize.Width;

                // The height runs from the top of the first diagram output to the bottom of the
                // last one.
                var height = lastPort.DiagramOutputPlaceholder.Y + lastPort.DiagramOutputPlaceholder.IoElement.DesiredSize.Height - firstPort.DiagramOutputPlaceholder.Y;

                var totalBounds = new Rect(x, y, leftAdditionalOutputPortXOffset + additionaloutportSizeX, height);

                foreach (var port in ports)
                {
                    // Only the first Boolean port is examined; if it has a value inverter, the
                    // rectangle grows leftward by the inverter's width, and the loop ends either
                    // way.
                    if (!(port.IoElement is BooleanIoElement blockPortIoElement)) continue;
                    if (blockPortIoElement.ValueInverter == null) break;

                    totalBounds.X -= blockPortIoElement.ValueInverter.ActualWidth;
                    totalBounds.Width += blockPortIoElement.ValueInverter.ActualWidth;
                    break;
                }

                return totalBounds;
            }
            /// <summary>
            /// Adds a 5-unit margin on every side; for example, (10, 20, 100, 50) becomes (5, 15,
            /// 110, 60).
            /// </summary>
            public override Rect GetTotalBounds()
            {
                var totalBounds = GetTotalBoundsWithDiagramOutputList();
                return new Rect(totalBounds.X - 5, totalBounds.Y - 5, totalBounds.Width + 10, totalBounds.Height + 10);
            }

            public Rect GetTotalBoundsWithDiagramOutputList()
            {
                Rect rect;

                Rect totalBoundsWithoutAdditionalOutputs = GetTotalBoundsWithoutAdditionalOutputs();

                rect = totalBoundsWithoutAdditionalOutputs;
                if (HasAdditionalOutputs)
                {
                    Rect additionalOutputsBounds = GetTotalBoundsOfAdditionalOutputList();
                    double height;

                    // The height is whichever reaches lower: the body bounds or the bottom of the
                    // additional output list measured from Y.
                    if (totalBoundsWithoutAdditionalOutputs.Height > additionalOutputsBounds.Y - Y + additionalOutputsBounds.Height)
                    {
                        height = totalBoundsWithoutAdditionalOutputs.Height;
                    }
                    else
                    {
                        height = additionalOutputsBounds.Y - Y + additionalOutputsBounds.Height;
                    }

                    // The width reaches the farther of the two right edges, measured from the
                    // body's left edge; for example, a body at X 0 with width 100 and outputs
                    // ending at 130 give a width of 130.
                    rect = new Rect(totalBoundsWithoutAdditionalOutputs.X, Y, Math.Max(totalBoundsWithoutAdditionalOutputs.Width, additionalOutputsBounds.X + additionalOutputsBounds.Width - totalBoundsWithoutAdditionalOutputs.X), height);
                }

                return rect;
            }
            #endregion

            /// <summary>
            /// Links the diagram output placeholder of the new output to this block and to the
            /// output's IoElement before storing it; the cast requires that IoElement to be a
            /// BaseBlockIoElement.
            /// </summary>
            public void AddAdditionalOutput(BlockIoPlaceholder blockOutputPlaceholder)
            {
                blockOutputPlaceholder.Type = BlockIoPlaceholderType.Input;

                var connectionHolderElement = ((BaseBlockIoElement)blockOutputPlaceholder.IoElement).DiagramOutputPlaceholder;

                connectionHolderElement.ParentBlock = this;
                connectionHolderElement.ParentIoElement = blockOutputPlaceholder.IoElement;
                _outputPlaceholders.Add(blockOutputPlaceholder);
            }
        }
    }
