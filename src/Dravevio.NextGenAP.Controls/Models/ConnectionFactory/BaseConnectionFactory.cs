/*
 * Merges each connection's route with the routes of sibling connections so that shared stretches
 * are stored as MergedPoints and only the connection's own part stays in PathPoints. It also finds
 * where axis-aligned segments of connections from different output elements cross.
 * CollectCrossingPointsAndArrowPositions walks every connection of Host: it records crossings in
 * the shared CrossingPoints list and in each connection's CrossingInfos, and inserts them into
 * AllPoints. It then copies crossing infos between connections of the same source along their
 * merged points. Arrow points come from IsValidForArrow, which returns false here, so
 * ArrowPositions stays empty unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory
{
	public abstract class BaseConnectionFactory
	{
		/// <summary>
		/// Supplies the Connections collection, which is re-read on every crossing and arrow pass.
		/// </summary>
		internal BaseConnectionHost Host;

		/// <summary>
		/// Each crossing point found in the last pass, with no duplicates; AddCrossingPoint checks
		/// it, so the first connection to reach a point is the one that records it.
		/// </summary>
		public List<Point> CrossingPoints { get; private set; }
		public List<Point> ArrowPositions { get; private set; }
		public List<BaseConnectionElement> FailedConnections { get; private set; }

		protected BaseConnectionFactory(BaseConnectionHost host)
		{
			CrossingPoints = new List<Point>();
			ArrowPositions = new List<Point>();
			FailedConnections = new List<BaseConnectionElement>();
			Host = host;
		}

		/// <summary>
		/// Returns early when there is no path; otherwise the work is done by MergeConnection,
		/// which repeats that check.
		/// </summary>
		public void MergeLine(BaseConnectionElement connection, List<BaseConnectionElement> siblingConnections)
		{
			if (connection.Path == null)
				return;

			MergeConnection(connection, siblingConnections);
		}
		/// <summary>
		/// Clears both shared lists first, so each call rebuilds them from the current paths
		/// instead of adding to old results.
		/// </summary>
		public virtual void CollectCrossingPointsAndArrowPositions()
		{
			CrossingPoints.Clear();
			ArrowPositions.Clear();

			foreach (var connection in Host.Connections) {
				CollectCrossingPoints(connection);
				CollectArrowPositions(connection);
			}

			// Copying between siblings runs only after every connection's CrossingInfos has been
			// rebuilt, because a crossing is recorded on just one connection and must exist before
			// it can be shared.
			var connetionGroupedBySource = Host.Connections.GroupBy(n => n.OutputElement);
			foreach (var siblings in connetionGroupedBySource) {
				CopyCrossingPointsToSiblings(siblings);
			}
		}

		/// <summary>
		/// For every pair of connections in a group that share an output element, each crossing
		/// that lies on a merged point is copied in both directions when the other side lacks it.
		/// Siblings drawn over a shared stretch therefore end up with the same crossing status
		/// there.
		/// </summary>
		protected void CopyCrossingPointsToSiblings(IGrouping<BaseElement, BaseConnectionElement> siblings)
		{

			foreach (var sibling in siblings) {
				// Except compares by equality, so every sibling except the current one is kept.
				var otherSiblings = siblings.Except(new List<BaseConnectionElement>() { sibling }).ToList();
				var firstSiblingCrossing = sibling.CrossingInfos;
				if (sibling.Path == null)
					continue;

				foreach (var mergedPoint in sibling.Path.MergedPoints) {
					foreach (var otherSibling in otherSiblings) {

						if (otherSibling.CrossingInfos.ContainsKey(mergedPoint)) {
							var otherCrossing = otherSibling.CrossingInfos.FirstOrDefault(x => x.Key == mergedPoint);
							if (!firstSiblingCrossing.ContainsKey(mergedPoint))
								firstSiblingCrossing.Add(mergedPoint, otherCrossing.Value);
						}

						if (sibling.CrossingInfos.ContainsKey(mergedPoint)) {
							var ownCrossing = sibling.CrossingInfos.FirstOrDefault(x => x.Key == mergedPoint);
							if (!otherSibling.CrossingInfos.ContainsKey(mergedPoint))
								otherSibling.CrossingInfos.Add(mergedPoint, ownCrossing.Value);
						}
					}

				}
			}
		}

		/// <summary>
		/// Without siblings, the connection keeps its own path with repeated points removed. With
		/// siblings, it takes the sibling that has the most merged points. Dictionary order decides
		/// a tie. AllPoints becomes that sibling's points up to the shared point, followed by this
		/// connection's points from the shared point on. Example: own path A,B,C,D with sibling
		/// X,Y,B,C gives MergedPoints X,Y,B, PathPoints C,D and AllPoints X,Y,B,C,D.
		/// </summary>
		public void MergeConnection(BaseConnectionElement connection, List<BaseConnectionElement> siblingConnections)
		{
			if (connection.Path == null) {
				return;
			}
			var path = connection.Path.AllPoints;
			if (path == null) {
				return;
			}
			if (!path.Any()) {
				return;
			}
			// Distinct keeps the first occurrence of each point in order; the sibling lookup
			// relies on this list having no repeats.
			var distinctedPath = path.Distinct().ToList();

			if (siblingConnections == null || !siblingConnections.Any()) {
				// AllPoints and PathPoints are given the same list instance here.
				connection.Path.AllPoints = distinctedPath;
				connection.Path.PathPoints = distinctedPath;
				return;
			}

			var siblingWithCommonPoints = new Dictionary<BaseConnectionElement, List<Point>>();
			var siblingMergedPoints = new Dictionary<BaseConnectionElement, List<Point>>();
			var siblingPathPoints = new Dictionary<BaseConnectionElement, List<Point>>();
			// Also falls back when common points were found but each sibling shares only its own
			// first point, which leaves siblingMergedPoints empty.
			if (!TryGetMergedPointsOfSiblings(siblingConnections, distinctedPath, siblingWithCommonPoints, siblingPathPoints, siblingMergedPoints) || siblingMergedPoints.Count == 0) {
				connection.Path.AllPoints = distinctedPath;
				connection.Path.PathPoints = distinctedPath;
				return;
			}
			var maxCount = siblingMergedPoints.Max(x => x.Value.Count);
			var siblingWithMostMergedPoints = siblingMergedPoints.FirstOrDefault(x => x.Value.Count == maxCount);
			var pathPointsOfSibling = siblingPathPoints.FirstOrDefault(x => x.Key == siblingWithMostMergedPoints.Key);


			// AllPoints is cleared in place; distinctedPath is a separate copy, so it is
			// unaffected.
			connection.Path.AllPoints.Clear();
			connection.Path.AllPoints.AddRange(siblingWithMostMergedPoints.Value);
			connection.Path.AllPoints.AddRange(pathPointsOfSibling.Value);
			connection.Path.PathPoints = pathPointsOfSibling.Value;
			connection.Path.MergedPoints = siblingWithMostMergedPoints.Value;
		}

		/// <summary>
		/// Fills the three dictionaries given by the caller. They hold, per sibling: the common
		/// points, this path from the last common point to its end, and the sibling's own points
		/// before that common point. With reverse set, both paths are scanned from their ends and
		/// every result is flipped back to forward order at the end. With considerY false, a
		/// sibling's points are compared only while they share Y with the first point of the
		/// scanned path.
		/// </summary>
		private bool TryGetMergedPointsOfSiblings(List<BaseConnectionElement> siblingConnections, List<Point> distinctedPath, Dictionary<BaseConnectionElement, List<Point>> siblingWithCommonPoints, Dictionary<BaseConnectionElement, List<Point>> siblingPathPoints, Dictionary<BaseConnectionElement, List<Point>> siblingMergedPoints, bool considerY = true, bool reverse = false)
		{
			var orderedPath = distinctedPath;
			if (reverse) {
				orderedPath = distinctedPath.Reverse<Point>().ToList();
			}
			var first = orderedPath.FirstOrDefault();
			foreach (var commonPoint in orderedPath) {

				foreach (var sibling in siblingConnections) {
					var siblingPath = sibling.Path.AllPoints;
					if (reverse) {
						siblingPath = sibling.Path.AllPoints.Reverse<Point>().ToList();
					}

					foreach (var p in siblingPath) {
						// Example: connection starts at (0,10) and sibling path is
						// (0,10),(5,10),(5,20); only the first two sibling points are compared.
						if (!considerY && p.Y != first.Y)
							break;
						if (p == commonPoint) {
							if (siblingWithCommonPoints.ContainsKey(sibling)) {
								if (!siblingWithCommonPoints[sibling].Contains(commonPoint)) {
									siblingWithCommonPoints[sibling].Add(commonPoint);
									break;
								}
							} else {
								siblingWithCommonPoints.Add(sibling, new List<Point> { commonPoint });
								break;
							}
						}
					}

				}

			}

			// if we not found commonPoints return false;
			if (siblingWithCommonPoints.Count == 0) {
				return false;
			}

			foreach (var node in siblingWithCommonPoints) {
				// Common points were collected in path order, so the last one is the shared point
				// furthest along the scanned path; merging starts there.
				var nodePoint = node.Value.LastOrDefault();
				int indexOfMergedPoint = 0;
				for (int i = 0; i < orderedPath.Count; i++) {
					if (orderedPath[i] == nodePoint) {
						indexOfMergedPoint = i;
						break;
					}
				}
				// The list for a sibling starts with the shared point itself and then takes every
				// later point of the scanned path.
				for (int i = indexOfMergedPoint; i < orderedPath.Count; i++) {
					if (siblingPathPoints.ContainsKey(node.Key) && !siblingPathPoints[node.Key].Contains(orderedPath[i])) {
						siblingPathPoints[node.Key].Add(orderedPath[i]);
					} else {
						if (!siblingMergedPoints.ContainsKey(node.Key))
							siblingPathPoints.Add(node.Key, new List<Point> { orderedPath[i] });
					}
				}
				var siblingOfNode = siblingConnections.FirstOrDefault(x => node.Key.Equals(x));
				if (siblingOfNode == null) {
					return false;
				}
				var siblingPathOfNode = siblingOfNode.Path.AllPoints;
				if (reverse) {
					siblingPathOfNode = siblingOfNode.Path.AllPoints.Reverse<Point>().ToList();
				}

				// Collects the sibling's points that come before the shared point. If the shared
				// point is the sibling's first point, nothing is added and the sibling gets no
				// merged-points entry.
				for (int i = 0; i < siblingPathOfNode.Count; i++) {
					var p = siblingPathOfNode[i];
					if (p == nodePoint)
						break;
					if (siblingMergedPoints.ContainsKey(node.Key) && !siblingMergedPoints[node.Key].Contains(p)) {
						siblingMergedPoints[node.Key].Add(p);
					} else if (!siblingMergedPoints.ContainsKey(node.Key)) {
						siblingMergedPoints.Add(node.Key, new List<Point>() { p });
					}
				}
			}

			// Reversed scanning produced end-to-start lists; flipping each one restores forward
			// order so callers can join them directly.
			if (reverse) {
				for (int i = 0; i < siblingWithCommonPoints.Count; i++) {
					var key = siblingWithCommonPoints.Keys.ToList()[i];
					siblingWithCommonPoints[key] = siblingWithCommonPoints[key].Reverse<Point>().ToList();
				}
				for (int i = 0; i < siblingMergedPoints.Count; i++) {
					var key = siblingMergedPoints.Keys.ToList()[i];
					siblingMergedPoints[key] = siblingMergedPoints[key].Reverse<Point>().ToList();
				}
				for (int i = 0; i < siblingPathPoints.Count; i++) {
					var key = siblingPathPoints.Keys.ToList()[i];
					siblingPathPoints[key] = siblingPathPoints[key].Reverse<Point>().ToList();
				}
			}
			return true;
		}



		/// <summary>
		/// Merges against two groups: siblings sharing the start, scanned forward, and siblings
		/// sharing the end, scanned in reverse. Both use considerY false. If either lookup finds no
		/// common point, the whole connection falls back to its distinct path. AllPoints becomes
		/// start merged points, then the connection's own middle points, then end merged points. A
		/// side that gave no merged points adds nothing.
		/// </summary>
		public void MergeStateConnection(BaseConnectionElement connection, List<BaseConnectionElement> siblingConnections, List<BaseConnectionElement> endSiblingConnections)
		{
			if (connection.Path == null) {
				return;
			}
			var path = connection.Path.AllPoints;
			if (path == null) {
				return;
			}
			if (!path.Any()) {
				return;
			}
			var distinctedPath = path.Distinct().ToList();

			// Both lists being null is handled here; empty lists are handled by the flags below.
			if (siblingConnections == null && endSiblingConnections == null) {
				connection.Path.AllPoints = distinctedPath;
				connection.Path.PathPoints = distinctedPath;
				return;
			}

			bool hasStartSibling = false;
			bool hasEndSibling = false;
			if (siblingConnections != null && siblingConnections.Any()) {
				hasStartSibling = true;
			}
			if (endSiblingConnections != null && endSiblingConnections.Any()) {
				hasEndSibling = true;
			}

			if (!hasStartSibling && !hasEndSibling) {
				connection.Path.AllPoints = distinctedPath;
				connection.Path.PathPoints = distinctedPath;
				return;
			}

			var siblingWithCommonPoints = new Dictionary<BaseConnectionElement, List<Point>>();
			var siblingMergedPointsOfStart = new Dictionary<BaseConnectionElement, List<Point>>();
			var siblingPathPoints = new Dictionary<BaseConnectionElement, List<Point>>();

			var siblingWithCommonPointsOfEnd = new Dictionary<BaseConnectionElement, List<Point>>();
			var siblingMergedPointsOfEnd = new Dictionary<BaseConnectionElement, List<Point>>();

			var siblingPathPointsOfEnd = new Dictionary<BaseConnectionElement, List<Point>>();

			if (hasStartSibling) {
				if (!TryGetMergedPointsOfSiblings(siblingConnections, distinctedPath, siblingWithCommonPoints, siblingPathPoints, siblingMergedPointsOfStart, false, false)) {
					connection.Path.AllPoints = distinctedPath;
					connection.Path.PathPoints = distinctedPath;
					return;
				}
			}
			if (hasEndSibling) {
				if (!TryGetMergedPointsOfSiblings(endSiblingConnections, distinctedPath, siblingWithCommonPointsOfEnd, siblingPathPointsOfEnd, siblingMergedPointsOfEnd, false, true)) {
					connection.Path.AllPoints = distinctedPath;
					connection.Path.PathPoints = distinctedPath;
					return;
				}
			}
			var allPoints = new List<Point>();
			var allMergedPoints = new List<Point>();

			var allPointsOfEnd = new List<Point>();
			var allMergedPointsOfEnd = new List<Point>();
			if (siblingMergedPointsOfStart.Any()) {
				var maxCountOfStart = siblingMergedPointsOfStart.Max(x => x.Value.Count);
				var siblingWithMostMergedPointsOfStart = siblingMergedPointsOfStart.FirstOrDefault(x => x.Value.Count == maxCountOfStart);
				var pathPointsOfStartSibling = siblingPathPoints.FirstOrDefault(x => x.Key == siblingWithMostMergedPointsOfStart.Key);
				allPoints = pathPointsOfStartSibling.Value;
				allMergedPoints = siblingWithMostMergedPointsOfStart.Value;
			}
			if (siblingMergedPointsOfEnd.Any()) {
				var maxCountOfEnd = siblingMergedPointsOfEnd.Max(x => x.Value.Count);
				var siblingWithMostMergedPointsOfEnd = siblingMergedPointsOfEnd.FirstOrDefault(x => x.Value.Count == maxCountOfEnd);
				var pathPointsOfEndSibling = siblingPathPointsOfEnd.FirstOrDefault(x => x.Key == siblingWithMostMergedPointsOfEnd.Key);
				allPointsOfEnd = pathPointsOfEndSibling.Value;
				allMergedPointsOfEnd = siblingWithMostMergedPointsOfEnd.Value;
			}

			connection.Path.AllPoints.Clear();
			var distinctedAllPathPoints = new List<Point>();
			// The middle is made from the start side's tail of this path, minus points the end
			// sibling already draws. Then come the end side's leading part of this path, minus
			// points the start sibling draws. Repeats are dropped.
			foreach (var item in allPoints) {
				if (!allMergedPointsOfEnd.Contains(item)) {
					if (!distinctedAllPathPoints.Contains(item))
						distinctedAllPathPoints.Add(item);
				}
			}

			foreach (var item in allPointsOfEnd) {
				if (!allMergedPoints.Contains(item)) {
					if (!distinctedAllPathPoints.Contains(item))
						distinctedAllPathPoints.Add(item);
				}
			}

			connection.Path.AllPoints.AddRange(allMergedPoints);
			connection.Path.AllPoints.AddRange(distinctedAllPathPoints);
			connection.Path.AllPoints.AddRange(allMergedPointsOfEnd);
			connection.Path.PathPoints = distinctedAllPathPoints;
			// A new list holding both merged stretches, start first.
			connection.Path.MergedPoints = new List<Point>();
			connection.Path.MergedPoints.AddRange(allMergedPoints);
			connection.Path.MergedPoints.AddRange(allMergedPointsOfEnd);
		}

		/// <summary>
		/// Tests each horizontal or vertical segment of AllPoints against every segment of
		/// connections with a different output element. This excludes the connection itself and its
		/// siblings from the test.
		/// </summary>
		protected void CollectCrossingPoints(BaseConnectionElement connection)
		{
			if (connection.Path == null)
				return;
			var points = connection.Path.AllPoints;
			if (points.Count == 0)
				return;
			// Infos are reset per connection, but CrossingPoints is not cleared here; that happens
			// only in CollectCrossingPointsAndArrowPositions.
			connection.CrossingInfos.Clear();

			for (int i = 0; i < points.Count - 1; i++) {
				var first = points[i];
				var second = points[i + 1];
				// Diagonal segments are skipped.
				if (first.X != second.X && first.Y != second.Y)
					continue;

				var connections = Host.Connections.Where(x => !x.OutputElement.Equals(connection.OutputElement));
				foreach (var item in connections) {
					if (item.Path == null) {
						continue;
					}
					var itemPoints = item.Path.AllPoints;
					if (itemPoints.Count == 0) {
						continue;
					}

					for (int j = 0; j < itemPoints.Count - 1; j++) {
						var third = itemPoints[j];
						var fourth = itemPoints[j + 1];
						CrossingCheck(connection, first, second, third, fourth);
					}
				}
			}
		}

		/// <summary>
		/// Ranges are half-open on the first point of each segment, so a segment that only touches
		/// the other at its end does not count. Example: horizontal (0,10)-(20,10) against
		/// (5,0)-(5,30) passes 0&lt;=5&lt;20 and 0&lt;=10&lt;30, giving (5,10). A second horizontal
		/// segment fails the Y test because its range is empty.
		/// </summary>
		private void CrossingCheck(BaseConnectionElement connection, Point start, Point end, Point otherStart, Point otherEnd)
		{
			if (start.Y == end.Y) // horizontal line
			{
				if (!(start.X <= otherStart.X && otherStart.X < end.X) && !(end.X < otherStart.X && otherStart.X <= start.X))
					return;
				if (!(otherStart.Y <= start.Y && start.Y < otherEnd.Y) && !(otherEnd.Y < start.Y && start.Y <= otherStart.Y))
					return;
				var crossingPoint = new Point(otherStart.X, start.Y);
				AddCrossingPoint(connection, crossingPoint, BaseConnectionElement.CrossingStatus.Horizontal);
				// The crossing is inserted right after the segment start. Because points in
				// CollectCrossingPoints is this same list, the loop then continues from the
				// crossing point on the next step.
				if (!connection.Path.AllPoints.Contains(crossingPoint)) {
					connection.Path.AllPoints.Insert(connection.Path.AllPoints.IndexOf(start) + 1, crossingPoint);
				}
			} else if (start.X == end.X) // vertical line
			{
				if (!(start.Y <= otherStart.Y && otherStart.Y < end.Y) && !(end.Y < otherStart.Y && otherStart.Y <= start.Y))
					return;
				if (!(otherStart.X <= start.X && start.X < otherEnd.X) && !(otherEnd.X < start.X && start.X <= otherStart.X))
					return;
				var crossingPoint = new Point(start.X, otherStart.Y);
				AddCrossingPoint(connection, crossingPoint, BaseConnectionElement.CrossingStatus.Vertical);
				if (!connection.Path.AllPoints.Contains(crossingPoint)) {
					connection.Path.AllPoints.Insert(connection.Path.AllPoints.IndexOf(start) + 1, crossingPoint);
				}
			}
		}


		private void AddCrossingPoint(BaseConnectionElement connection, Point crossingPoint, BaseConnectionElement.CrossingStatus status)
		{
			// A point already recorded by another connection is neither counted again nor added to
			// this connection's infos.
			if (CrossingPoints.Contains(crossingPoint))
				return;
			CrossingPoints.Add(crossingPoint);
			connection.CrossingInfos.Add(crossingPoint, status);
		}

		/// <summary>
		/// Only interior PathPoints are candidates, so paths with fewer than three points add no
		/// arrows. The path start is passed by reference as the previous corner, and the last
		/// accepted arrow point is passed back in on each step.
		/// </summary>
		public void CollectArrowPositions(BaseConnectionElement connection)
		{
			if (connection.Path == null)
				return;
			var pathPoints = connection.Path.PathPoints;
			if (pathPoints.Count == 0)
				return;
			var firstPoint = pathPoints[0];
			var prevArrowPoint = pathPoints[0];
			var pointValid = false;
			for (int i = 1; i < pathPoints.Count - 1; i++) {
				if (IsValidForArrow(pathPoints[i], pathPoints[i - 1], pathPoints[i + 1], pathPoints[0], pathPoints[pathPoints.Count - 1], ref firstPoint, ref pointValid, prevArrowPoint)) {
					prevArrowPoint = pathPoints[i];
					ArrowPositions.Add(pathPoints[i]);
				}
			}

		}

		/// <summary>
		/// The base rule accepts no point; subclasses decide, and may update the previous corner
		/// and its flag through the ref parameters.
		/// </summary>
		public virtual bool IsValidForArrow(Point point, Point prevPoint, Point nextPoint, Point firstPoint, Point lastPoint, ref Point prevCornerPoint, ref bool prevCornerPointUpdated, Point prevArrowPoint)
		{
			return false;
		}
	}
}
