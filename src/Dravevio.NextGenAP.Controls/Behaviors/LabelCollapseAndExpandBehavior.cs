/*
 * Keeps one label in a diagram open at a time and sets the stacking order of diagram elements to
 * match. The behavior is attached to a labeled element and listens for its edit-mode routed event.
 * When edit mode turns on, every other IO element in the enclosing diagram host leaves edit mode.
 * On each change, whether edit mode turns on or off, z-indices are reset around the parent block.
 * When edit mode turns on, the block, the edited element and its placeholders are then raised, and
 * the host's value inverter lists are closed.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Models.Events;
using Dravevio.NextGenAP.Core.Models;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Behaviors
{
    public class LabelCollapseAndExpandBehavior : Behavior<LabeledElement>
    {
        private LabeledElement _labeledElement;
        /// <summary>
        /// One delegate instance is kept so that AddHandler and RemoveHandler are passed the same
        /// handler.
        /// </summary>
        private EventHandler<ValueChangedEventArgs<bool>> _editModeChangedHandler;

        public LabelCollapseAndExpandBehavior()
        {
            _editModeChangedHandler = EditModeChanged;
        }

        protected override void OnAttached()
        {
            // The element is cached here, and the handlers and OnDetaching read it from this
            // field.
            _labeledElement = AssociatedObject;

            _labeledElement.AddHandler(LabeledElement.IsEditModeChangedEvent, _editModeChangedHandler);
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            _labeledElement.RemoveHandler(LabeledElement.IsEditModeChangedEvent, _editModeChangedHandler);
            base.OnDetaching();
        }

        /// <summary>
        /// The reset runs on every change, so leaving edit mode just restores the normal layering.
        /// The raising for edit mode comes after the reset so that the reset cannot overwrite it.
        /// </summary>
        private void EditModeChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            if (e.NewValue)
            {
                CollapseAllLabels();
            }

            var parentBlockElement = _labeledElement.GetParent<BlockElement>();

            SetInputOutputIoElementsLabelsAndOutputVisibility(parentBlockElement);

            if (e.NewValue)
            {
                if (parentBlockElement != null)
                {
                    // Lifts this block from the 1 set during the reset to 2, above the stand-alone
                    // IO elements, which the reset left at 1.
                    Panel.SetZIndex(parentBlockElement, 2);
                }

                // An element sitting in a block placeholder is lifted, together with its
                // placeholder, above everything else.
                if (_labeledElement is BaseBlockIoElement ioElement && ioElement.Placeholder != null)
                {
                    Panel.SetZIndex(ioElement.Placeholder, int.MaxValue);
                    Panel.SetZIndex(ioElement, int.MaxValue);
                }
                else if (_labeledElement is BaseDiagramOutputElement diagramOutput && diagramOutput.DiagramOutputPlaceholder != null)
                {
                    // For a diagram output, its owning block IO element and that element's
                    // placeholder are lifted as well, so the whole chain stays on top.
                    if (diagramOutput.DiagramOutputPlaceholder.ParentIoElement is BaseBlockIoElement parentIoElement && parentIoElement.Placeholder != null)
                    {
                        Panel.SetZIndex(parentIoElement.Placeholder, int.MaxValue);
                        Panel.SetZIndex(parentIoElement, int.MaxValue);
                    }
                    Panel.SetZIndex(diagramOutput.DiagramOutputPlaceholder, int.MaxValue);
                    Panel.SetZIndex(diagramOutput, int.MaxValue);
                }

                var parentDiagramHost = parentBlockElement.GetParent<DiagramHost>();

                parentDiagramHost?.CloseAllValueInverterLists();
            }
        }

        /// <summary>
        /// Assigns the baseline layers. The block gets 1, and its inputs, its main output, its
        /// additional outputs and their diagram outputs get 2. Stand-alone IO elements get 1.
        /// </summary>
        private void SetInputOutputIoElementsLabelsAndOutputVisibility(BlockElement blockElement)
        {
            DiagramHost parentDiagramHost = _labeledElement.GetParent<DiagramHost>();

            // Without a host, nothing is relayered, not even the block.
            if (parentDiagramHost == null)
            {
                Logger.Instance.Error($"{nameof(parentDiagramHost)} is null!");
                return;
            }

            // A null block means the element is not inside a block, so only the stand-alone
            // elements are reset.
            if (blockElement != null)
            {
                Panel.SetZIndex(blockElement, 1);

                foreach (var inputPlaceholder in blockElement.InputPlaceholders)
                {
                    Panel.SetZIndex(inputPlaceholder, 2);

                    if (inputPlaceholder.IoElement == null)
                    {
                        continue;
                    }

                    Panel.SetZIndex(inputPlaceholder.IoElement, 2);
                }

                // If the main output is not a BaseBlockIoElement, the method returns here. The
                // additional outputs and the stand-alone elements are then left unchanged.
                var outputElement = blockElement.OutputPlaceholder.IoElement as BaseBlockIoElement;

                if (outputElement == null)
                {
                    Logger.Instance.Error($"{nameof(outputElement)} is null!");
                    return;
                }

                Panel.SetZIndex(outputElement, 2);
                Panel.SetZIndex(outputElement.DiagramOutputPlaceholder, 2);

                if (outputElement.DiagramOutputPlaceholder.IoElement != null)
                {
                    Panel.SetZIndex(outputElement.DiagramOutputPlaceholder.IoElement, 2);
                }

                // Handled like the main output, except that a mismatched output skips only that
                // entry.
                foreach (var additionalOutput in blockElement.GetAdditionalOutputs())
                {
                    outputElement = additionalOutput.IoElement as BaseBlockIoElement;

                    if (outputElement == null)
                    {
                        Logger.Instance.Error($"{nameof(outputElement)} is null!");
                        continue;
                    }

                    Panel.SetZIndex(outputElement, 2);
                    Panel.SetZIndex(outputElement.DiagramOutputPlaceholder, 2);

                    if (outputElement.DiagramOutputPlaceholder.IoElement != null)
                    {
                        Panel.SetZIndex(outputElement.DiagramOutputPlaceholder.IoElement, 2);
                    }
                }
            }

            var standAloneIoElements = parentDiagramHost.GetStandAloneIoElements();

            foreach (var ioElement in standAloneIoElements)
            {
                Panel.SetZIndex(ioElement, 1);
            }
        }

        /// <summary>
        /// Turns off edit mode on every IO element in the host, except the one this behavior is
        /// attached to.
        /// </summary>
        private void CollapseAllLabels()
        {
            DiagramHost parentDiagramHost = _labeledElement.GetParent<DiagramHost>();

            if (parentDiagramHost == null)
            {
                Logger.Instance.Error($"{nameof(parentDiagramHost)} is null!");
                return;
            }    

            var blockElements = parentDiagramHost.GetBlockElements();

            foreach (var blockElement in blockElements)
            {
                BaseBlockIoElement outputElement;

                // Input placeholders with no element are filtered out before their elements are
                // visited.
                var inputIoElements = blockElement.InputPlaceholders.Where(x => x.IoElement != null)
                    .Select(x => x.IoElement);

                foreach (var inputIoElement in inputIoElements)
                {
                    // Skipping the edited element keeps it from being switched straight back out
                    // of edit mode.
                    if (inputIoElement.Equals(_labeledElement))
                    {
                        continue;
                    }

                    inputIoElement.IsEditMode = false;
                }

                outputElement = blockElement.OutputPlaceholder.IoElement as BaseBlockIoElement;

                // Only the diagram output hanging off the main output is collapsed here; the
                // block's output element itself is left as it is.
                if (outputElement != null && outputElement.DiagramOutputPlaceholder.IoElement != null && !outputElement.DiagramOutputPlaceholder.IoElement.Equals(_labeledElement))
                {
                    outputElement.DiagramOutputPlaceholder.IoElement.IsEditMode = false;
                }

                // The cast gives null for outputs that are not BaseBlockIoElement, and the
                // null-conditional check below skips those entries.
                var additionalOutputIoElements = blockElement.GetAdditionalOutputs().Where(x => x.IoElement != null)
                    .Select(x => x.IoElement as BaseBlockIoElement);

                foreach (var additionalOutput in additionalOutputIoElements)
                {
                    if (additionalOutput?.DiagramOutputPlaceholder.IoElement == null || additionalOutput.DiagramOutputPlaceholder.IoElement.Equals(_labeledElement))
                    {
                        continue;
                    }

                    additionalOutput.DiagramOutputPlaceholder.IoElement.IsEditMode = false;
                }
            }

            // Stand-alone elements are collapsed the same way, again except the edited element.
            var standAloneIoElements = parentDiagramHost.GetStandAloneIoElements();

            foreach (var ioElement in standAloneIoElements)
            {
                if (ioElement.Equals(_labeledElement))
                {
                    continue;
                }

                ioElement.IsEditMode = false;
            }
        }
    }
}
