/*
 * Marker property attribute with no members, for tagging serialized fields.
 */
using UnityEngine;

namespace Five
{
    public sealed class LayerAttribute : PropertyAttribute
    {
    }
}
