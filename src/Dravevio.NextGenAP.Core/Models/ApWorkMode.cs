namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Work mode of the editor and of the drive's program.
    /// </summary>
    public enum ApWorkMode
    {
        Edit,
        Diagram,
        Simulation,
        ApCreateRun,
        ProgramView,
        ProgramCommandView,
        Teach,
        SingleStep,
        MultiCycle,
        Minicycle,
        Cycle,
        Step
    }
}
