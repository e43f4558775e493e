using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory
{
	public abstract class BaseConnectionFactory
	{
		internal BaseConnectionHost Host;

		public List<Point> CrossingPoints { [MethodImpl(MethodImplOptions.NoInlining)]
		get; [MethodImpl(MethodImplOptions.NoInlining)]
		private set; }
		public List<Point> ArrowPositions { [MethodImpl(MethodImplOptions.NoInlining)]
		get; [MethodImpl(MethodImplOptions.NoInlining)]
		private set; }
		public List<BaseConnectionElement> FailedConnections { [MethodImpl(MethodImplOptions.NoInlining)]
		get; [MethodImpl(MethodImplOptions.NoInlining)]
		private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected BaseConnectionFactory(BaseConnectionHost host)
		{
			CrossingPoints = new List<Point>();
			ArrowPositions = new List<Point>();
			FailedConnections = new List<BaseConnectionElement>();
			Host = host;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MergeLine(BaseConnectionElement connection, List<BaseConnectionElement> siblingConnections)
		{
			if (connection.Path == null)
				return;

			MergeConnection(connection, siblingConnections);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void CollectCrossingPointsAndArrowPositions()
		{
			CrossingPoints.Clear();
			ArrowPositions.Clear();

			var connections = Host.Connections;
			foreach (var connection in connections) {
				CollectCrossingPoints(connection);
				CollectArrowPositions(connection);
			}

			var connetionGroupedBySource = Host.Connections.GroupBy(n => n.OutputElement);
			foreach (var siblings in connetionGroupedBySource) {
				CopyCrossingPointsToSiblings(siblings);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CopyCrossingPointsToSiblings(IGrouping<BaseElement, BaseConnectionElement> siblings)
		{

			foreach (var sibling in siblings) {
				var otherSiblings = siblings.Except(new List<BaseConnectionElement>() { sibling }).ToList();
				var firstSiblingCrossing = sibling.CrossingInfos;
				if (sibling.Path == null)
					continue;

				foreach (var mergedPoint in sibling.Path.MergedPoints) {
					foreach (var otherSibling in otherSiblings) {

						if (otherSibling.CrossingInfos.ContainsKey(mergedPoint)) {
							var cx = otherSibling.CrossingInfos.FirstOrDefault(x => x.Key == mergedPoint);
							if (!firstSiblingCrossing.ContainsKey(mergedPoint))
								firstSiblingCrossing.Add(mergedPoint, cx.Value);
						}

						if (sibling.CrossingInfos.ContainsKey(mergedPoint)) {
							var cy = sibling.CrossingInfos.FirstOrDefault(x => x.Key == mergedPoint);
							if (!otherSibling.CrossingInfos.ContainsKey(mergedPoint))
								otherSibling.CrossingInfos.Add(mergedPoint, cy.Value);
						}
					}

				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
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
			var distinctedPath = path.Distinct().ToList();

			if (siblingConnections == null || !siblingConnections.Any()) {
				connection.Path.AllPoints = distinctedPath;
				connection.Path.PathPoints = distinctedPath;
				return;
			}

			var siblingWithCommonPoints = new Dictionary<BaseConnectionElement, List<Point>>();
			var siblingMergedPoints = new Dictionary<BaseConnectionElement, List<Point>>();
			var siblingPathPoints = new Dictionary<BaseConnectionElement, List<Point>>();
			if (!TryGetMergedPointsOfSiblings(siblingConnections, distinctedPath, siblingWithCommonPoints, siblingPathPoints, siblingMergedPoints) || siblingMergedPoints.Count == 0) {
				connection.Path.AllPoints = distinctedPath;
				connection.Path.PathPoints = distinctedPath;
				return;
			}
			var maxCount = siblingMergedPoints.Max(x => x.Value.Count);
			var siblingWithMostMergedPoints = siblingMergedPoints.FirstOrDefault(x => x.Value.Count == maxCount);
			var maxPathPointsCount = siblingPathPoints.FirstOrDefault(x => x.Key == siblingWithMostMergedPoints.Key);


			connection.Path.AllPoints.Clear();
			connection.Path.AllPoints.AddRange(siblingWithMostMergedPoints.Value);
			connection.Path.AllPoints.AddRange(maxPathPointsCount.Value);
			connection.Path.PathPoints = maxPathPointsCount.Value;
			connection.Path.MergedPoints = siblingWithMostMergedPoints.Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryGetMergedPointsOfSiblings(List<BaseConnectionElement> siblingConnections, List<Point> distinctedPath, Dictionary<BaseConnectionElement, List<Point>> siblingWithCommonPoints, Dictionary<BaseConnectionElement, List<Point>> siblingPathPoints, Dictionary<BaseConnectionElement, List<Point>> siblingMergedPointsX, bool considerY = true, bool reverse = false)
		{
			var counter = distinctedPath;
			if (reverse) {
				counter = distinctedPath.Reverse<Point>().ToList();
			}
			var first = counter.FirstOrDefault();
			foreach (var commonPoint in counter) {

				foreach (var sibling in siblingConnections) {
					var siblingPath = sibling.Path.AllPoints;
					if (reverse) {
						siblingPath = sibling.Path.AllPoints.Reverse<Point>().ToList();
					}

					foreach (var p in siblingPath) {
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
				var commmonPoint = node;
				var nodePoint = node.Value.LastOrDefault();
				int indexOfMergedPoint = 0;
				for (int i = 0; i < counter.Count; i++) {
					if (counter[i] == nodePoint) {
						indexOfMergedPoint = i;
						break;
					}
				}
				for (int i = indexOfMergedPoint; i < counter.Count; i++) {
					if (siblingPathPoints.ContainsKey(commmonPoint.Key) && !siblingPathPoints[commmonPoint.Key].Contains(counter[i])) {
						siblingPathPoints[commmonPoint.Key].Add(counter[i]);
					} else {
						if (!siblingMergedPointsX.ContainsKey(commmonPoint.Key))
							siblingPathPoints.Add(commmonPoint.Key, new List<Point> { counter[i] });
					}
				}
				var siblingOfNode = siblingConnections.FirstOrDefault(x => commmonPoint.Key.Equals(x));
				if (siblingOfNode == null) {
					return false;
				}
				var siblingPathOfNode = siblingOfNode.Path.AllPoints;
				if (reverse) {
					siblingPathOfNode = siblingOfNode.Path.AllPoints.Reverse<Point>().ToList();
				}

				for (int i = 0; i < siblingPathOfNode.Count; i++) {
					var p = siblingPathOfNode[i];
					if (p == nodePoint)
						break;
					if (siblingMergedPointsX.ContainsKey(commmonPoint.Key) && !siblingMergedPointsX[commmonPoint.Key].Contains(p)) {
						siblingMergedPointsX[commmonPoint.Key].Add(p);
					} else if (!siblingMergedPointsX.ContainsKey(commmonPoint.Key)) {
						siblingMergedPointsX.Add(commmonPoint.Key, new List<Point>() { p });
					}
				}
			}

			if (reverse) {
				for (int i = 0; i < siblingWithCommonPoints.Count; i++) {
					var key = siblingWithCommonPoints.Keys.ToList()[i];
					siblingWithCommonPoints[key] = siblingWithCommonPoints[key].Reverse<Point>().ToList();
				}
				for (int i = 0; i < siblingMergedPointsX.Count; i++) {
					var key = siblingMergedPointsX.Keys.ToList()[i];
					siblingMergedPointsX[key] = siblingMergedPointsX[key].Reverse<Point>().ToList();
				}
				for (int i = 0; i < siblingPathPoints.Count; i++) {
					var key = siblingPathPoints.Keys.ToList()[i];
					siblingPathPoints[key] = siblingPathPoints[key].Reverse<Point>().ToList();
				}
			}
			return true;
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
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
				var maxPathPointsCountOfStart = siblingPathPoints.FirstOrDefault(x => x.Key == siblingWithMostMergedPointsOfStart.Key);
				allPoints = maxPathPointsCountOfStart.Value;
				allMergedPoints = siblingWithMostMergedPointsOfStart.Value;
			}
			if (siblingMergedPointsOfEnd.Any()) {
				var maxCountOfEnd = siblingMergedPointsOfEnd.Max(x => x.Value.Count);
				var siblingWithMostMergedPointsOfEnd = siblingMergedPointsOfEnd.FirstOrDefault(x => x.Value.Count == maxCountOfEnd);
				var maxPathPointsCountOfEnd = siblingPathPointsOfEnd.FirstOrDefault(x => x.Key == siblingWithMostMergedPointsOfEnd.Key);
				allPointsOfEnd = maxPathPointsCountOfEnd.Value;
				allMergedPointsOfEnd = siblingWithMostMergedPointsOfEnd.Value;
			}

			connection.Path.AllPoints.Clear();
			var distinctedAllPathPoints = new List<Point>();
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
			connection.Path.MergedPoints = new List<Point>();
			connection.Path.MergedPoints.AddRange(allMergedPoints);
			connection.Path.MergedPoints.AddRange(allMergedPointsOfEnd);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CollectCrossingPoints(BaseConnectionElement connection)
		{
			if (connection.Path == null)
				return;
			var points = connection.Path.AllPoints;
			if (points.Count == 0)
				return;
			connection.CrossingInfos.Clear();

			for (int i = 0; i < points.Count - 1; i++) {
				var first = points[i];
				var second = points[i + 1];
				if (first.X != second.X && first.Y != second.Y)
					continue;

				Func<BaseConnectionElement, bool> predicate =
				   x => !x.OutputElement.Equals(connection.OutputElement);

				var connections = Host.Connections.Where(predicate);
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CrossingCheck(BaseConnectionElement b, Point c, Point p, Point p1, Point p2)
		{
			if (c.Y == p.Y) // horizontal line
			{
				if (!(c.X <= p1.X && p1.X < p.X) && !(p.X < p1.X && p1.X <= c.X))
					return;
				if (!(p1.Y <= c.Y && c.Y < p2.Y) && !(p2.Y < c.Y && c.Y <= p1.Y))
					return;
				var lp = new Point(p1.X, c.Y);
				AddCrossingPoint(b, lp, BaseConnectionElement.CrossingStatus.Horizontal);
				if (!b.Path.AllPoints.Contains(lp)) {
					b.Path.AllPoints.Insert(b.Path.AllPoints.IndexOf(c) + 1, lp);
				}
			} else if (c.X == p.X) // vertical line
			{
				if (!(c.Y <= p1.Y && p1.Y < p.Y) && !(p.Y < p1.Y && p1.Y <= c.Y))
					return;
				if (!(p1.X <= c.X && c.X < p2.X) && !(p2.X < c.X && c.X <= p1.X))
					return;
				var lp = new Point(c.X, p1.Y);
				AddCrossingPoint(b, lp, BaseConnectionElement.CrossingStatus.Vertical);
				if (!b.Path.AllPoints.Contains(lp)) {
					b.Path.AllPoints.Insert(b.Path.AllPoints.IndexOf(c) + 1, lp);
				}
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddCrossingPoint(BaseConnectionElement b, Point hashedPoint, BaseConnectionElement.CrossingStatus status)
		{
			if (CrossingPoints.Contains(hashedPoint))
				return;
			CrossingPoints.Add(hashedPoint);
			b.CrossingInfos.Add(hashedPoint, status);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValidForArrow(Point point, Point prevPoint, Point nextPoint, Point firstPoint, Point lastPoint, ref Point prevCornerPoint, ref bool prevCornerPointUpdated, Point prevArrowPoint)
		{
			bool validArrow = false;
			return validArrow;
		}
	}
}
