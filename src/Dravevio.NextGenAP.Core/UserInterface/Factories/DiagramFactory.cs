using System.Collections.Generic;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.Models.Pathfinding;

namespace Dravevio.NextGenAP.Core.UserInterface.Factories
{
    /// <summary>
    /// Creates the parts of a diagram.
    /// </summary>
    public static class DiagramFactory
    {
        /// <summary>
        /// Connects <paramref name="start"/> to <paramref name="end"/> on the diagram host that holds them, with a
        /// straight line until the host routes the connection.
        /// </summary>
        /// <returns>The connection, shown on the host, or null when the placeholders are on no diagram host</returns>
        public static object CreateConnectionStraightLineBetween(BlockIoPlaceholder start, BlockIoPlaceholder end)
        {
            var host = start.GetParent<DiagramHost>() ?? end.GetParent<DiagramHost>();
            if (host == null)
            {
                return null;
            }

            var straightLine = new List<Point> { start.GetPivotPoint(), end.GetPivotPoint() };
            var connection = new DiagramHostConnectionElement(host.ConnectionFactory, start, end)
            {
                Path = new Path { AllPoints = straightLine, PathPoints = straightLine, IsFound = true }
            };

            host.PART_ConnectionCanvas.Children.Add(connection);
            return connection;
        }
    }
}
