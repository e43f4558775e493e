/*
 * Merges several animation parameters into one whose duration is the longest of theirs and whose
 * timelines are all of theirs, so one storyboard starts them together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace Dravevio.NextGenAP.Core.Animation.AnimationParameters
{
    /// <summary>
    /// Animations that play together.
    /// </summary>
    public class AggregateAnimationParameters : BaseAnimationParameters
    {
        private readonly BaseAnimationParameters[] _parameters;

        /// <summary>
        /// With no parts, DefaultIfEmpty yields TimeSpan.Zero, so Max does not throw and the
        /// duration is zero.
        /// </summary>
        public AggregateAnimationParameters(BaseAnimationParameters[] parameters)
            : base(parameters.Select(p => p.Duration).DefaultIfEmpty().Max())
        {
            _parameters = parameters;
        }

        /// <inheritdoc />
        internal override IEnumerable<Timeline> CreateAnimations(FrameworkElement element)
        {
            // ToList enumerates each part at once, so side effects such as setting a render
            // transform happen at this call.
            return _parameters.SelectMany(p => p.CreateAnimations(element)).ToList();
        }
    }
}
