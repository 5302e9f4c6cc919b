/*
 * Polls its corners every frame and reports to MissionManager once all are hit, then stops
 * checking.
 */
using Five;
using UnityEngine;

namespace Follower
{
    public class MapCornerManager : MonoBehaviour
    {
        public MapCorner[] mapCorners;
        private bool enabledManager;
        // Start is called before the first frame update
        void Start()
        {
            enabledManager = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (!enabledManager)
            {
                return;
            }
            foreach (var item in mapCorners)
            {
                if (!item.isHitByPlayer)
                {
                    // Any corner not yet hit ends this frame's check; with an empty array the
                    // report fires on the first frame.
                    return;
                }
            }

            SceneSingleton<MissionManager>.Instance.PlayerReachAllMapCorners();
            enabledManager = false;
        }
    }
}
