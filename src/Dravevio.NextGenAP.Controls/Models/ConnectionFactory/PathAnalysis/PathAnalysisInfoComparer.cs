/*
 * Orders path candidates by ascending Weight, so cheaper connections sort first.
 */
using System.Collections.Generic;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory.PathAnalysis
{
    public class PathAnalysisInfoComparer : IComparer<PathAnalysisInfo>
    {
        /// <summary>
        /// Equal weights return 0, and List.Sort is unstable, so ties may come out in any order.
        /// </summary>
        public int Compare(PathAnalysisInfo x, PathAnalysisInfo y)
        {
            var weightX = x.Weight;
            var weightY = y.Weight;

            if (weightX > weightY)
            {
                return 1;
            }
            if (weightX < weightY)
            {
                return -1;
            }
            return 0;
        }
    }
}
