using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Base class of the hosts whose elements are joined by connections: it keeps the connections, lets its
    /// <see cref="ConnectionFactory"/> route them and selects the elements the user clicks.
    /// </summary>
    public abstract class BaseConnectionHost : BaseHost
    {
        /// <summary>
        /// Selects a clicked element.
        /// </summary>
        public delegate void OnSelectExecute(ISelectable item);

        /// <summary>
        /// Handles a click on an element that can't be selected.
        /// </summary>
        public delegate void OnNonSelectExecute(INonSelectable item);

        private readonly Dictionary<Type, OnSelectExecute> _selectionDelegates = new Dictionary<Type, OnSelectExecute>();
        private readonly Dictionary<Type, OnNonSelectExecute> _nonSelectionDelegates = new Dictionary<Type, OnNonSelectExecute>();

        protected BaseConnectionHost()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, DeleteCommandExecute));
        }

        #region Properties

        /// <summary>
        /// Gets the connections of the host.
        /// </summary>
        public List<BaseConnectionElement> Connections { get; } = new List<BaseConnectionElement>();

        /// <summary>
        /// Gets the factory that routes the connections of the host.
        /// </summary>
        public BaseConnectionFactory ConnectionFactory { get; protected set; }

        /// <summary>
        /// Gets or sets the channel of the drive whose program the host shows; -1 for none.
        /// </summary>
        public virtual int Channel { get; set; } = -1;

        /// <summary>
        /// Gets or sets the drive node whose program the host shows; -1 for none.
        /// </summary>
        public virtual int DriveNode { get; set; } = -1;

        /// <summary>
        /// Gets or sets whether the last routing of connections failed for a connection.
        /// </summary>
        public bool LastCalculationFailed { get; set; }

        #endregion

        #region Connections

        /// <summary>
        /// Connects <paramref name="element1"/> to <paramref name="element2"/>.
        /// </summary>
        /// <returns>The new connection, or null when the host does not connect these elements</returns>
        public BaseConnectionElement AddConnection(BaseElement element1, BaseElement element2)
        {
            var connection = InternalAddConnection(element1, element2);
            if (connection != null && !Connections.Contains(connection))
            {
                Connections.Add(connection);
            }

            return connection;
        }

        /// <summary>
        /// Creates the connection between two elements, when the host connects them.
        /// </summary>
        protected virtual BaseConnectionElement InternalAddConnection(BaseElement element1, BaseElement element2)
        {
            return CreateConnection(element1, element2);
        }

        /// <summary>
        /// Creates a connection from <paramref name="element1"/> to <paramref name="element2"/> and shows it on the host.
        /// </summary>
        protected abstract BaseConnectionElement CreateConnection(BaseElement element1, BaseElement element2);

        /// <summary>
        /// Gets the connection from <paramref name="element1"/> to <paramref name="element2"/>, or null.
        /// </summary>
        public virtual BaseConnectionElement GetConnection(BaseElement element1, BaseElement element2)
        {
            return Connections.FirstOrDefault(c => Equals(c.OutputElement, element1) && Equals(c.InputElement, element2));
        }

        /// <summary>
        /// Gets whether <paramref name="element1"/> is connected to <paramref name="element2"/>.
        /// </summary>
        public virtual bool HasConnection(BaseElement element1, BaseElement element2)
        {
            return GetConnection(element1, element2) != null;
        }

        /// <summary>
        /// Gets the connections that start or end at <paramref name="element"/>.
        /// </summary>
        public List<BaseConnectionElement> GetConnections(BaseElement element)
        {
            return Connections.Where(c => Equals(c.OutputElement, element) || Equals(c.InputElement, element)).ToList();
        }

        /// <summary>
        /// Gets the connections that start or end at one of <paramref name="elements"/>.
        /// </summary>
        public List<BaseConnectionElement> GetConnections(IEnumerable<BaseElement> elements)
        {
            return elements.SelectMany(GetConnections).Distinct().ToList();
        }

        /// <summary>
        /// Removes the connections that start or end at <paramref name="element"/> from the host.
        /// </summary>
        public void RemoveConnections(BaseElement element)
        {
            GetConnections(element).ForEach(RemoveConnection);
        }

        /// <summary>
        /// Removes <paramref name="connection"/> from the host.
        /// </summary>
        public void RemoveConnection(BaseConnectionElement connection)
        {
            Connections.Remove(connection);
            connection.RemoveFromParent();
        }

        /// <summary>
        /// Routes connections again and draws them.
        /// </summary>
        /// <param name="connectionsRequiringCalculation">Connections whose paths are calculated anew</param>
        /// <param name="connectionsRequiringMerging">Connections that are merged with their siblings again</param>
        /// <param name="analyzeAllConnections">Whether all connections of the host are considered</param>
        public abstract void RefreshConnections(List<BaseConnectionElement> connectionsRequiringCalculation,
            List<BaseConnectionElement> connectionsRequiringMerging = null, bool analyzeAllConnections = false);

        /// <summary>
        /// Draws connections again on their current paths, with their crossings and arrows collected anew.
        /// </summary>
        public void RefreshConnectionsWithoutRecalculation(List<BaseConnectionElement> connections)
        {
            ConnectionFactory?.CollectCrossingPointsAndArrowPositions();
            connections.ForEach(c => c.InvalidateVisual());
        }

        /// <summary>
        /// Gets the largest x of the paths of <paramref name="connections"/>, 0 when they have none.
        /// </summary>
        public double FindBiggestX(List<BaseConnectionElement> connections)
        {
            return connections.Where(c => c.Path != null).SelectMany(c => c.Path.AllPoints).Select(p => p.X).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Gets the largest y of the paths of <paramref name="connections"/>, 0 when they have none.
        /// </summary>
        public double FindBiggestY(List<BaseConnectionElement> connections)
        {
            return connections.Where(c => c.Path != null).SelectMany(c => c.Path.AllPoints).Select(p => p.Y).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Gets the areas connections must go around; none by default.
        /// </summary>
        internal virtual IEnumerable<Rect> GetObstacles()
        {
            return Enumerable.Empty<Rect>();
        }

        /// <summary>
        /// Gets the areas in front of the inputs, which only the connection to that input may enter; none by default.
        /// </summary>
        internal virtual Dictionary<BaseElement, Rect> GetInputObstacles()
        {
            return new Dictionary<BaseElement, Rect>();
        }

        /// <summary>
        /// Gets the areas behind the outputs, which only the connections from that output may enter; none by default.
        /// </summary>
        internal virtual Dictionary<BaseElement, Rect> GetOutputObstacles()
        {
            return new Dictionary<BaseElement, Rect>();
        }

        #endregion

        #region Commands and selection

        /// <summary>
        /// Deletes what the user has selected; bound to <see cref="ApplicationCommands.Delete"/>.
        /// </summary>
        public abstract void DeleteCommandExecute(object sender, ExecutedRoutedEventArgs e);

        /// <summary>
        /// Gets how a clicked element of <paramref name="type"/> is selected: the delegate registered for the type or
        /// its nearest base type, or null when a click does not select it.
        /// </summary>
        public OnSelectExecute GetSelectionDelegate(Type type)
        {
            return FindDelegate(_selectionDelegates, type);
        }

        /// <summary>
        /// Gets how a click on an element of <paramref name="type"/> that can't be selected is handled, or null.
        /// </summary>
        public OnNonSelectExecute GetNonSelectionDelegate(Type type)
        {
            return FindDelegate(_nonSelectionDelegates, type);
        }

        /// <summary>
        /// Sets how a clicked element of <typeparamref name="T"/> or a subtype is selected.
        /// </summary>
        public void RegisterSelectionDelegate<T>(OnSelectExecute selectExecute) where T : ISelectable
        {
            _selectionDelegates[typeof(T)] = selectExecute;
        }

        /// <summary>
        /// Sets how a click on an element of <typeparamref name="T"/> or a subtype, which can't be selected, is handled.
        /// </summary>
        public void RegisterNonSelectionDelegate<T>(OnNonSelectExecute nonSelectExecute) where T : INonSelectable
        {
            _nonSelectionDelegates[typeof(T)] = nonSelectExecute;
        }

        private static TDelegate FindDelegate<TDelegate>(Dictionary<Type, TDelegate> delegates, Type type) where TDelegate : class
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                if (delegates.TryGetValue(current, out var found))
                {
                    return found;
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Takes the keyboard focus once the user has pressed a mouse button in the host, unless it is already within, so
        /// that the Delete key reaches <see cref="DeleteCommandExecute"/>: after the press, since a scroll viewer around the
        /// host focuses itself when the press bubbles to it.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsKeyboardFocusWithin)
                {
                    Focus();
                }
            }));

            base.OnPreviewMouseDown(e);
        }

        /// <inheritdoc />
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Connections shown as items belong to the host's connections as long as they are items.
            foreach (var connection in e.OldItems?.OfType<BaseConnectionElement>() ?? Enumerable.Empty<BaseConnectionElement>())
            {
                Connections.Remove(connection);
            }

            foreach (var connection in e.NewItems?.OfType<BaseConnectionElement>() ?? Enumerable.Empty<BaseConnectionElement>())
            {
                if (!Connections.Contains(connection))
                {
                    Connections.Add(connection);
                }
            }

            base.OnItemsChanged(e);
        }
    }
}
