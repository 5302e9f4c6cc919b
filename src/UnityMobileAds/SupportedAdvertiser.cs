/*
 * Enums name ad networks and target platforms, giving the platforms fixed integer values.
 */
using System;

namespace UnityMobileAds {
/// <summary>
/// Supported advertisers.
/// </summary>
[Serializable]
public enum SupportedAdvertisers {
  Admob,
  Vungle,
  Chartboost
}

public enum SupportedPlatforms{
  Android = 0,
  iOS = 1
}
}
