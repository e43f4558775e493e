using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Dravevio.NextGenAP.Core.Animation.AnimationParameters
{
    /// <summary>
    /// Moves an element from an offset to another through its render transform.
    /// </summary>
    public class TranslateAnimationParameters : BaseAnimationParameters
    {
        private readonly Point _from;
        private readonly Point _to;

        /// <param name="duration">Duration of the move</param>
        /// <param name="from">Start offset</param>
        /// <param name="to">End offset</param>
        public TranslateAnimationParameters(TimeSpan duration, Point from, Point to)
            : base(duration)
        {
            _from = from;
            _to = to;
        }

        /// <inheritdoc />
        internal override IEnumerable<Timeline> CreateAnimations(FrameworkElement element)
        {
            if (!(element.RenderTransform is TranslateTransform))
            {
                element.RenderTransform = new TranslateTransform();
            }

            yield return Target(new DoubleAnimation(_from.X, _to.X, Duration), "(UIElement.RenderTransform).(TranslateTransform.X)");
            yield return Target(new DoubleAnimation(_from.Y, _to.Y, Duration), "(UIElement.RenderTransform).(TranslateTransform.Y)");
        }
    }
}
