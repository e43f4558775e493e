using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Dravevio.NextGenAP.Core.Animation.AnimationParameters
{
    /// <summary>
    /// Fades the color of an element's background brush.
    /// </summary>
    public class BackgroundAnimationParameters : BaseAnimationParameters
    {
        private readonly double _accelerationRatio;
        private readonly Color _from;
        private readonly Color _to;
        private readonly int _repeat;

        /// <param name="duration">Duration of one run</param>
        /// <param name="accelerationRatio">Share of the duration spent accelerating</param>
        /// <param name="from">Start color</param>
        /// <param name="to">End color</param>
        /// <param name="repeat">Number of runs after the first</param>
        public BackgroundAnimationParameters(TimeSpan duration, double accelerationRatio, Color from, Color to, int repeat)
            : base(duration)
        {
            _accelerationRatio = accelerationRatio;
            _from = from;
            _to = to;
            _repeat = repeat;
        }

        /// <inheritdoc />
        internal override IEnumerable<Timeline> CreateAnimations(FrameworkElement element)
        {
            var animation = new ColorAnimation(_from, _to, Duration)
            {
                AccelerationRatio = _accelerationRatio,
                RepeatBehavior = new RepeatBehavior(_repeat + 1)
            };

            yield return Target(animation, "Background.Color");
        }
    }
}
