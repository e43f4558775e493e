using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

namespace Dravevio.NextGenAP.Core.Animation.AnimationParameters
{
    /// <summary>
    /// Fades an element in or out.
    /// </summary>
    public class OpacityAnimationParameters : BaseAnimationParameters
    {
        private readonly double _from;
        private readonly double _to;

        /// <param name="duration">Duration of the fade</param>
        /// <param name="from">Start opacity</param>
        /// <param name="to">End opacity</param>
        public OpacityAnimationParameters(TimeSpan duration, double from, double to)
            : base(duration)
        {
            _from = from;
            _to = to;
        }

        /// <inheritdoc />
        internal override IEnumerable<Timeline> CreateAnimations(FrameworkElement element)
        {
            yield return Target(new DoubleAnimation(_from, _to, Duration), "Opacity");
        }
    }
}
