/*
 * Abstract WPF panel for a diagram output: an element that sits in a placeholder on a block and
 * stands for the diagram-side end of a block IO element. It adds drag and snapping behaviors. It
 * places itself in diagram coordinates by adding its own X/Y to the parent block's position, and
 * uses the right-center of those bounds as its connection pivot. Deleting it detaches it from its
 * placeholder and returns the host connections that touch the output element of the block's first
 * connection, refreshing them if asked. Layout shows the value editor when selected and the value
 * viewer otherwise, and measure returns DefaultSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.Behaviors;
using Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    public abstract class BaseDiagramOutputElement : BaseIoElement
    {
        /// <summary>
        /// Must be set before GetBounds, GetPivotPoint or the host-less DeleteElement are called,
        /// since they read it and its ParentBlock directly.
        /// </summary>
        public BlockIoPlaceholder DiagramOutputPlaceholder { get; internal set; }

        /// <summary>
        /// Returns null unless a subclass overrides GetMatchingBlockIoElementInternal.
        /// </summary>
        public BaseBlockIoElement GetMatchingBlockIoElement()
        {
            return GetMatchingBlockIoElementInternal();
        }

        protected virtual BaseBlockIoElement GetMatchingBlockIoElementInternal()
        {
            return null;
        }

        /// <summary>
        /// Drag and snapping behaviors are added before the base behaviors, so they come first in
        /// the collection.
        /// </summary>
        protected override void InitializeBehaviors(BehaviorCollection behaviors)
        {
            behaviors.Add(new IoElementDragBehavior());
            behaviors.Add(new DiagramOutputSnappingBehavior());
            base.InitializeBehaviors(behaviors);
        }

        /// <summary>
        /// Example: parent block at (100, 50) with X=10, Y=5 gives a rect at (110, 55), sized by
        /// DesiredSize, which holds meaningful values only after a measure pass.
        /// </summary>
        public virtual Rect GetBounds()
        {
            return new Rect(DiagramOutputPlaceholder.ParentBlock.X + X,
                DiagramOutputPlaceholder.ParentBlock.Y + Y, DesiredSize.Width, DesiredSize.Height);
        }

        public override Point GetPivotPoint()
        {
            return GetBounds().GetRightCenter();
        }

        public List<BaseConnectionElement> DeleteElement(bool recalculateConnections, bool addToundostack = true)
        {
            // With no DiagramHost above the parent block, an empty list is returned, and neither
            // the undo stack nor the placeholder is touched.
            var parent = DiagramOutputPlaceholder.ParentBlock.GetParent<DiagramHost>();

            if (parent == null)
            {
                return new List<BaseConnectionElement>();
            }

            return DeleteElement(parent, recalculateConnections, addToundostack);
        }

        public List<BaseConnectionElement> DeleteElement(DiagramHost diagramHost, bool recalculateConnections, bool addToundostack = true)
        {
            if (diagramHost == null)
            {
                return new List<BaseConnectionElement>();
            }

            var result = new List<BaseConnectionElement>();

            // The snapshot is taken before any change, so undo restores the state from before the
            // deletion.
            if (addToundostack)
            {
                UndoRedo.Instance.SaveStateToUndoStack("Delete diagram output");
            }

            var block = DiagramOutputPlaceholder.ParentIoElement as BaseBlockIoElement;

            if (block == null)
            {
                Logger.Instance.Error("Diagram output is not assigned to a block io element.");
                return new List<BaseConnectionElement>();
            }

            // The block's connections are captured before this element is removed from its
            // placeholder.
            var blockConnections = diagramHost.GetConnections(block.Placeholder).ToList();

            // Detaches this element; for a StateTransitionDiagramOutput the next step also removes
            // its transition connection from the host's parent sequence state.
            DiagramOutputPlaceholder.SetIoElement(null);

            (this as StateTransitionDiagramOutput)?.RemoveStateTransitionConnection(diagramHost.ParentSequenceState, recalculateConnections);

            if (!blockConnections.Any())
            {
                return result;
            }

            // Only the first block connection is used; the result is every host connection on that
            // connection's OutputElement.
            var connection = blockConnections.FirstOrDefault();

            if (connection == null)
            {
                Logger.Instance.Error("Failed to get connection");
                return new List<BaseConnectionElement>();
            }

            var connections = diagramHost.GetConnections(connection.OutputElement).ToList();

            if (recalculateConnections && connections.Any())
            {
                diagramHost.RefreshConnections(connections);
            }

            result = connections;

            // Makes the host lay itself out again after the removal.
            diagramHost.InvalidateMeasure();

            return result;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Matching children are collected first and removed afterwards, because removing them
            // while enumerating InternalChildren would change the collection mid-loop. The type
            // checks are exact, so subclasses of Viewbox or BooleanValueCheckBoxControl are kept.
            var children = new List<UIElement>();

            foreach (var child in InternalChildren)
            {
                if (child.GetType() != typeof(Viewbox) &&
                    child.GetType() != typeof(BooleanValueCheckBoxControl))
                {
                    continue;
                }

                children.Add(child as UIElement);
            }

            foreach (var child in children)
            {
                InternalChildren.Remove(child);
            }

            InternalChildren.Remove(ValueEditor);

            // The editor or viewer is re-added only inside a DiagramHost and when not hidden; each
            // is measured with infinite space so it reports its natural size.
            if (this.GetParent<DiagramHost>() != null && DisplayMode != IoDisplayMode.Hidden)
            {
                if (IsSelected && ValueEditor != null)
                {
                    ValueEditor.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    InternalChildren.Add(ValueEditor);
                }
                else if (ValueViewer != null)
                {
                    ValueViewer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    InternalChildren.Add(ValueViewer);
                }
            }

            // The incoming constraint is ignored: the base is measured with DefaultSize, and
            // DefaultSize is returned.
            base.MeasureOverride(DefaultSize);

            return DefaultSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (DisplayMode != IoDisplayMode.Hidden)
            {
                // Only elements that MeasureOverride put back into InternalChildren are arranged.
                if (ValueViewer != null && InternalChildren.Contains(ValueViewer))
                {
                    ArrangeViewer(ValueViewer, arrangeBounds);
                }

                if (ValueEditor != null && InternalChildren.Contains(ValueEditor))
                {
                    ArrangeEditor(ValueEditor, arrangeBounds);
                }
            }

            base.ArrangeOverride(arrangeBounds);

            return arrangeBounds;
        }

        protected virtual void ArrangeEditor(UIElement element, Size arrangeBounds)
        {
            if (element == null)
            {
                return;
            }

            // Puts the element's right edge at two thirds of the width, centered vertically.
            // Example: a 90x30 panel and a 20x10 editor give x = 60 - 20 = 40 and y = 15 - 5 = 10.
            element.Arrange(new Rect((2.0 * DesiredSize.Width / 3.0) - element.DesiredSize.Width, DesiredSize.Height / 2.0 - element.DesiredSize.Height / 2.0, element.DesiredSize.Width, element.DesiredSize.Height));
        }

        protected virtual void ArrangeViewer(UIElement element, Size arrangeBounds)
        {
            if (element == null)
            {
                return;
            }

            element.Arrange(new Rect((2.0 * DesiredSize.Width / 3.0) - element.DesiredSize.Width, DesiredSize.Height / 2.0 - element.DesiredSize.Height / 2.0, element.DesiredSize.Width, element.DesiredSize.Height));
        }

        /// <summary>
        /// True only when this element is unused, the output is a block IO element with a diagram
        /// output placeholder and a parent block, and this type is a strict subclass of the
        /// placeholder's IoElementType. IsSubclassOf returns false for the type itself.
        /// </summary>
        public bool IsValidForBlockOutput(BaseIoElement output)
        {
            if (IsUsed)
            {
                return false;
            }

            var blockIoElement = output as BaseBlockIoElement;

            if (blockIoElement?.DiagramOutputPlaceholder == null)
            {
                return false;
            }

            if (blockIoElement.Placeholder.ParentBlock == null)
            {
                return false;
            }

            if (this.GetType().IsSubclassOf(blockIoElement.DiagramOutputPlaceholder.IoElementType) == false)
            {
                return false;
            }

            return true;
        }
    }
}
