/*
 * A numeric diagram output that declares no members of its own, so it uses all behavior inherited
 * from NumericDiagramOutput unchanged.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.Tools.Common.Localization;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs
{
    public class AnalogDiagramOutput : NumericDiagramOutput
    {
        
    }
}
