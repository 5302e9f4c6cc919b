using System;
using UnityEngine;
using UnityEngine.UI;

namespace Follower
{
    /// <summary>
    /// A full-screen panel with a dimmed background. Subclasses record the background colour
    /// and set initialized themselves; the base Initialize leaves both alone.
    /// </summary>
    [Serializable]
    public class BaseUserInterfacePanel : BaseUserInterface
    {
        public Image background;

        [HideInInspector]
        public Color originalColorBackground;

        protected bool initialized;
    }
}
