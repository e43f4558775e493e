/*
 * Picks drop targets for dragged input and diagram-output elements and sizes the host during
 * layout. Each finder builds candidate positions, optionally adds the element's current spot,
 * converts every candidate to its center point and returns the candidate whose center has the
 * smallest squared distance to the mouse. For sizing, HandleAutoScroll sets the drag flag and
 * direction, then invalidates measure. The next view-mode measure grows the host once past the
 * viewport and clears the flag; otherwise it sizes to the content extent.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Dravevio.NextGenAP.Controls.Hosts
{
	public partial class DiagramHost : BaseConnectionHost
	{

		#region IDiagramHost Implementation

		/// <summary>
		/// The current placeholder is a candidate only while it sits on a block and is not an
		/// output. The winning center point is resolved back to a placeholder through
		/// GetInputPlaceholder.
		/// </summary>
		public BlockIoPlaceholder FindClosestAvailableInputPlaceholder(Point mousePosition, BaseBlockIoElement ioElement, BlockIoPlaceholder currentPlaceholder) {
			List<BlockIoPlaceholder> validPlaceholders = GetAvailableInputPlaceholders().Where(p => CompatiblePlaceholders(ioElement, p)).ToList();
			if (currentPlaceholder != null && currentPlaceholder.ParentBlock != null && currentPlaceholder.Type != BlockIoPlaceholderType.Output) {
				validPlaceholders.Add(currentPlaceholder);
			}
			if (!validPlaceholders.Any()) {
				return null;
			}
			var placeholderPoints = new List<Point>();
			foreach (var validPlaceHolder in validPlaceholders) {
				// Block-local corner becomes host coordinates, then half the element bounds are
				// added; corner (100,40) with bounds 20x10 gives center (110,45).
				var hostPoint = ConvertBlockPointToHostPoint(validPlaceHolder.ParentBlock, new Point(validPlaceHolder.X, validPlaceHolder.Y));
				var placeholderPoint = new Point(hostPoint.X + validPlaceHolder.BlockIoElementBounds.Width / 2, hostPoint.Y + validPlaceHolder.BlockIoElementBounds.Height / 2);
				placeholderPoints.Add(placeholderPoint);
			}

			var smallestDistance = placeholderPoints.Select(point => GetSquareDistance(point, mousePosition)).Min();
			// FirstOrDefault settles ties in list order, so the appended current placeholder loses
			// any tie with a free one.
			var nearestPoint = placeholderPoints.FirstOrDefault(e => GetSquareDistance(e, mousePosition) == smallestDistance);

			return GetInputPlaceholder(nearestPoint);
		}

		/// <summary>
		/// (-1,-1) means no place; the current position counts only for an element whose
		/// placeholder has no parent block and whose coordinates are non-negative.
		/// </summary>
		public Point FindClosestAvailablePlaceForStandAloneInput(Point mousePosition, BaseBlockIoElement element, Point currentPosition) {
			List<Point> validPoints = GetAvailableStandAloneInputPoints(element).ToList();

			if (element.Placeholder != null && element.Placeholder.ParentBlock == null
				&& currentPosition.X > -1 && currentPosition.Y > -1) {
				validPoints.Add(currentPosition);
			}

			if (!validPoints.Any()) {
				return new Point(-1, -1);
			}

			var validCenterPoints = validPoints.Select(point => new Point(point.X + element.ActualWidth / 2, point.Y + element.ActualHeight / 2)).ToList();

			var smallestDistance = validCenterPoints.Select(point => GetSquareDistance(point, mousePosition)).Min();
			var nextPoint = validCenterPoints.FirstOrDefault(e => GetSquareDistance(e, mousePosition) == smallestDistance);
			// Centers are turned back into top-left corners: top-left (50,20) for a 40x20 element
			// compares as (70,30) and returns (50,20).
			return new Point(nextPoint.X - element.ActualWidth / 2, nextPoint.Y - element.ActualHeight / 2);
		}

		public BlockIoPlaceholder FindClosestAvailableDiagramOutputPlaceholder(Point mousePosition, BaseDiagramOutputElement ioElement,
			BlockIoPlaceholder currentPlaceholder) {
			// Candidates are the diagram-output placeholders of block outputs compatible with the
			// dragged element.
			List<BlockIoPlaceholder> validPlaceholders = GetBlockOutputs()
				.Where(p => CompatiblePlaceholders(ioElement, p))
				.Select(s => s.DiagramOutputPlaceholder)
				.ToList();
			if (currentPlaceholder != null && ((BaseBlockIoElement)currentPlaceholder.ParentIoElement).DiagramOutputPlaceholder.ParentBlock != null) {
				validPlaceholders.Add(currentPlaceholder);
			}

			if (!validPlaceholders.Any()) {
				return null;
			}
			var placeholderPoints = new List<Point>();

			BlockElement parentBlock = null;
			foreach (var placeholder in validPlaceholders) {
				// Placeholders whose owner is not a BaseBlockIoElement are skipped, so the point
				// list can end up empty, which the second check handles.
				var placeholderOwner = placeholder.ParentIoElement as BaseBlockIoElement;
				if (placeholderOwner == null) {
					continue;
				}
				// Placeholder coordinates are relative to the block holding the owner's own
				// placeholder.
				parentBlock = placeholderOwner.Placeholder.ParentBlock;

				var hostPoint = ConvertBlockPointToHostPoint(parentBlock, new Point(placeholder.X, placeholder.Y));
				var placeholderPoint = new Point(hostPoint.X + placeholder.BlockIoElementBounds.Width / 2, hostPoint.Y + placeholder.BlockIoElementBounds.Height / 2);
				placeholderPoints.Add(placeholderPoint);
			}

			if (!placeholderPoints.Any()) {
				return null;
			}

			var smallestDistance = placeholderPoints.Select(point => GetSquareDistance(point, mousePosition)).Min();
			var nearestPoint = placeholderPoints.FirstOrDefault(e => GetSquareDistance(e, mousePosition) == smallestDistance);

			return GetDiagramOutputPlaceholder(nearestPoint);
		}

		#endregion



		protected override Size MeasureOverride(Size constraint) {
			if (IsPrintMode) {
				return PrintModeDesired();
			}
			return ViewModeDesired();
		}

		private Size ViewModeDesired() {
			int ddExtraPadding = 30;
			ScrollViewer scrollViewer = this.GetParent<ScrollViewer>();
			if (scrollViewer == null) {
				return new Size(0, 0);
			}

			// After an auto-scroll the size is at least the viewport plus 30 in the scroll
			// direction; viewport width 800, actual 600, scrolling right gives 830.
			if (_isDragging) {
				double viewportWidth = scrollViewer.ViewportWidth;
				double viewportHeight = scrollViewer.ViewportHeight;
				double width = Math.Max(this.ActualWidth, viewportWidth);
				double height = Math.Max(this.ActualHeight, viewportHeight);

				if (_lastScrollingDirection == AutoScrollMessage.ScrollingDirection.Right) {
					width += ddExtraPadding;
				}
				else if (_lastScrollingDirection == AutoScrollMessage.ScrollingDirection.Down) {
					height += ddExtraPadding;
				}

				// Cleared so only one measure pass extends the size; later passes return to
				// content sizing.
				_isDragging = false;
				return new Size(width, height);
			}

			if (!this.Children.OfType<BaseElement>().Any()) {
				return new Size(0, 0);
			}

			double x = 0;
			double y = 0;

			// Both calls grow x and y to the furthest element edges; connection routes may reach
			// further still.
			DeterminePosition(ref x, ref y);
			DeterminePositionForStandAloneElements(ref x, ref y);

			if (Connections.Any()) {
				x = Math.Max(x, FindBiggestX(Connections));
				y = Math.Max(y, FindBiggestY(Connections));
			}

			// Adds a 10-unit margin beyond the furthest content.
			return new Size(x + 10, y + 10);
		}

		private void HandleAutoScroll(AutoScrollMessage msg) {
			var scrollViewer = this.GetParent<ScrollViewer>();
			if (scrollViewer == null) {
				return;
			}
			// Messages meant for other scroll viewers are ignored.
			if (!scrollViewer.Equals(msg.ScrollViewer)) {
				return;
			}
			_isDragging = true;

			_lastScrollingDirection = msg.Direction;
			this.InvalidateMeasure();
		}
	}
}
