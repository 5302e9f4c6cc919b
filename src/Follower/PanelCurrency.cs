/*
 * Base for counter panels: holds the pending amount, an icon and the last value shown, while
 * subclasses supply the current value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Follower
{
	public class PanelCurrency : MonoBehaviour
	{
		[HideInInspector]
		public long valueToBeAdded;

		[HideInInspector]
		public Image image;
		[HideInInspector]
		public long lastValue = -1;

		protected virtual long GetCurrentValue() { return 0; }
	}
}
