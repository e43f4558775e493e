using System.Collections.Generic;
using Dravevio.Tools.Common.Messaging;
using Xunit;

namespace Dravevio.NextGenAP.Controls.Tests
{
    public class MessagerTests
    {
        private class Ping
        {
            public int Number { get; set; }
        }

        private class Pong
        {
        }

        [Fact]
        public void SubscriberGetsMessagesOfItsTypeUntilItUnsubscribes()
        {
            var messager = new Messager();
            var received = new List<int>();
            void OnPing(Ping ping) => received.Add(ping.Number);

            messager.Subscribe<Ping>(OnPing);
            messager.Publish(new Ping { Number = 1 });
            messager.Publish(new Pong());
            messager.Unsubscribe<Ping>(OnPing);
            messager.Publish(new Ping { Number = 2 });

            Assert.Equal(new[] { 1 }, received);
        }

        [Fact]
        public void PublishWithoutMessageDeliversANewOneToEverySubscriber()
        {
            var messager = new Messager();
            var count = 0;
            messager.Subscribe<Pong>(_ => count++);
            messager.Subscribe<Pong>(_ => count++);

            messager.Publish<Pong>();

            Assert.Equal(2, count);
        }
    }
}
