using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.SequenceElements;

namespace Dravevio.NextGenAP.Controls.Example
{
    /// <summary>
    /// A sequence chart with two states and, beside it, the function block diagram of its first state, each in a scroll viewer.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            Title = "Dravevio NextGen AP controls";
            Width = 1000;
            Height = 600;

            var firstState = new SequenceStateElement { ShortName = "State ", Order = 1, X = 40, Y = 40 };
            var secondState = new SequenceStateElement { ShortName = "State ", Order = 2, X = 40, Y = 200 };
            var sequenceHost = new SequenceHost(new[] { firstState, secondState });

            // A block with two boolean inputs, each fed by a constant, and a digital output on its output.
            var block = new BlockElement
            {
                X = 160,
                Y = 60,
                InputPlaceholders = new ObservableCollection<BlockIoPlaceholder>
                {
                    new DigitalInputPlaceholder("In 1"),
                    new DigitalInputPlaceholder("In 2")
                },
                OutputPlaceholder = new BooleanOutputPlaceholder()
            };

            foreach (var input in block.InputPlaceholders)
            {
                input.SetIoElement(new ConstantBooleanIoElement());
            }

            DiagramHost diagramHost = firstState.DiagramHost;
            diagramHost.Items.Add(block);
            Loaded += (sender, e) =>
                diagramHost.RefreshConnections(block.AddDiagramOutput(diagramHost, new DigitalDiagramOutput()));

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Each host sits in a scroll viewer, as in an application: the hosts size themselves to their content there,
            // scroll while an element is dragged to the edge, and the diagram draws its maximize button.
            var diagramScrollViewer = new ScrollViewer { Content = diagramHost, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
            grid.Children.Add(new ScrollViewer { Content = sequenceHost, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            grid.Children.Add(diagramScrollViewer);
            Grid.SetColumn(diagramScrollViewer, 1);
            Content = grid;
        }
    }
}
