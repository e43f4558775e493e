using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements
{
    /// <summary>
    /// Represents a digital IO element.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
    public class DigitalIoElement : BooleanIoElement
    {
    }
}
