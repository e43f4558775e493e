/*
 * Keeps one helper per thread, created by the first Resolve on that thread and returned again to
 * every later call from it. The host given to SetHost is the one used for coordinate conversion.
 * The public Last… fields hold the drop positions the adorners last offered, for any code on the
 * same thread that resolves the helper.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    /// <summary>
    /// Holds, per thread, the diagram host the user works in and the positions its adorners last offered for a drop.
    /// </summary>
    public class DiagramHostHelper
    {
        /// <summary>
        /// Keyed by the Thread object; the dictionary is static and shared by all threads.
        /// </summary>
        private static Dictionary<object, DiagramHostHelper> _hostHelpers = new Dictionary<object, DiagramHostHelper>();
        private DiagramHost _host;

        public List<Point> LastAvailableBlockPositions;
        public List<BaseBlockIoElement> LastAvailableDiagramOutputPositions;
        public List<BlockIoPlaceholder> LastAvailableIoElementPositions;
        public List<Rect> LastAvailableStandAlonePositions;
        public BlockIoPlaceholder LastClosestAvailableDiagramOutputPosition;
        public BlockIoPlaceholder LastClosestAvailableIoElementPosition;
        public Rect LastClosestAvailableStandAlonePosition;

        public static DiagramHostHelper Resolve()
        {
            var thread = Thread.CurrentThread;
            // The lock keeps two threads from checking and adding to the shared dictionary at the
            // same time.
            lock (_hostHelpers)
            {
                if (_hostHelpers.ContainsKey(thread))
                {
                    return _hostHelpers[thread];
                }
                var hh = new DiagramHostHelper();
                _hostHelpers.Add(thread, hh);
                return hh;
            }
        }

        /// <summary>
        /// Private, so Resolve is the only way to get an instance; the lists start empty rather
        /// than null, so readers can enumerate them before any drop position is recorded.
        /// </summary>
        private DiagramHostHelper()
        {
            LastAvailableBlockPositions = new List<Point>();
            LastAvailableDiagramOutputPositions = new List<BaseBlockIoElement>();
            LastAvailableIoElementPositions = new List<BlockIoPlaceholder>();
            LastAvailableStandAlonePositions = new List<Rect>();
            // Rect.Empty marks that no stand-alone position has been found yet; the two closest
            // placeholder fields start as null.
            LastClosestAvailableStandAlonePosition = Rect.Empty;
        }

        public void SetHost(DiagramHost host)
        {
            _host = host;
        }

        public DiagramHost GetHost()
        {
            return _host;
        }

        /// <summary>
        /// Converts a point on <paramref name="block"/> to a point on the current diagram host.
        /// </summary>
        public Point ConvertBlockPointToHostPoint(BlockElement block, Point point)
        {
            // SetHost must have been called on this thread's helper first; otherwise _host is null
            // and this call throws.
            return _host.ConvertBlockPointToHostPoint(block, point);
        }
    }
}
