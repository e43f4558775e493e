/*
 * A boolean diagram output that adds nothing of its own and takes all behaviour from its base.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs;
using Dravevio.NextGenAP.Core.BaseClasses;
using System.Windows;
using System.Windows.Controls;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs
{
    public class DigitalDiagramOutput : BooleanDiagramOutput
    {
    }
}
