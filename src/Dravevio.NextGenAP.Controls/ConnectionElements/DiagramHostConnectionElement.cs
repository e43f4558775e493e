/*
 * Works out how a wire between two block IO placeholders is drawn. In print mode the wire is grey
 * and 1 pixel wide. Otherwise it uses the output side's border brush at thickness 1. When either
 * endpoint's IO element is selected, it switches to that endpoint's brush and thickness 3,
 * checking the output side first. If either end is not a BlockIoPlaceholder, the brush is null and
 * the thickness 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.ConnectionElements;

public class DiagramHostConnectionElement : BaseConnectionElement
{
    public DiagramHostConnectionElement(BaseConnectionFactory connectionFactory, BaseElement outputElement, BaseElement inputElement):base(connectionFactory, outputElement, inputElement)
    {
        
    }

    public DiagramHostConnectionElement()
    {

    }

    /// <summary>
    /// Print mode creates a new grey brush on every call. Because output selection is checked
    /// before input selection, a wire whose two endpoints are both selected takes the output border
    /// brush.
    /// </summary>
    internal override Brush? GetWireBrush()
    {
        if (this.IsPrintMode)
        {
            return new SolidColorBrush(Colors.Gray);
        }
        else
        {
            var outputElement = OutputElement as BlockIoPlaceholder;
            var inputElement = InputElement as BlockIoPlaceholder;

            if (outputElement == null || inputElement == null)
            {
                return null;
            }

            if (outputElement.IoElement != null && outputElement.IoElement.IsSelected)
            {
                return outputElement.BorderBrush;
            }

            if (inputElement.IoElement != null && inputElement.IoElement.IsSelected)
            {
                return inputElement.BorderBrush;
            }

            return outputElement.BorderBrush;
        }
    }

    /// <summary>
    /// Follows the same order as GetWireBrush, so a selected endpoint gives 3 whichever side it is
    /// on.
    /// </summary>
    internal override int GetThickness()
    {
        if (this.IsPrintMode)
        {
            return 1;
        }

        var outputElement = OutputElement as BlockIoPlaceholder;
        var inputElement = InputElement as BlockIoPlaceholder;

        if (outputElement == null || inputElement == null)
        {
            return 0;
        }

        if (outputElement.IoElement != null && outputElement.IoElement.IsSelected)
        {
            return 3;
        }

        if (inputElement.IoElement != null && inputElement.IoElement.IsSelected)
        {
            return 3;
        }

        return 1;
    }

    /// <summary>
    /// When the connection itself is selected, Path.AllPoints replaces the copied PathPoints list
    /// rather than being added to it.
    /// </summary>
    internal override IEnumerable<Point> GetPoints()
    {
        var pathPoints = Path.PathPoints.ToList();

        if (IsSelected)
        {
            pathPoints = Path.AllPoints;
        }

        return pathPoints;
    }
}
