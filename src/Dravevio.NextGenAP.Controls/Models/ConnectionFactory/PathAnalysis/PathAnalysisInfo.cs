/*
 * Holds one candidate connection between two elements, with its endpoints and a cost used for
 * ranking.
 */
using System;
using System.Windows;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory.PathAnalysis
{
    public class PathAnalysisInfo
    {
        public PathAnalysisInfo(BaseElement element1, BaseElement element2)
        {
        Element2 = element2;
        Element1 = element1;
        }

        public BaseElement Element1 { get; set; }

        public BaseElement Element2 { get; set; }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        /// <summary>
        /// Manhattan distance scaled by one plus the obstacle count; start (0,0), end (30,40) and 2
        /// blocks give (2+1)*(30+40)=210.
        /// </summary>
        public double Weight
        {
            get { return (BlocksOnPossibleWayCount + 1) * (XDistance + YDistance); }
        }

        public double StraightLineLength { get { return new Vector(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y).Length; } }

        public double XDistance { get { return Math.Abs(EndPoint.X - StartPoint.X); } }
        public double YDistance { get { return Math.Abs(EndPoint.Y - StartPoint.Y); } }

        /// <summary>
        /// Set by the caller; zero leaves the weight equal to the plain distance.
        /// </summary>
        public int BlocksOnPossibleWayCount { get; set; }
    }
}
