using System.Collections.Generic;
using System.Windows;

namespace Dravevio.NextGenAP.Core.Models.Pathfinding
{
    /// <summary>
    /// The route of a connection.
    /// </summary>
    public class Path
    {
        /// <summary>
        /// Gets or sets every point of the route, the points shared with sibling connections and the crossings included.
        /// </summary>
        public List<Point> AllPoints { get; set; } = new List<Point>();

        /// <summary>
        /// Gets or sets the points the connection draws itself.
        /// </summary>
        public List<Point> PathPoints { get; set; } = new List<Point>();

        /// <summary>
        /// Gets or sets the points the connection shares with its sibling connections.
        /// </summary>
        public List<Point> MergedPoints { get; set; } = new List<Point>();

        /// <summary>
        /// Gets or sets whether a route was found.
        /// </summary>
        public bool IsFound { get; set; }
    }
}
