using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models.Pathfinding;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory
{
    /// <summary>
    /// Routes the wires of a diagram around its blocks, from the pivot point of an output to the pivot point of an input.
    /// </summary>
    public class DiagramHostConnectionFactory : BaseConnectionFactory
    {
        /// <summary>
        /// How long one calculation may search; the connections left after it fail.
        /// </summary>
        public const long MaxCalculationMilliseconds = 5000;

        public DiagramHostConnectionFactory(BaseConnectionHost host) : base(host)
        {
            Pathfinder = new Pathfinder();
        }

        /// <summary>
        /// Gets the pathfinder that routes the connections.
        /// </summary>
        public Pathfinder Pathfinder { get; }

        /// <summary>
        /// Routes <paramref name="connections"/>.
        /// </summary>
        /// <param name="connections">The connections to route</param>
        /// <param name="siblings">The connections that may share routes with them, such as those of the same output</param>
        /// <param name="stopwatch">The running time of the calculation</param>
        /// <param name="avoidObstacles">Whether the routes go around the blocks and the inputs and outputs of others</param>
        /// <param name="mergeWithSiblings">Whether a route is merged with the routes of its siblings from the same output</param>
        public void CalculateConnections(List<BaseConnectionElement> connections, List<BaseConnectionElement> siblings,
            Stopwatch stopwatch, bool avoidObstacles, bool mergeWithSiblings)
        {
            var obstacles = avoidObstacles ? Host.GetObstacles().ToList() : new List<Rect>();
            var inputObstacles = avoidObstacles ? Host.GetInputObstacles() : new Dictionary<BaseElement, Rect>();
            var outputObstacles = avoidObstacles ? Host.GetOutputObstacles() : new Dictionary<BaseElement, Rect>();

            foreach (var connection in connections)
            {
                var connectionObstacles = obstacles
                    .Concat(inputObstacles.Where(o => !Equals(o.Key, connection.InputElement)).Select(o => o.Value))
                    .Concat(outputObstacles.Where(o => !Equals(o.Key, connection.OutputElement)).Select(o => o.Value));
                // The wires of other outputs, which the route only crosses; those of its own output may share its trunk.
                var otherWires = Host.Connections.Where(c => c.Path != null && !Equals(c.OutputElement, connection.OutputElement)).Select(c => c.Path.AllPoints);

                connection.Path = stopwatch.ElapsedMilliseconds < MaxCalculationMilliseconds
                    ? Pathfinder.FindPath(connection.OutputElement.GetPivotPoint(), connection.InputElement.GetPivotPoint(), connectionObstacles, otherWires)
                    : new Path { IsFound = false };

                if (!connection.Path.IsFound)
                {
                    if (!FailedConnections.Contains(connection))
                    {
                        FailedConnections.Add(connection);
                    }

                    Host.LastCalculationFailed = true;
                    continue;
                }

                FailedConnections.Remove(connection);

                if (mergeWithSiblings)
                {
                    MergeLine(connection, siblings.Where(s => s != connection && s.Path != null && Equals(s.OutputElement, connection.OutputElement)).ToList());
                }
            }
        }

        /// <summary>
        /// Routes <paramref name="connections"/> and their <paramref name="siblings"/> anew.
        /// </summary>
        public void CalculateConnectionsWithSiblings(List<BaseConnectionElement> connections, List<BaseConnectionElement> siblings,
            Stopwatch stopwatch, bool avoidObstacles, bool mergeWithSiblings)
        {
            CalculateConnections(connections.Union(siblings).ToList(), siblings, stopwatch, avoidObstacles, mergeWithSiblings);
        }
    }
}
