/*
 * Adds a promo window to a bundle: the start and finish times are read as Unix seconds from a
 * remote-variables collection and compared with UTC now.
 */
using System;
using UnityEngine;

namespace Follower
{
    public class ShopBundleLimited : ShopBundle
    {
        private static DateTime UnixDate = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Название RemoteVar.Collections
        public string remoteVarsCollection;

        public Vector3[] particlePositions;

        public DateTime GetStartDate()
        {
            // With no collection, both dates are the default DateTime, far in the past. The bundle
            // then counts as both started and expired, so ShopController never lists it.
            if (string.IsNullOrEmpty(remoteVarsCollection)) return new DateTime ();
			var startSeconds = Five.RemoteVars.Get<long>(remoteVarsCollection, "start");
            return UnixDate.AddSeconds(startSeconds);
        }

        public DateTime GetExpiredDate()
        {
            if (string.IsNullOrEmpty(remoteVarsCollection)) return new DateTime ();
			var finishSeconds = Five.RemoteVars.Get<long>(remoteVarsCollection, "finish");
            return UnixDate.AddSeconds(finishSeconds);
        }

        public bool IsLimitedPromoStarted()
        {
            return DateTime.UtcNow >= GetStartDate();
        }

        public bool IsLimitedPromoExpired()
        {
            return DateTime.UtcNow >= GetExpiredDate();
        }

        public TimeSpan GetLimitedDuration()
        {
            // Goes negative once the finish time has passed; ShopBundleUI clamps the result to
            // zero before showing it.
            return GetExpiredDate() - DateTime.UtcNow;
        }
    }
}
