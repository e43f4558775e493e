/*
 * Carries no data, so receivers can react to its type alone.
 */
namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    public class DiagramOutputListChangedMessage
    {
    }
}
