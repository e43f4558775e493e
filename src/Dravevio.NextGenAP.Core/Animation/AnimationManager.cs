using System.Windows;
using System.Windows.Media.Animation;
using Dravevio.NextGenAP.Core.Animation.AnimationParameters;

namespace Dravevio.NextGenAP.Core.Animation
{
    /// <summary>
    /// Attaches animations to the events of elements.
    /// </summary>
    public static class AnimationManager
    {
        /// <summary>
        /// Plays the animations of <paramref name="parameters"/> on <paramref name="element"/> each time
        /// <paramref name="routedEvent"/> is raised on it.
        /// </summary>
        /// <param name="element">The animated element</param>
        /// <param name="routedEvent">The event that starts the animations</param>
        /// <param name="parameters">The animations</param>
        public static void SetAnimationOnEvent(FrameworkElement element, RoutedEvent routedEvent, AggregateAnimationParameters parameters)
        {
            var storyboard = new Storyboard();
            foreach (var animation in parameters.CreateAnimations(element))
            {
                storyboard.Children.Add(animation);
            }

            var trigger = new EventTrigger(routedEvent);
            trigger.Actions.Add(new BeginStoryboard { Storyboard = storyboard });
            element.Triggers.Add(trigger);
        }

        /// <summary>
        /// Plays the animations of <paramref name="parameters"/> on <paramref name="element"/> each time
        /// <paramref name="animationEvent"/> happens to it.
        /// </summary>
        /// <param name="element">The animated element</param>
        /// <param name="animationEvent">The event that starts the animations</param>
        /// <param name="parameters">The animations</param>
        public static void SetAnimationOnEvent(FrameworkElement element, AnimationEvents animationEvent, AggregateAnimationParameters parameters)
        {
            // Loaded is the only animation event.
            SetAnimationOnEvent(element, FrameworkElement.LoadedEvent, parameters);
        }
    }
}
