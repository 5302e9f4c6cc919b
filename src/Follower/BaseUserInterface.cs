using System;

namespace Follower
{
    /// <summary>
    /// Base of the screens' serialized UserInterface classes. Show runs Initialize first, so a
    /// screen captures its original layout before any tween starts; subclasses add their tweens
    /// after the offset the base returns.
    /// </summary>
    [Serializable]
    public class BaseUserInterface
    {
        public float animationDuration = 0.4f;

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Returns the time offset at which the subclass's own show tweens start; the base shows
        /// nothing, so that is 0.
        /// </summary>
        public virtual float Show()
        {
            Initialize();
            return 0f;
        }

        /// <summary>
        /// Returns the duration of the base hide, which animates nothing, so subclass tweens start
        /// at once.
        /// </summary>
        public virtual float Hide()
        {
            return 0f;
        }
    }
}
