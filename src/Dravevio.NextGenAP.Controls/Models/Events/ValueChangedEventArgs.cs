using System.Windows;

namespace Dravevio.NextGenAP.Controls.Models.Events
{
    /// <summary>
    /// Provides event data for a ValueChangedEvent
    /// </summary>
    /// <typeparam name="T">Value type of the new Value</typeparam>
    public class ValueChangedEventArgs<T> : RoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ValueChangedEventArgs class
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="routedEvent">Reference to routed event that raised this event</param>
        public ValueChangedEventArgs(T newValue, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            // The setter is public and WPF passes one args instance to every handler on the route,
            // so a handler that replaces NewValue changes what later handlers see.
            this.NewValue = newValue;
        }

        /// <summary>
        /// Gets or sets the new value
        /// </summary>
        public T NewValue { get; set; }
    }
}
