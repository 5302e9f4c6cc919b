using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// The full-screen input blocker on a child of the MobileController object: while its object
    /// is active, input is blocked.
    /// </summary>
    public class Touchable : MonoBehaviour
    {
    }
}
