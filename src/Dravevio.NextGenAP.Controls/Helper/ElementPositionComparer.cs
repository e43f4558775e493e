using System.Collections.Generic;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Helper
{
    /// <summary>
    /// Orders elements as they are read on a diagram: from top to bottom, then from left to right.
    /// </summary>
    public class ElementPositionComparer : IComparer<BaseElement>
    {
        /// <inheritdoc />
        public int Compare(BaseElement x, BaseElement y)
        {
            var byY = x.Y.CompareTo(y.Y);
            return byY != 0 ? byY : x.X.CompareTo(y.X);
        }
    }
}
