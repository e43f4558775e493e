using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Behaviors;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.Helpers;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Hosts
{
  /// <summary>
  /// Diagram host
  /// </summary>
  public partial class DiagramHost : BaseConnectionHost
  {
    #region methods

        /// <summary>
        /// Returns a copied diagram canvas that can be used for printing
        /// </summary>
        /// <returns></returns>
        public Visual GetPrintHostCopy()
        {
            // Create new diagram
            var clonedDiagram = new DiagramHost();
            clonedDiagram.IsPrintCopy = true;

            // Use the same scaling
            clonedDiagram.ZoomToDefault(setDefaultZoom: false);

            // Add AdornerDecorator
            var adornerDecorator = new AdornerDecorator();
            adornerDecorator.Child = clonedDiagram;

            // Clone blocks and elements
            var oldNewMapping = new Dictionary<BaseElement, BaseElement>();
            var oldBlocks = GetBlockElements().ToList();
            var newBlocks = new List<BlockElement>();
            foreach (var element in oldBlocks)
            {
                var blockElement = CloneBlockAndElement.Clone(element) as BlockElement;

                oldNewMapping.Add(element, blockElement);

                newBlocks.Add(blockElement);
                // Detached so it can be added to the copied host, since a WPF element can have
                // only one parent.
                blockElement.RemoveFromParent();
            }

            // Positions are copied by index, which relies on newBlocks being in the same order as
            // oldBlocks.
            for (var index = 0; index < newBlocks.Count; index++)
            {
                newBlocks[index].X = oldBlocks[index].X;
                newBlocks[index].Y = oldBlocks[index].Y;
            }

            // Add elements of the same page
            newBlocks.ForEach(block => clonedDiagram.AddChild(block));
            // Measured with unlimited space so each block takes its natural size inside the copy.
            newBlocks.ForEach(block => block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity)));
            // The inputs' io elements were measured through their placeholders before their block held them, so without a host
            // and a value viewer: measured again inside the copy
            var inputIoElements = newBlocks.SelectMany(block => block.VisibleInputPlaceholders).Select(p => p.IoElement).Where(io => io != null).ToList();
            inputIoElements.ForEach(io => io.InvalidateMeasure());
            inputIoElements.ForEach(io => io.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity)));

            var oldIo = GetStandAloneIoElements().ToList();
            var newIo = oldIo.Select(element => CloneBlockAndElement.Clone(element)).ToList();

            for (int index = 0; index < newIo.Count; index++)
            {
                newIo[index].X = oldIo[index].X;
                newIo[index].Y = oldIo[index].Y;
                ((BaseBlockIoElement)newIo[index]).ConvertsToStandAloneInput();
                // Add throws on a duplicate key, so each original element must be mapped only
                // once.
                oldNewMapping.Add(oldIo[index], newIo[index]);
            }

            newIo.ForEach(io => clonedDiagram.AddChild(io));

            // Map the ends of the connections to the ends of the copies
            foreach (var pair in oldNewMapping.ToList())
            {
                // ToList takes a snapshot because the dictionary gains entries inside the loop.
                // Ends of the original and its clone are paired by position; null ends of the
                // original are skipped, and the indexer overwrites instead of throwing on repeats.
                foreach (var ends in GetConnectionEnds(pair.Key).Zip(GetConnectionEnds(pair.Value)).Where(ends => ends.First != null))
                {
                    oldNewMapping[ends.First] = ends.Second;
                }
            }

            // clone connections
            foreach (var connection in Connections)
            {
                var clonedConnection = CloneBlockAndElement.Clone(connection) as BaseConnectionElement;

                // Add throws if the same connection appears twice in Connections.
                oldNewMapping.Add(connection, clonedConnection);
                // An end that was not cloned maps to null through GetValueOrDefault.
                clonedConnection.OutputElement = oldNewMapping.GetValueOrDefault(connection.OutputElement);
                clonedConnection.InputElement = oldNewMapping.GetValueOrDefault(connection.InputElement);
                clonedConnection.RemoveFromParent();
                // The copy holds each connection both on its canvas, for drawing, and in
                // Connections, for its own sizing.
                clonedDiagram.PART_ConnectionCanvas.Children.Add(clonedConnection);
                clonedDiagram.Connections.Add(clonedConnection);
            }

            clonedDiagram.TrimConnections();
            // Print mode is switched on only after all elements and connections are in place, so
            // later measures use PrintModeDesired.
            clonedDiagram.IsPrintMode = true;

            // Update diagram sizes
            clonedDiagram.UpdateDiagramSizes();

            clonedDiagram.UpdateLayout();

            // Measure clonedDiagram
            clonedDiagram.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            // The decorator, not the host, is returned so the copy has an adorner layer above it.
            return adornerDecorator;
        }

    /// <summary>
    /// Creates a concrete <see cref="BaseConnectionElement"/>
    /// and gives the responsibility of a rendering to <see cref="BaseConnectionHost.ConnectionFactory" />.
    /// </summary>
    /// <param name="element1">Start element</param>
    /// <param name="element2">End element</param>
    /// <returns></returns>
    protected override BaseConnectionElement CreateConnection(BaseElement element1, BaseElement element2)
    {
      var connectionElement = new DiagramHostConnectionElement(this.ConnectionFactory, element1, element2);

      // Added to the connection canvas before it is returned, so callers receive an element that
      // is already parented.
      this.PART_ConnectionCanvas.Children.Add(connectionElement);

      return connectionElement;
    }

    /// <summary>
    /// Refreshes the connections.
    /// </summary>
    /// <param name="connectionsRequiringCalculation">
    /// Connections that need complete recalculation.
    /// Only this connections will be recalculated.
    /// If null no additional connections will be recalculated.
    /// </param>
    /// <param name="connectionsRequiringMerging">
    /// Connections that maybe crossing or running over other connections. 
    /// Will be merged or crossed respectively. Not ALL connections are checked only <paramref name="connectionsRequiringCalculation"/>.
    /// If a connection has a merging or crossing point with connections that are not passed as parameter they will remain unchanged.
    /// If null no merging or crossing will be done.
    /// </param>
    /// <param name="analyzeAllConnections">
    /// Normally the custom visibility logic does only analyze connections of the same sequence step (the SequenceState object).
    /// If set to true the ALL connections are considered, regardless of the sequence step.
    /// </param>
    public override void RefreshConnections(
      List<BaseConnectionElement> connectionsRequiringCalculation,
      List<BaseConnectionElement> connectionsRequiringMerging = null,
      bool analyzeAllConnections = false)
    {
      // Reset the "last calculation failed" state
      this.LastCalculationFailed = false;

      // Try casting to used connection factory
      var connectionFactory = this.ConnectionFactory as DiagramHostConnectionFactory;

      // Check if casting was successful otherwise exit
      if (connectionFactory == null)
      {
        // Exits before the cursor is changed, with LastCalculationFailed already reset.
        return;
      }

      var stopwatch = new Stopwatch();
      stopwatch.Start();

      // The wait cursor covers the whole refresh and is cleared at the end.
      Mouse.OverrideCursor = Cursors.Wait;

      bool hasCalc = connectionsRequiringCalculation != null && connectionsRequiringCalculation.Any();
      bool hasRefresh = connectionsRequiringMerging != null && connectionsRequiringMerging.Any();

      // Refresh only if there is something to do.
      if (hasCalc || hasRefresh)
      {

        var calcConnections = new List<BaseConnectionElement>();

        // Create new list to prevent "... was modified" exception
        if (hasCalc)
        {
          // Add only connections that should be calculated.
          calcConnections = connectionsRequiringCalculation.Distinct().ToList();

          foreach (var connection in calcConnections)
          {
            // Null path so that a new path can be created
            connection.Path = null;
          }
        }

        if (hasCalc)
        {
          // Create new list to prevent "... was modified" exception
          var connectionsOfTargetBlock = Connections.Where(con => con.OutputElement == connectionsRequiringCalculation.First().OutputElement).ToList();
          // Arrange only connections which are requested to arrange and connections on the same block input
          if (!analyzeAllConnections)
          {
            // analyzeAllConnections only picks the sibling-aware calculation, which is called with
            // the last flag false instead of true.
            connectionFactory.CalculateConnections(
              calcConnections,
              connectionsOfTargetBlock,
              stopwatch,
              true,
              true);
          }
          else
          {
            connectionFactory.CalculateConnectionsWithSiblings(
              calcConnections,
              connectionsOfTargetBlock,
              stopwatch,
              true,
              false);
          }

          // LastCalculationFailed was reset at the start, so a failure published here belongs to
          // this refresh.
          if (LastCalculationFailed)
          {
            // Publish to message bus
            Messager.Instance.Publish(new PathCalculationFailedMessage(this.Channel, this.DriveNode, this));
          }
        }

        List<BaseConnectionElement> connectionsRequiringMergeChanges = new List<BaseConnectionElement>();

        // Refresh connections which need refreshing to match new merging and crossing points
        // Depending on the current arrangement or (drag and drop operations) a connection can move over a connection 
        // that was previously not over this connection.
        if (hasCalc)
        {
          // Calculated connections are merged again too, since a new path can cross or run over
          // other connections.
          connectionsRequiringMergeChanges.AddRange(connectionsRequiringCalculation.Distinct().ToList());
        }

        if (hasRefresh)
        {
          connectionsRequiringMergeChanges.AddRange(connectionsRequiringMerging.Distinct().ToList());
        }

        // Merge
        foreach (var connection in connectionsRequiringMergeChanges)
        {
          // Get all connections of the same output so that the logic can check if a connection is
          // running over this connection.
          List<BaseConnectionElement> connectionsOfOutput =
            GetConnections(connection.OutputElement);

          List<BaseConnectionElement> previousConnections =
            new List<BaseConnectionElement>();
          // Order matters: each connection is only moved relative to those before it, so the first
          // connection of an output keeps its path.
          foreach (var baseConnectionElement in connectionsOfOutput)
          {
            // Merge line if possible (depending on the line type)
            // Compare the connection with all previous connections and look for a corner collision.
            // This matches the case where the corner of the new connection has the same position
            // as a corner of the previous connection.
            // Move the corner so that there is no common point.
            // Furthermore look for a line intersection and move whole lines if they are running on the same coordinate.
            // If there are no collisions or cross points the function will return.
            ConnectionFactory.MergeLine(baseConnectionElement, previousConnections);

            // Add the checked and possibly merged connection to previous elements.
            previousConnections.Add(baseConnectionElement);
          }
        }

        // Raise connection rendered event for the calculated (and maybe merged) connections
        if (hasCalc)
        {
          // A single event args instance is raised on every calculated connection.
          RoutedEventArgs newEventArgs = new RoutedEventArgs(BaseConnectionElement.ConnectionRenderedEvent);
          calcConnections.ForEach(c => c.RaiseEvent(newEventArgs));
        }

      }

      // Crossing points and arrow positions are gathered for all connections even when nothing was
      // recalculated.
      ConnectionFactory.CollectCrossingPointsAndArrowPositions();

      this.Connections.ForEach(c => c.CalculateCrossingPointsAndArrowPositions());

      stopwatch.Reset();

      // The host extent depends on connection points through FindBiggestX and FindBiggestY, so it
      // is measured again after paths change.
      InvalidateMeasure();
      Mouse.OverrideCursor = null;
    }


    #endregion

        #region Private methods

        private void IsMaximized_Changed(object sender, EventArgs e)
        {

            var host = sender as BaseHost;
            // when there is no step or no root host
            if (ParentSequenceState == null || ParentSequenceState.SequenceHost == null)
            {
                Logger.Instance.Debug("DiagramHost", $"IsMaximized_Changed called -> " +
                  $"ParentSequenceState null and maximizedSequenceState null");
                return;
            }

            // when parent is closed nothing is done
            if (ParentSequenceState.SequenceHost.IsClosed)
            {
                return;
            }
            // don't do anything if the sender is no host
            if (host == null)
            {
                return;
            }

            // The flag stays set while the other steps are updated and is cleared only at the end
            // of this handler.
            this.ParentSequenceState.SequenceHost.IsChangingMaximizedState = true;

            // If another step is already maximized, update its diagram.
            if (ParentSequenceState.SequenceHost.MaximizedSequenceState?.DiagramHost != null
                && !ParentSequenceState.Equals(ParentSequenceState.SequenceHost.MaximizedSequenceState))
            {
                this.ParentSequenceState.SequenceHost.MaximizedSequenceState.DiagramHost.SetVisibilityOnSequenceMode(host.IsMaximized);
                this.ParentSequenceState.SequenceHost.MaximizedSequenceState.DiagramHost.UpdateLayout();
            }

            // Go through all diagram hosts of the root host and set the Visibility
            foreach (var state in this.ParentSequenceState.SequenceHost.GetSequenceStates())
            {
                // If it is the same, no further action
                if (ParentSequenceState.Equals(state))
                {
                    continue;
                }

                // set the visibility in relation to the sender host
                state.DiagramHost.SetVisibilityOnSequenceMode(host.IsMaximized);
                state.DiagramHost.UpdateLayout();
            }

            // Publish to event bus to enable the other channels to also have this color of the tab header
            Messager.Instance.Publish(new IsMaximizedChangedMessage(this.ParentSequenceState.SequenceHost.UId, this.ParentSequenceState.SequenceHost.IsMaximized, host.IsMaximized));

            this.ParentSequenceState.SequenceHost.IsChangingMaximizedState = false;
        }

        #endregion
    }
}
