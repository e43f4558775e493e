/*
 * Keeps one helper per calling thread, created on first request, holding the current sequence host
 * and a list of state positions. Setting the host stores it and then announces the context change
 * through the shared messager.
 */
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.Tools.Common.Messaging;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    public class SequenceHostHelper
    {
        private static Dictionary<object, SequenceHostHelper> _hostHelpers = new Dictionary<object, SequenceHostHelper>();
        private SequenceHost _host;

        public List<Point> LastAvailableSequenceStatePositions;

        public static SequenceHostHelper Resolve()
        {
            var thread = Thread.CurrentThread;
            // The lock lets several threads look up and add entries without corrupting the shared
            // dictionary.
            lock (_hostHelpers)
            {
                if (_hostHelpers.ContainsKey(thread))
                {
                    return _hostHelpers[thread];
                }
                var hh = new SequenceHostHelper();
                _hostHelpers.Add(thread, hh);
                return hh;
            }
        }

        private SequenceHostHelper()
        {
            LastAvailableSequenceStatePositions = new List<Point>();
        }

        public void SetHost(SequenceHost host)
        {
            _host = host;

            // Publishing after the assignment means subscribers that call GetHost already see the
            // new host.
            Messager.Instance.Publish<SequenceHostContextChangedMessage>();
        }

        public SequenceHost GetHost()
        {
            return _host;
        }
    }
}
