/*
 * Shows one body skin as a shop tile and buys or equips it on click. Init reads the skin's price,
 * sprite and saved state and shows the matching panel. OnClick changes the saved state through
 * Skins and then raises onClick for listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Follower
{
    public class SkinsBodyItem : MonoBehaviour
    {
        public string id;

        public TextMeshProUGUI textPrice;

        public Image iconItem;

        public GameObject panelUnlocked;
        public GameObject panelLocked;
        public GameObject panelEquipped;

        public UnityEvent onClick;

        public void Init(string id)
        {
            this.id = id;

            SkinsBody body = Skins.GetBody(id);

            textPrice.text = body.price.ToString();
            iconItem.sprite = body.LoadBodySprite();

            // Equipped takes priority over Unlocked, which takes priority over Locked.
            SkinsController.State state = SkinsController.State.Locked;
            if (Skins.IsBodyEquipped(body.id))
            {
                state = SkinsController.State.Equipped;
            }
            else if (Skins.IsBodyUnlocked(body.id))
            {
                state = SkinsController.State.Unlocked;
            }
            ChangeState(state);
        }

        public void ChangeState(SkinsController.State state)
        {
            // Exactly one of the three panels is active for any state.
            panelUnlocked.SetActive(state == SkinsController.State.Unlocked);
            panelLocked.SetActive(state == SkinsController.State.Locked);
            panelEquipped.SetActive(state == SkinsController.State.Equipped);
        }

        public void OnClick()
        {
            SkinsBody body = Skins.GetBody(id);

            // An equipped skin, or a locked one the player cannot afford, changes nothing, yet
            // onClick still fires. With every body priced 0, any balance of at least 0 unlocks.
            if (Skins.IsBodyUnlocked(id) && !Skins.IsBodyEquipped(id))
            {
                Skins.EquipBody(id);
            }
            else if (!Skins.IsBodyUnlocked(id) && UserData.Coins >= body.price)
            {
                UserData.AddCoins(-body.price);
                Skins.UnlockBody(id);
                Skins.EquipBody(id);
            }

            onClick.Invoke();
        }
    }
}
