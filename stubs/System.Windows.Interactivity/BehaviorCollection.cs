// Stand-in for the Blend SDK's System.Windows.Interactivity (not served by NuGet): the behaviors of one object.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The behaviors of one owner: adding a behavior attaches it to the owner, clearing them detaches them.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            item.Attach(_owner);
            base.InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (var behavior in this)
            {
                behavior.Detach();
            }

            base.ClearItems();
        }
    }
}
