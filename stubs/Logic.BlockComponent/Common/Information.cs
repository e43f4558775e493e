// Stand-in for the maker's Logic.BlockComponent (which can't be had): the labels and help texts of the blocks' inputs.
namespace Logic.BlockComponent.Common
{
    /// <summary>
    /// Labels and help texts of the inputs of the blocks.
    /// </summary>
    public static class Information
    {
        public static string DigitalInputLabel => "Digital input";

        public static string DigitalInputHelpText => "A boolean value: a constant, a parameter bit or a digital input of the drive.";

        public static string NumericInputLabel => "Numeric input";

        public static string NumericInputHelpText => "A number: a constant, a parameter or an analog input of the drive.";

        public static string TimeInputLabel => "Time";

        public static string TimeInputHelpText => "A time in milliseconds.";

        public static string IncreaseInputLabel => "Increase";

        public static string IncreaseInputHelpText => "The value is increased while this input is true.";

        public static string DecreaseInputLabel => "Decrease";

        public static string DecreaseInputHelpText => "The value is decreased while this input is true.";
    }
}
