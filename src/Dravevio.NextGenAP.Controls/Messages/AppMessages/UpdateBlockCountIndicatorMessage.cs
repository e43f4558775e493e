namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    // A message that is published when the number of blocks of a sequence state has changed.
    public class UpdateBlockCountIndicatorMessage
    {
        public UpdateBlockCountIndicatorMessage(string name, int count)
        {
            Name = name;
            Count = count;
        }

        public string Name { get; private set; }
        public int Count { get; private set; }
    }
}
