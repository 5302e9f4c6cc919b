/*
 * Base for event behaviours: an event id plus an activity flag that derived classes set.
 */
using UnityEngine;

namespace Follower
{
    public class EventBase : MonoBehaviour
    {
        public string eventId;

        protected bool isActive;
    }
}
