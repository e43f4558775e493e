/*
 * Ranks every target element by how costly a connection from one source element would be. Each
 * candidate measures the pivot-to-pivot distance and counts the host's obstacles lying in the box
 * spanned by the two pivots, then the list is sorted by weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using System.Windows.Documents;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Controls.Models;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory.PathAnalysis;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory.PathAnalysis
{
    public static class PathAnalyzer
    {
        public static IEnumerable<PathAnalysisInfo> AnalyzeConnections(BaseConnectionHost connectionsHost, BaseElement element, List<BaseElement> elements)
        {
            var infos = new List<PathAnalysisInfo>();
            var obstacles = connectionsHost.GetObstacles();

            foreach (var el in elements)
            {
                var info = new PathAnalysisInfo(element, el);
                info.StartPoint = element.GetPivotPoint();
                info.EndPoint = el.GetPivotPoint();

                // Rect from two points spans their bounding box whatever their order, so direction
                // does not matter.
                var connectionArea = new Rect(info.StartPoint, info.EndPoint);
                info.BlocksOnPossibleWayCount = obstacles.Count(b => b.IntersectsWith(connectionArea));

                infos.Add(info);
            }

            // If elements holds the source itself, its distance is 0 and its weight 0, so it sorts
            // first.
            infos.Sort(new PathAnalysisInfoComparer());

            return infos;
        }
    }
}
