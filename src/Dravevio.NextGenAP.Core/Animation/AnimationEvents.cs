namespace Dravevio.NextGenAP.Core.Animation
{
    /// <summary>
    /// Events of an element that can start an animation.
    /// </summary>
    public enum AnimationEvents
    {
        /// <summary>
        /// The element has been loaded into the visual tree.
        /// </summary>
        Loaded
    }
}
