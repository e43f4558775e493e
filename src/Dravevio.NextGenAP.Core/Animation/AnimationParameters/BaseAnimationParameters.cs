using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

namespace Dravevio.NextGenAP.Core.Animation.AnimationParameters
{
    /// <summary>
    /// Describes the animation of one property of an element.
    /// </summary>
    public abstract class BaseAnimationParameters
    {
        protected BaseAnimationParameters(TimeSpan duration)
        {
            Duration = duration;
        }

        /// <summary>
        /// Gets the duration of the animation.
        /// </summary>
        public TimeSpan Duration { get; }

        /// <summary>
        /// Creates the timelines that animate <paramref name="element"/>, each with its target property set.
        /// </summary>
        internal abstract IEnumerable<Timeline> CreateAnimations(FrameworkElement element);

        /// <summary>
        /// Sets the target property of <paramref name="timeline"/> and returns it.
        /// </summary>
        protected static Timeline Target(Timeline timeline, string propertyPath)
        {
            Storyboard.SetTargetProperty(timeline, new PropertyPath(propertyPath));
            return timeline;
        }
    }
}
