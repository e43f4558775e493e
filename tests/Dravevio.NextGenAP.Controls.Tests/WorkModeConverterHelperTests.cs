/*
 * Checks which work modes allow the edit and run tabs, and that an argument which is no work mode,
 * such as a string or null, allows neither.
 */
using Dravevio.NextGenAP.Controls.Models.Converters;
using Dravevio.NextGenAP.Core.Models;
using Xunit;

namespace Dravevio.NextGenAP.Controls.Tests
{
    public class WorkModeConverterHelperTests
    {
        [Theory]
        [InlineData(ApWorkMode.SingleStep, true)]
        [InlineData(ApWorkMode.MultiCycle, true)]
        [InlineData(ApWorkMode.Minicycle, true)]
        [InlineData(ApWorkMode.Cycle, false)]
        public void EditTabCanBeUsedOnlyInTheStepModes(ApWorkMode workMode, bool expected)
        {
            Assert.Equal(expected, WorkModeConverterHelper.EditTabCanBeUsed(workMode));
        }

        [Fact]
        public void ValueThatIsNoWorkModeUsesNoTab()
        {
            // The string "Edit" names a work mode but is not the enum value, so the tab is still
            // refused.
            Assert.False(WorkModeConverterHelper.EditTabCanBeUsed("Edit"));
            Assert.False(WorkModeConverterHelper.RunTabCanBeUsed(null));
        }

        [Fact]
        public void RunTabCanBeUsedOutsideTheStepModes()
        {
            Assert.True(WorkModeConverterHelper.RunTabCanBeUsed(ApWorkMode.Edit));
            Assert.False(WorkModeConverterHelper.RunTabCanBeUsed(ApWorkMode.SingleStep));
        }
    }
}
