// Stand-in for the maker's Dravevio.Tools.Common (which can't be had): the message bus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dravevio.Tools.Common.Messaging
{
    /// <summary>
    /// Message bus of the application: delivers every published message to the current subscribers of its type.
    /// </summary>
    public class Messager
    {
        private readonly Dictionary<Type, List<Delegate>> _subscribers = new Dictionary<Type, List<Delegate>>();

        /// <summary>
        /// Gets the application-wide message bus.
        /// </summary>
        public static Messager Instance { get; } = new Messager();

        /// <summary>
        /// Subscribes <paramref name="handler"/> to the messages of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Message type</typeparam>
        /// <param name="handler">Handler called for each published message</param>
        public void Subscribe<T>(Action<T> handler)
        {
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(typeof(T), out var handlers))
                {
                    handlers = new List<Delegate>();
                    _subscribers.Add(typeof(T), handlers);
                }

                handlers.Add(handler);
            }
        }

        /// <summary>
        /// Removes a subscription made with <see cref="Subscribe{T}"/>.
        /// </summary>
        /// <typeparam name="T">Message type</typeparam>
        /// <param name="handler">The subscribed handler</param>
        public void Unsubscribe<T>(Action<T> handler)
        {
            lock (_subscribers)
            {
                if (_subscribers.TryGetValue(typeof(T), out var handlers))
                {
                    handlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Delivers <paramref name="message"/> to every current subscriber of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Message type</typeparam>
        /// <param name="message">The message</param>
        public void Publish<T>(T message)
        {
            List<Delegate> handlers;
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(typeof(T), out var subscribed))
                {
                    return;
                }

                handlers = subscribed.ToList();
            }

            foreach (var handler in handlers)
            {
                ((Action<T>)handler)(message);
            }
        }

        /// <summary>
        /// Publishes a new message of type <typeparamref name="T"/> that carries no data.
        /// </summary>
        /// <typeparam name="T">Message type</typeparam>
        public void Publish<T>() where T : new()
        {
            Publish(new T());
        }

        /// <summary>
        /// Delivers <paramref name="message"/> later: through the current synchronization context (the UI thread), or
        /// else on the thread pool.
        /// </summary>
        /// <typeparam name="T">Message type</typeparam>
        /// <param name="message">The message</param>
        public void PublishAsync<T>(T message)
        {
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => Publish(message), null);
                return;
            }

            Task.Run(() => Publish(message));
        }
    }
}
