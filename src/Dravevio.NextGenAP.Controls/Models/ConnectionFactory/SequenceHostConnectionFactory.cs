/*
 * Lays out the connectors between stacked states, turning each connection into a list of points.
 * Connections are split by the Order distance between their ends into adjacent, downward and
 * upward sets. Adjacent ones become short vertical segments, downward ones run on lanes to the
 * right of the states and upward ones on lanes to their left. Each routed set uses a grid of lanes
 * by states, so connections whose spans overlap move to lanes further out, and shorter connections
 * claim the inner lanes first. After routing, each set goes through the base merge step in sorted
 * order, and the crossing-point pass extends the base one for each source element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models.Pathfinding;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory
{
    /// <summary>
    /// Host-specific factory whose public routing entry point is CalculateConnections, which drives
    /// the private helpers below in a fixed order.
    /// </summary>
    public class SequenceHostConnectionFactory : BaseConnectionFactory
    {
        /// <summary>
        /// Horizontal distance from a state's side edge to the innermost lane; each lane further
        /// out adds 10, so lane 2 lies 30 + 2 * 10 = 50 units out.
        /// </summary>
        public const int InitialGap = 30;
        /// <summary>
        /// Vertical shift from a state's centre: a connection leaving a state and one arriving at
        /// it on the same side end 8 apart.
        /// </summary>
        public const int YOffSet = 4;

        public SequenceHostConnectionFactory(BaseConnectionHost host) : base(host)
        {
        }

        /// <summary>
        /// Returns false without routing anything when the first connection's target is not a
        /// SequenceStateElement; otherwise routes what it can and returns true. A connection from a
        /// state to itself matches no branch below and gets no new path.
        /// </summary>
        public bool CalculateConnections(List<BaseConnectionElement> connections, List<SequenceStateElement> states)
        {
            var down = new List<StateConnection>();
            var up = new List<StateConnection>();
            var fill = new List<StateConnection>();
            // Holds two entries per state, centre minus 4 then centre plus 4, in the order of
            // states; routed paths take their vertical bend points from it and find their ends in
            // it by exact value.
            var stateYPositions = new List<double>();

            // Highest Order reached by any down or up connection; these counts size each grid's
            // state dimension, whose columns are indexed by Order minus one.
            int downCount, upCount;
            int[,] gapCheckDown, gapCheckUp;

            if (connections.Any())
            {
                if (!(connections.First().InputElement is SequenceStateElement))
                {
                    return false;
                }
                
                foreach (var state in states)
                {
                    // A state that is not yet laid out has zero height, which would put its centre
                    // at Y; measuring with unbounded space and arranging at the desired size gives
                    // it a real height first.
                    if (state.ActualWidth == 0.0 || state.ActualHeight == 0.0)
                    {
                        state.Measure(new Size(double.PositiveInfinity,double.PositiveInfinity));
                        state.Arrange(new Rect(0, 0, state.DesiredSize.Width, state.DesiredSize.Height));
                    }
                    
                    stateYPositions.Add((state.Y + state.ActualHeight / 2.0) - YOffSet);
                    stateYPositions.Add((state.Y + state.ActualHeight / 2.0) + YOffSet);
                }
            }
            
            downCount =0;
            upCount = 0;
            foreach (var baseConnectionElement in connections)
            {
                var statePos = baseConnectionElement.OutputElement.Order;
                var targetStatePos = baseConnectionElement.InputElement.Order;
                var stateConnection = new  StateConnection{State = statePos, TargetState = targetStatePos, Connection = baseConnectionElement};

                // Classified by Order difference: 2 to 3 is adjacent (fill), 2 to 5 goes down with
                // Length 3, and 5 to 2 goes up with Length 3.
                if (targetStatePos - statePos == 1)
                {
                    stateConnection.Length = 1;
                    fill.Add(stateConnection);
                }
                else if (targetStatePos - statePos > 1)
                {
                    stateConnection.Length = (targetStatePos-statePos);
                    down.Add(stateConnection);

                    // downCount ends as the largest target Order and upCount as the largest source
                    // Order, so the highest end of each set maps to that grid's last column.
                    if (targetStatePos > downCount)
                    {
                        downCount = targetStatePos;
                    }
                }
                else if (targetStatePos - statePos < 0)
                {
                    stateConnection.Length = (statePos-targetStatePos);
                    up.Add(stateConnection);
                    
                    if (statePos > upCount)
                    {
                        upCount = statePos;
                    }
                }
            }
            
            // Shortest spans come first so they take the inner lanes; ties go to the lowest State
            // for downward and the highest State for upward connections.
            down = down.OrderBy(con => con.Length).ThenBy(con => con.State).ToList();
            up = up.OrderBy(con => con.Length).ThenByDescending(con => con.State).ToList();
            
            // One row per connection gives enough lanes even when every connection needs its own.
            gapCheckDown = new int[down.Count, downCount];
            gapCheckUp = new int[up.Count, upCount];

            // Each set is merged straight after routing, in its sorted order; adjacent connections
            // are never merged.
            CalculateDown(down, gapCheckDown, stateYPositions);
            MergeConnections(down);
            CalculateUp(up, gapCheckUp, stateYPositions);
            MergeConnections(up);
            CalculateFill(fill);
            
            return true;
        }

        /// <summary>
        /// Adjacent states get a straight vertical segment at the source's horizontal centre, from
        /// one unit below the source's bottom edge to the target's top edge.
        /// </summary>
        private static void CalculateFill(IEnumerable<StateConnection> connections)
        {
            foreach (var con in connections)
            {
                var path = new Path();
                var x1= con.Connection.OutputElement.X+con.Connection.OutputElement.ActualWidth/2.0;
                var y1= con.Connection.OutputElement.Y + con.Connection.OutputElement.ActualHeight;
                
                path.AllPoints.Add(new Point(x1, y1+1));
                path.AllPoints.Add(new Point(x1, con.Connection.InputElement.Y));

                // All three point sets refer to the same collection here.
                path.PathPoints = path.AllPoints;
                path.MergedPoints = path.AllPoints;
                con.Connection.Path = path;
            }
        }

        /// <summary>
        /// Walks the connections in sorted order and passes each one to MergeStateConnection,
        /// together with the connections already processed that share its source or its target.
        /// Because each connection is registered after that call, it is compared only with earlier
        /// ones in the sort order.
        /// </summary>
        private void MergeConnections(IList<StateConnection> connections)
        {
            var outPutElements = new Dictionary<BaseElement, List<BaseConnectionElement>>();
            var inputElements = new Dictionary<BaseElement, List<BaseConnectionElement>>();
            
            for (int index = 0; index < connections.Count; index++)
            {
                var connection = connections[index].Connection;

                // Collects earlier connections from the same output element; the result is empty
                // for the first connection from that element.
                var connectionsWithSameSource = outPutElements
                    .Where(matchedSourceOutput => matchedSourceOutput.Key.Equals(connection.OutputElement))
                    .SelectMany(x => x.Value).ToList();
                
                var connectionsWithSameTarget = inputElements
                    .Where(matchedTargetOutput => matchedTargetOutput.Key.Equals(connection.InputElement))
                    .SelectMany(x => x.Value).ToList();
                
                MergeStateConnection(connection, connectionsWithSameSource, connectionsWithSameTarget);

                // Registers the connection after merging, so that later connections see it.
                if (outPutElements.ContainsKey(connection.OutputElement) && !outPutElements[connection.OutputElement].Contains(connection))
                {
                    outPutElements[connection.OutputElement].Add(connection);
                }
                else
                {
                    outPutElements.Add(connection.OutputElement,new List<BaseConnectionElement>{connection});
                }

                if (inputElements.ContainsKey(connection.InputElement) && !inputElements[connection.InputElement].Contains(connection))
                {
                    inputElements[connection.InputElement].Add(connection);
                }
                else
                {
                    inputElements.Add(connection.InputElement,new List<BaseConnectionElement>{connection});
                }
            }
        }

        /// <summary>
        /// For each downward connection, finds the innermost free lane, claims it in the grid and
        /// builds a path. The path leaves the source's right edge, runs out to the lane, goes down
        /// the lane through the bend point of every state in between, then comes back in to the
        /// target's right edge. A connection with no free lane, or whose claim fails, gets no new
        /// Path here.
        /// </summary>
        private void CalculateDown(IEnumerable<StateConnection> connections, int[,] checkLanes, List<double> stateYPositions)
        {
            foreach (var con in connections)
            {
                var gap = CheckGap(checkLanes, con, out var available);
                
                if (available && CalcGapWasSuccessful(checkLanes, con, gap))
                {
                    var path = new Path();

                    // The source end sits 4 below its centre and the target end 4 above, matching
                    // the second entry of the source and the first entry of the target in
                    // stateYPositions.
                    var y1 = con.Connection.OutputElement.Y + con.Connection.OutputElement.ActualHeight / 2.0;
                    var y2 = con.Connection.InputElement.Y + con.Connection.InputElement.ActualHeight / 2.0;
                    var y1Offset = y1 + YOffSet;
                    var y2Offset = y2 - YOffSet;
					
                    var x1 = con.Connection.OutputElement.X + con.Connection.OutputElement.ActualWidth;
                    var x2 = con.Connection.InputElement.X + con.Connection.InputElement.ActualWidth;

                    var point = new Point(x1,y1Offset);
                    path.AllPoints.Add(point);
                    
                    // Steps out one lane at a time: with gap 2 and x1 = 100 the points are at 130,
                    // 140 and 150, and the last of these is the lane.
                    for (int i = 0; i <= gap; i++)
                    {
                        point = new Point(x1 + InitialGap + i * 10, y1Offset);
                        path.AllPoints.Add(point);
                    }
                    {
                        // y1Offset and y2Offset use the same arithmetic as the stored entries, so
                        // IndexOf finds them exactly; the loop emits every entry strictly between
                        // them at the lane's x.
                        int indexY1 = stateYPositions.IndexOf(y1Offset);
                        int indexY2 = stateYPositions.IndexOf(y2Offset);
                        for (int i = indexY1+1; i < indexY2; i++)
                        {
                            point = new Point(x1 + InitialGap + gap * 10, stateYPositions[i]);
                            path.AllPoints.Add(point);
                        }
                    }
                    
                    // Steps back from the lane one lane at a time, now measured from the target's
                    // right edge, and ends 2 units to the right of the target.
                    for (int i = gap; i >= 0; i--)
                    {
                        point = new Point(x2 + InitialGap + i * 10, y2Offset);
                        path.AllPoints.Add(point);
                    }
                    
                    point = new Point(x2 + 2, y2Offset);
                    path.AllPoints.Add(point);
					
                    con.Connection.Path = path;
                }
            }
        }

        /// <summary>
        /// Marks row gap as used from column State-1 to column TargetState-1 inclusive, ends
        /// included, in either direction; for example, 1 to 4 on gap 0 marks columns 0 to 3. Any
        /// index outside the grid ends the method with false, and the caller then builds no path.
        /// </summary>
        private bool CalcGapWasSuccessful(int[,] checkLanes, StateConnection con, int gap)
        {
            try
            {
                if (con.State < con.TargetState)
                {
                    for (var i = con.State - 1; i <= con.TargetState - 1; i++)
                    {
                        checkLanes[gap, i] = 1;
                    }
                }
                else
                {
                    var i = con.State-1;
                    while (i >= con.TargetState-1)
                    {
                        checkLanes[gap, i] = 1;
                        i--;
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Searches lanes from 0 outward for one where no state strictly between the connection's
        /// ends is marked. The connection's own ends are skipped, so it can share a lane with
        /// others that touch it only at those ends. Returns that lane with available set to true;
        /// if every row is taken, available is false, and an index outside the grid gives -1 and
        /// false.
        /// </summary>
        private int CheckGap(int[,] checkLanes, StateConnection con, out bool available)
        {
            var gap = 0;
            
            try
            {
                while (true)
                {
                    available = true;

                    if (con.State < con.TargetState)
                    {
                        // For a downward span, i runs from State to TargetState - 1; for example,
                        // 1 to 4 tests states 2 and 3 in columns 1 and 2, and state 1 is skipped
                        // as an end.
                        for (var i = con.State; i < con.State + con.Length; i++)
                        {
                            if (checkLanes[gap, i - 1] != 0 && con.State != i && con.TargetState != i)
                            {
                                gap++;
                                available = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // For an upward span, i runs from State down to TargetState with both ends
                        // skipped, so 5 to 2 tests states 4 and 3.
                        for (var i = con.State; i >= con.State - con.Length; i--)
                        {
                            if (checkLanes[gap, i - 1] != 0 && con.State != i && con.TargetState != i)
                            {
                                gap++;
                                available = false;
                                break;
                            }
                        }
                    }

                    // Stops at the first free lane, or once gap has passed the last row, in which
                    // case available stays false.
                    if (available || gap >= checkLanes.GetLength(0))
                    {
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
                available = false;
                return -1;
            }

            return gap;
        }

        /// <summary>
        /// Mirrors CalculateDown on the left side: lanes lie left of each state's left edge, the
        /// source end sits 4 above its centre and the target end 4 below, and the path ends on the
        /// target's left edge with no extra offset.
        /// </summary>
        private void CalculateUp(IEnumerable<StateConnection> connections, int[,] checkLanes, List<double> stateYPositions)
        {
            foreach (var con in connections)
            {
                var gap = CheckGap(checkLanes, con, out var available);
                
                if (available && CalcGapWasSuccessful(checkLanes, con, gap))
                {
                    var path = new Path();

                    var y1 = con.Connection.OutputElement.Y + con.Connection.OutputElement.ActualHeight / 2.0;
                    var y2 = con.Connection.InputElement.Y + con.Connection.InputElement.ActualHeight / 2.0;
                    var y1Offset = y1 - YOffSet;
                    var y2Offset = y2 + YOffSet;
					
                    var x1 = con.Connection.OutputElement.X;
                    var x2 = con.Connection.InputElement.X;

                    var point = new Point(x1,y1Offset);
                    path.AllPoints.Add(point);

                    for (int i = 0; i <= gap; i++)
                    {
                        point = new Point(x1 - InitialGap - i * 10, y1Offset);
                        path.AllPoints.Add(point);
                    }
                    {
                        int indexY1 = stateYPositions.IndexOf(y1Offset);
                        int indexY2 = stateYPositions.IndexOf(y2Offset);
                        // Walks the position list backwards, from just before the source's upper
                        // entry to just after the target's lower entry, and emits each entry at
                        // the lane's x.
                        for (int i = indexY1 - 1; i > indexY2; i--)
                        {
                            point = new Point(x1 - InitialGap - gap * 10, stateYPositions[i]);
                            path.AllPoints.Add(point);
                        }
                    }
                    
                    for (int i = gap; i >= 0; i--)
                    {
                        point = new Point(x2 - InitialGap - i * 10, y2Offset);
                        path.AllPoints.Add(point);
                    }
                    
                    point = new Point(x2, y2Offset);
                    path.AllPoints.Add(point);
					
                    con.Connection.Path = path;
                }
            }
        }
        /// <summary>
        /// Runs the base pass, then hands each group of Host connections that share an output
        /// element to CopyCrossingPointsToSiblings.
        /// </summary>
        public override void CollectCrossingPointsAndArrowPositions()
        {
            base.CollectCrossingPointsAndArrowPositions();

            var grouped = Host.Connections.GroupBy(x => x.OutputElement);
			
            foreach (var connections in grouped)
            {
                CopyCrossingPointsToSiblings(connections);
            }
        }
		
        /// <summary>
        /// Holds the Orders of one connection's two ends; Length is their absolute difference,
        /// which drives both the sorting and the range the lane search covers.
        /// </summary>
        public struct StateConnection
        {
            public int State;
            public int TargetState;
            public int Length;
            public BaseConnectionElement Connection;
        }
    }
}
