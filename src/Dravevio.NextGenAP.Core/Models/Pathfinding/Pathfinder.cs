using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Core.Models.Pathfinding
{
    /// <summary>
    /// Finds orthogonal routes for the wires of a diagram: an A* search on a grid of horizontal and vertical lines
    /// around the obstacles, where every bend costs extra. A route leaves its start to the right and enters its end
    /// from the left.
    /// </summary>
    public class Pathfinder
    {
        /// <summary>
        /// The distance between the lines of the search grid.
        /// </summary>
        public const double GridSize = 15;

        /// <summary>
        /// The extra cost of a bend, so that routes turn as seldom as they can.
        /// </summary>
        private const double BendCost = 2 * GridSize;

        /// <summary>
        /// The extra cost of a step along the wire of another output, as of two bends, so that the wires of different
        /// outputs only cross.
        /// </summary>
        private const double AlongWireCost = 4 * GridSize;

        /// <summary>
        /// How far the search area reaches beyond the start, the end and the obstacles.
        /// </summary>
        private const double SearchMargin = 4 * GridSize;

        /// <summary>
        /// The most grid points one search visits before it gives up.
        /// </summary>
        private const int MaxVisitedPoints = 200000;

        private const int Horizontal = 0;
        private const int Vertical = 1;

        private readonly List<Point> _searchedPoints = new List<Point>();

        /// <summary>
        /// Finds a route from <paramref name="start"/> to <paramref name="end"/> that crosses none of
        /// <paramref name="obstacles"/> and runs along none of <paramref name="otherWires"/> where it can help it.
        /// </summary>
        /// <param name="otherWires">The points of the routes of other outputs' wires</param>
        /// <returns>The route, with <see cref="Path.IsFound"/> false and no points when there is none</returns>
        public Path FindPath(Point start, Point end, IEnumerable<Rect> obstacles, IEnumerable<List<Point>> otherWires)
        {
            _searchedPoints.Clear();

            var blocked = obstacles.Where(r => !r.IsEmpty).ToList();
            // The segments of the other wires on each line, horizontal ones by their y and vertical ones by their x: a step can
            // only run along those on its own line.
            var wires = otherWires.SelectMany(w => w.Zip(w.Skip(1), (from, to) => new Rect(from, to))).Where(r => r.Width == 0 || r.Height == 0)
                .ToLookup(r => r.Height == 0 ? (Horizontal, r.Y) : (Vertical, r.X));
            var exit = new Point(start.X + GridSize, start.Y);
            var entry = new Point(end.X - GridSize, end.Y);

            var xs = GridLines(exit.X, entry.X, blocked.SelectMany(r => new[] { r.Left, r.Right }));
            var ys = GridLines(exit.Y, entry.Y, blocked.SelectMany(r => new[] { r.Top, r.Bottom }));

            var route = Search(xs, ys, xs.IndexOf(exit.X), ys.IndexOf(exit.Y), xs.IndexOf(entry.X), ys.IndexOf(entry.Y), blocked, wires);
            if (route == null)
            {
                return new Path { IsFound = false };
            }

            // A route that turns left out of its first grid point turns into a column between the start and that point: it runs
            // straight from the start to that column.
            if (route.Count > 1 && route[1].X < route[0].X)
            {
                route.RemoveAt(0);
            }

            route.Insert(0, start);
            route.Add(end);
            // Every grid point the route passes: the merge of sibling wires and the search for wires under a block read them.
            var points = route.Where((point, index) => index == 0 || route[index - 1] != point).ToList();

            return new Path { AllPoints = points, PathPoints = points.ToList(), IsFound = true };
        }

        /// <summary>
        /// Draws the grid points the last search visited.
        /// </summary>
        public void DrawDebugMarkers(DrawingContext drawingContext)
        {
            foreach (var point in _searchedPoints)
            {
                drawingContext.DrawEllipse(Brushes.Orange, null, point, 1.5, 1.5);
            }
        }

        /// <summary>
        /// Gets the lines of the grid: every <see cref="GridSize"/> from <paramref name="anchor"/> across the area of the
        /// search, and <paramref name="target"/>.
        /// </summary>
        private static List<double> GridLines(double anchor, double target, IEnumerable<double> obstacleEdges)
        {
            var edges = obstacleEdges.ToList();
            var min = Math.Min(anchor, target);
            var max = Math.Max(anchor, target);
            if (edges.Any())
            {
                min = Math.Min(min, edges.Min());
                max = Math.Max(max, edges.Max());
            }

            min -= SearchMargin;
            max += SearchMargin;

            var lines = new SortedSet<double> { anchor, target };
            for (var line = anchor - GridSize; line >= min; line -= GridSize)
            {
                lines.Add(line);
            }

            for (var line = anchor + GridSize; line <= max; line += GridSize)
            {
                lines.Add(line);
            }

            return lines.ToList();
        }

        private List<Point> Search(List<double> xs, List<double> ys, int startX, int startY, int goalX, int goalY, List<Rect> blocked, ILookup<(int, double), Rect> wires)
        {
            int Key(int x, int y, int direction) => ((x * ys.Count) + y) * 2 + direction;
            double Estimate(int x, int y) => Math.Abs(xs[x] - xs[goalX]) + Math.Abs(ys[y] - ys[goalY]);

            var costs = new Dictionary<int, double>();
            var parents = new Dictionary<int, int>();
            var open = new PriorityQueue<(int X, int Y, int Direction), double>();

            var startKey = Key(startX, startY, Horizontal);
            costs[startKey] = 0;
            open.Enqueue((startX, startY, Horizontal), Estimate(startX, startY));

            var closed = new HashSet<int>();
            while (open.TryDequeue(out var current, out _))
            {
                var currentKey = Key(current.X, current.Y, current.Direction);
                if (!closed.Add(currentKey))
                {
                    continue;
                }

                _searchedPoints.Add(new Point(xs[current.X], ys[current.Y]));
                if (current.X == goalX && current.Y == goalY && current.Direction == Horizontal)
                {
                    return Route(currentKey, parents, xs, ys);
                }

                if (closed.Count > MaxVisitedPoints)
                {
                    return null;
                }

                foreach (var (x, y, direction) in Neighbors(current.X, current.Y, xs.Count, ys.Count))
                {
                    // The route leaves its start to the right and enters its end from the left: no move onto the start (one
                    // grid line left of the first grid point), unless it is the last grid point, and none into the last grid point
                    // from its right, which would draw the wire past its last corner, but straight out of the first grid point,
                    // for an end close right of the start.
                    if ((xs[x] == xs[startX] - GridSize && y == startY && (x != goalX || y != goalY))
                        || (x == goalX && y == goalY && xs[current.X] > xs[goalX] && (current.X != startX || current.Y != startY))
                        || !IsFree(new Point(xs[current.X], ys[current.Y]), new Point(xs[x], ys[y]), blocked))
                    {
                        continue;
                    }

                    var cost = costs[currentKey] + Math.Abs(xs[x] - xs[current.X]) + Math.Abs(ys[y] - ys[current.Y])
                               + (direction != current.Direction ? BendCost : 0)
                               + (RunsAlong(new Point(xs[current.X], ys[current.Y]), new Point(xs[x], ys[y]), wires) ? AlongWireCost : 0);
                    var key = Key(x, y, direction);
                    if (costs.TryGetValue(key, out var known) && known <= cost)
                    {
                        continue;
                    }

                    costs[key] = cost;
                    parents[key] = currentKey;
                    open.Enqueue((x, y, direction), cost + Estimate(x, y));
                }

                // The end is entered from the left: arriving vertically, the route still turns once.
                if (current.X == goalX && current.Y == goalY)
                {
                    var turned = Key(goalX, goalY, Horizontal);
                    var cost = costs[currentKey] + BendCost;
                    if (!costs.TryGetValue(turned, out var known) || cost < known)
                    {
                        costs[turned] = cost;
                        parents[turned] = currentKey;
                        open.Enqueue((goalX, goalY, Horizontal), cost);
                    }
                }
            }

            return null;
        }

        private static IEnumerable<(int X, int Y, int Direction)> Neighbors(int x, int y, int width, int height)
        {
            if (x > 0)
            {
                yield return (x - 1, y, Horizontal);
            }

            if (x < width - 1)
            {
                yield return (x + 1, y, Horizontal);
            }

            if (y > 0)
            {
                yield return (x, y - 1, Vertical);
            }

            if (y < height - 1)
            {
                yield return (x, y + 1, Vertical);
            }
        }

        /// <summary>
        /// Gets whether the segment from <paramref name="from"/> to <paramref name="to"/> enters no obstacle.
        /// </summary>
        private static bool IsFree(Point from, Point to, List<Rect> blocked)
        {
            var left = Math.Min(from.X, to.X);
            var right = Math.Max(from.X, to.X);
            var top = Math.Min(from.Y, to.Y);
            var bottom = Math.Max(from.Y, to.Y);

            // A segment is a line, so only the inside of an obstacle counts: a route may run along its border.
            return !blocked.Any(r => r.Left < right && r.Right > left && r.Top < bottom && r.Bottom > top);
        }

        /// <summary>
        /// Gets whether the segment from <paramref name="from"/> to <paramref name="to"/> runs along one of
        /// <paramref name="wires"/> on its line: a crossing or a touch has no length in common with the wire.
        /// </summary>
        private static bool RunsAlong(Point from, Point to, ILookup<(int, double), Rect> wires)
        {
            var step = new Rect(from, to);
            return wires[from.Y == to.Y ? (Horizontal, from.Y) : (Vertical, from.X)].Any(w => Rect.Intersect(step, w) is var common && (common.Width > 0 || common.Height > 0));
        }

        private static List<Point> Route(int goalKey, Dictionary<int, int> parents, List<double> xs, List<double> ys)
        {
            var route = new List<Point>();
            for (var key = goalKey; ; key = parents[key])
            {
                var cell = key / 2;
                route.Insert(0, new Point(xs[cell / ys.Count], ys[cell % ys.Count]));
                if (!parents.ContainsKey(key))
                {
                    return route;
                }
            }
        }
    }
}
