/*
 * Provides the shared layout, placement and deletion logic for io elements that sit in a block
 * placeholder and may carry an attached diagram output element. Each measure pass strips out the
 * diagram output and value display children, then adds back only what applies now. That means the
 * diagram output placeholder with its element, plus either the value editor (when selected) or the
 * viewer, these two only inside a DiagramHost and outside icon mode. Arrange then puts the diagram
 * output two thirds across and half a height above the element, and the editor or viewer just
 * below it. Deleting works through the owning DiagramHost: it detaches connections, notifies their
 * output elements and can save an undo state first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.Behaviors;
using Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IoGroups;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Subclasses supply the outline and placeholder geometry through the abstract drawing members,
    /// while this class handles children, layout, copying and removal.
    /// </summary>
    public abstract class BaseBlockIoElement : BaseIoElement
    {
        #region Properties

        /// <summary>
        ///     Sets / Gets the ioElement's placeholder
        /// </summary>
        public BlockIoPlaceholder Placeholder { get; internal set; }


        /// <summary>
        ///     Needs to be overridden in subclasses to draw the placeholder on the other side of the element
        /// </summary>
        /// <param name="figure">Contains the already drawn part of the element's outline</param>
        /// <param name="startPoint">The point where the placeholder should start drawing</param>
        public abstract void DrawInputPlaceholder(PathFigure figure, Point startPoint);


        /// <summary>
        ///     Needs to be overridden in subclasses to calculate the drawing data for the other side placeholder
        /// </summary>
        /// <param name="startPoint">The point where the placeholder should start drawing</param>
        /// <returns>A object containing the resulting placeholder points/arcs/lines</returns>
        public abstract PlaceholderDrawingData GetInputPlaceholderDrawingData(Point startPoint);


        /// <summary>
        ///     Needs to be overridden in subclasses to draw the element's outline
        /// </summary>
        /// <param name="figure">The figure the outline is drawn into</param>
        public abstract void DrawBlockIoElement(ref PathFigure figure);


        /// <summary>
        ///     Needs to be overridden in subclasses to convert the element to a stand alone input
        /// </summary>
        public abstract void ConvertsToStandAloneInput();


        /// <summary>
        ///     Contains the placeholder which holds the diagram output attached to this element
        /// </summary>
        public BlockIoPlaceholder DiagramOutputPlaceholder { get; set; }


        /// <summary>
        ///     Contains all IoGroup types which are allowed for this ioElement
        /// </summary>
        public List<Type> AllowedIoGroups { get; protected set; }


        /// <summary>
        ///     The label that names the io where its value is edited
        /// </summary>
        public Label IoLabel { get; } = new Label();


        /// <summary>
        ///     The label of the constant value the io takes when nothing is connected to it
        /// </summary>
        public Label StaticValueLabel { get; } = new Label();


        /// <summary>
        ///     The help text of the constant value of the io
        /// </summary>
        public string StaticValueHelpText { get; set; }


        /// <summary>
        ///     Whether the io needs a constant value when nothing is connected to it
        /// </summary>
        public bool IsStaticValueRequired { get; set; }

        #endregion

        #region Constructors

        protected BaseBlockIoElement()
        {
            // FreeIoGroup is the only allowed group by default; subclasses can replace the list
            // through the protected setter.
            AllowedIoGroups = new List<Type> { typeof(FreeIoGroup) };
            InitializeValue();
        }

        #endregion

        #region Overrides

        protected override void InitializeBehaviors(BehaviorCollection behaviors)
        {
            behaviors.Add(new IoElementDragBehavior());
            behaviors.Add(new IoSnappingBehavior());
            // The drag and snapping behaviors are added before the base class adds its own
            // behaviors.
            base.InitializeBehaviors(behaviors);
        }


        protected override Size MeasureOverride(Size constraint)
        {
            // Existing placeholders and diagram outputs are cleared only when a diagram output
            // placeholder is set, so they can be re-added below without duplicates.
            if (DiagramOutputPlaceholder != null)
            {
                // The matches are copied to a list first, because removing from InternalChildren
                // while enumerating it directly would break the enumeration.
                var placeholders = InternalChildren.OfType<BlockIoPlaceholder>().ToList();
                placeholders
                    .ForEach(p =>
                    {
                        InternalChildren.Remove(p);
                    });

                var diagramOutputs = InternalChildren.OfType<BaseDiagramOutputElement>().ToList();
                diagramOutputs.ForEach(o => InternalChildren.Remove(o));
            }

            // The check is on exact types, so subclasses of these controls are not collected and
            // stay in the children.
            var valueElements = new List<UIElement>();
            foreach (var child in InternalChildren)
                if (child.GetType() == typeof(BooleanValueCheckBoxControl) ||
                    child.GetType() == typeof(Viewbox) ||
                    child.GetType() == typeof(TextBox))
                {
                    valueElements.Add(child as UIElement);
                }

            foreach (var valueElement in valueElements)
                InternalChildren.Remove(valueElement);

            if (DiagramOutputPlaceholder != null)
            {
                // Re-adding on every measure pass keeps exactly one copy of the placeholder and
                // its element among the children after the clearing above.
                InternalChildren.Add(DiagramOutputPlaceholder);

                if (DiagramOutputPlaceholder.IoElement != null)
                {
                    InternalChildren.Add(DiagramOutputPlaceholder.IoElement);
                    // Measuring with infinite space lets the output report its natural
                    // DesiredSize, which it needs before ArrangeOverride positions it.
                    DiagramOutputPlaceholder.IoElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }
            }

            // The editor is shown only while selected; otherwise, or when there is no editor, the
            // viewer is shown.
            if (this.GetParent<DiagramHost>() != null && DisplayMode != IoDisplayMode.Icon)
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

            // The children are measured against DefaultSize and the panel always reports
            // DefaultSize, so the editor or viewer drawn below it never enlarges the element.
            base.MeasureOverride(new Size(DefaultSize.Width, DefaultSize.Height));

            return new Size(DefaultSize.Width, DefaultSize.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (DiagramOutputPlaceholder != null)
            {
                var diagramOutput = DiagramOutputPlaceholder.IoElement;

                if (diagramOutput != null)
                {
                    // For a DefaultSize of 90x30 this gives offsetX 60 and offsetY -15, so the
                    // placeholder sits at (X+60, Y-15) and the output is arranged at local (60,
                    // -15).
                    double offsetX = 2 * DefaultSize.Width / 3;
                    double offsetY = -DefaultSize.Height / 2;

                    DiagramOutputPlaceholder.X = X + offsetX;
                    DiagramOutputPlaceholder.Y = Y + offsetY;

                    var rec = new Rect(offsetX, offsetY, diagramOutput.DefaultSize.Width,
                        diagramOutput.DefaultSize.Height);

                    diagramOutput.Arrange(rec);
                }
                else
                {
                    // The same position is set when no output is attached, so the empty
                    // placeholder stays where an output would appear.
                    DiagramOutputPlaceholder.X = X + 2 * DefaultSize.Width / 3;
                    DiagramOutputPlaceholder.Y = Y - DefaultSize.Height / 2;
                }
            }

            if (DisplayMode != IoDisplayMode.Icon)
            {
                // The Contains checks make sure only the control added by the last measure pass
                // gets arranged.
                if (ValueViewer != null && InternalChildren.Contains(ValueViewer))
                    ArrangeViewer(ValueViewer, arrangeBounds);

                if (ValueEditor != null && InternalChildren.Contains(ValueEditor))
                    ArrangeEditor(ValueEditor, arrangeBounds);
            }

            base.ArrangeOverride(arrangeBounds);

            return arrangeBounds;
        }


        protected virtual void ArrangeEditor(UIElement element, Size arrangeBounds)
        {
            if (element == null)
                return;

            // The editor's right edge sits 1 px left of the two-thirds mark and its top 1 px below
            // the element. For a 90x30 element and a 40x20 editor this gives Rect(19, 31, 40, 20).
            element.Arrange(new Rect(
                2 * DesiredSize.Width / 3 - element.DesiredSize.Width - 1,
                DesiredSize.Height + 1,
                element.DesiredSize.Width,
                element.DesiredSize.Height
            ));
        }

        protected virtual void ArrangeViewer(UIElement element, Size arrangeBounds)
        {
            if (element == null)
                return;

            // This uses the same placement as ArrangeEditor, so swapping between viewer and editor
            // keeps the value in one spot.
            element.Arrange(new Rect(
                2 * DesiredSize.Width / 3 - element.DesiredSize.Width - 1,
                DesiredSize.Height + 1,
                element.DesiredSize.Width,
                element.DesiredSize.Height
            ));
        }


        #endregion


        /// <summary>
        ///     Creates a copy of the current element without its diagram output placeholder
        /// </summary>
        /// <returns>A copy of the current element without diagram output</returns>
        public BaseBlockIoElement ToInput()
        {
            // If the copy is not a BaseBlockIoElement, the cast yields null and null is returned.
            var newInput = DeepCopy() as BaseBlockIoElement;

            if (newInput?.DiagramOutputPlaceholder != null)
            {
                // The copied placeholder and its element lose their behaviors and are unlinked, so
                // the copy carries no diagram output.
                newInput.DiagramOutputPlaceholder.DetachBehaviors();

                if (newInput.DiagramOutputPlaceholder.IoElement != null)
                {
                    newInput.DiagramOutputPlaceholder.IoElement.DetachBehaviors();
                    newInput.DiagramOutputPlaceholder.SetIoElement(null);
                }

                newInput.DiagramOutputPlaceholder = null;
            }

            return newInput;
        }


        protected override void SetPrintMode(bool printModeValue)
        {
            base.SetPrintMode(printModeValue);

            if (DiagramOutputPlaceholder != null) DiagramOutputPlaceholder.IsPrintMode = printModeValue;
        }


        public override Point GetPivotPoint()
        {
            // Placeholder must already be set here, because there is no null check before
            // GetBounds.
            var placeholderRect = Placeholder.GetBounds();

            // Input placeholders pivot at their left center; every other placeholder type pivots
            // at its right center.
            if (Placeholder.Type != BlockIoPlaceholderType.Input)
                return placeholderRect.GetRightCenter();

            return placeholderRect.GetLeftCenter();
        }


        public List<BaseConnectionElement> DeleteElement(bool recalculateConnections, bool addToUndoStack)
        {
            // The host is found through the placeholder's parent chain rather than this element's.
            // If none is found, an error is logged and an empty list returned.
            var diagramHost = Placeholder.GetParent<DiagramHost>();
            if (diagramHost == null)
            {
                Logger.Instance.Error("Failed to delete element");
                return new List<BaseConnectionElement>();
            }

            return DeleteElement(diagramHost, recalculateConnections, addToUndoStack);
        }

        public List<BaseConnectionElement> DeleteElement(DiagramHost diagramHost, bool recalculateConnections,
            bool addToUndoStack)
        {
            if (diagramHost == null)
                return new List<BaseConnectionElement>();

            // The undo state is saved before anything changes, so undoing restores the element and
            // its connections.
            if (addToUndoStack)
                UndoRedo.Instance.SaveStateToUndoStack("Saving undo state on deleting io element");

            // The connections are captured before RemoveConnections so they can still be notified
            // and returned to the caller.
            var connections = diagramHost.GetConnections(Placeholder);

            Placeholder.SetIoElement(null);
            diagramHost.RemoveConnections(Placeholder);

            foreach (var conn in connections)
            {
                // ConnectionsChangedEvent is raised on the output end of each removed connection
                // so that side can react.
                var e = new RoutedEventArgs(ConnectionsChangedEvent);
                conn.OutputElement.RaiseEvent(e);
            }

            // RefreshConnections runs only when the caller asks for it and at least one connection
            // was removed.
            if (recalculateConnections && connections.Any())
                diagramHost.RefreshConnections(connections);

            return connections;
        }


        public void DeleteStandAloneInput(bool addToUndoStack)
        {
            var diagramHost = this.GetParent<DiagramHost>();
            if (diagramHost == null)
            {
                Logger.Instance.Error("Failed to delete element");
                return;
            }

            if (addToUndoStack)
                UndoRedo.Instance.SaveStateToUndoStack("Saving undo state on deleting io element");

            // This removes the element itself from the host's Items, unlike DeleteElement, which
            // only empties the placeholder. The host is then remeasured to update the layout.
            diagramHost.Items.Remove(this);

            diagramHost.InvalidateMeasure();
        }


        public void RemoveDiagramOutput()
        {
            if (DiagramOutputPlaceholder == null)
                return;

            // Only an element of type BaseDiagramOutputElement is detached; any other attached
            // element stays.
            var diagramOutput = DiagramOutputPlaceholder.IoElement as BaseDiagramOutputElement;
            if (diagramOutput == null)
                return;

            // The output leaves the visual children at once, and its placeholder is emptied so the
            // next measure pass does not add it back.
            InternalChildren.Remove(diagramOutput);
            DiagramOutputPlaceholder.SetIoElement(null);
        }


        public override Rect GetTotalBounds()
        {
            if (DiagramOutputPlaceholder?.IoElement == null)
                return Bounds;

            var outputBounds = DiagramOutputPlaceholder.IoElement.Bounds;
            // The top is whichever is higher, the element or the output. The width is two thirds
            // of the element plus the output's width, because the output starts two thirds across.
            var top = Math.Min(Y, outputBounds.Y);

            // For Bounds (0, 100, 90x30) and an output at Y 85 sized 50x20, top is 85, width is 60
            // + 50 = 110 and height is max(130, 105) - 85 = 45.
            return new Rect(X,
                top,
                Bounds.Width * 2 / 3 + outputBounds.Width,
                Math.Max(Bounds.Bottom, outputBounds.Bottom) - top);
        }
    }
}
