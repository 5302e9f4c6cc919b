/*
 * Drives a cosmetics selection screen. It loads the cosmetic, circle and face catalogues, drops
 * hidden entries the player has not unlocked, and splits cosmetics into free and premium lists.
 * The player can then browse, buy, rate for, watch ads for, or equip items across three type tabs
 * (0 cosmetics, 1 circles, 2 faces). Start hides every element, builds one reusable intro DOTween
 * sequence, waits for it and then shows the equipped item; Back plays that same sequence backwards
 * before leaving the scene. Browsing state lives in typeIndex, selectedCosmeticData, circleIndex
 * and faceIndex, and UpdateCosmetic reads those indices, so callers move an index before asking
 * UpdateCosmetic to redraw.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using Five;

namespace Follower {
    public class CosmeticsController : MonoBehaviour {

        /// <summary>
        /// Tab images indexed by typeIndex. Their count also caps the clamped tab index, and each
        /// image needs a RectTransform and a CanvasGroup, which Start fetches.
        /// </summary>
        public Image[] buttonTypes;
        /// <summary>
        /// Tints swapped between the chosen and the other tabs, and between the free and premium
        /// buttons.
        /// </summary>
        public Color activeButtonColor, inactiveButtonColor;

        /// <summary>
        /// Parallel to buttonTypes and filled in Start, so the intro loop can scale and fade tab i
        /// through the same index.
        /// </summary>
        private RectTransform[] rectButtonTypes;
        private CanvasGroup[] canvasGroupButtonTypes;

        /// <summary>
        /// The visible catalogue left after Initialize removes hidden locked entries; the free and
        /// premium lists below are drawn from it.
        /// </summary>
        private List<CosmeticsItem> allCosmetics;
        private List<FaceItems> allFaces;
        private List<CircleItems> allCircles;
        private List<CosmeticsItem> allCosmeticsFree;
        private List<CosmeticsItem> allCosmeticsPremium;

        /// <summary>
        /// typeIndex picks the tab (0 cosmetics, 1 circles, 2 faces); circleIndex and faceIndex are
        /// positions in allCircles and allFaces that UpdateCosmetic and the buy and equip methods
        /// read.
        /// </summary>
        private int typeIndex, cosmeticIndex, faceIndex, circleIndex;

        /// <summary>
        /// Height above the rest position from which each preview mesh drops back in
        /// AnimatePlayers.
        /// </summary>
        private float playerAnimationYOffset = 0.5f;
        /// <summary>
        /// These four lists are parallel to playerMeshes: entry i holds mesh i's idle component,
        /// its saved idle settings, its rest position and its rest scale, all captured in Start.
        /// </summary>
        private List<FollowerIdleAnimationComponent> allPlayerIdleComponent;
        private List<IdleData> originalIdleComponentValues;
        private List<Vector3> allPlayerOriginalPos;
        private List<Vector3> allPlayerOriginalScale;

        public PlayerMeshUpdater[] playerMeshes;
        public PlayerFaceUpdater[] playerFaces;
        public PlayerRadiusDrawer playerCircleRadius;

        public CanvasGroup overlay;
        public RectTransform buttonBack;
        public CanvasGroup canvasGroupButtonBack;

        public RectTransform panelCoins;
        public CanvasGroup canvasGroupPanelCoins;

        public RectTransform buttonPreviousCosmetic;
        public CanvasGroup canvasGroupPreviousCosmetic;

        public RectTransform buttonNextCosmetic;
        public CanvasGroup canvasGroupNextCosmetic;

        public RectTransform panelBubble;
        public CanvasGroup canvasGroupBubble;
        public RectTransform panelBubbleMission;
        public RectTransform panelBubbleBuy;

        public RectTransform buttonBuy;
        public CanvasGroup canvasGroupButtonBuy;

        public RectTransform buttonSelect;
        public CanvasGroup canvasGroupButtonSelect;

        public RectTransform buttonRate;
        public CanvasGroup canvasGroupButtonRate;

        public RectTransform buttonEquip;
        public CanvasGroup canvasGroupButtonEquip;

        public RectTransform buttonWatchAd;
        public CanvasGroup canvasGroupButtonWatchAd;

        public RectTransform panelFreePremium;

        public Image imageButtonCosmeticFree;
        public RectTransform buttonCosmeticFree;
        public CanvasGroup canvasGroupCosmeticFree;

        public Image imageButtonCosmeticPremium;
        public RectTransform buttonCosmeticPremium;
        public CanvasGroup canvasGroupCosmeticPremium;

        public RawImage icon;
        public GameObject iconNew;
        public TextMeshProUGUI textPrice;
        public TextMeshProUGUI textMission;
        public TextMeshProUGUI textPercentage;
        public Slider sliderPercentage;

        /// <summary>
        /// Snapshot of one idle component's timers and jump power, copied back when its mesh
        /// finishes landing.
        /// </summary>
        private struct IdleData {
            public float minTimer;
            public float maxTimer;
            public float power;
        }

        /// <summary>
        /// Reloads the catalogues from Cosmetics, filters them and splits them by rarity. Start and
        /// the receipt handler both call it, and it builds new free and premium lists each time, so
        /// a second call does not stack entries onto old ones.
        /// </summary>
        private void Initialize() {
            allCosmetics = Cosmetics.GetAllCosmetics();
            allFaces = Cosmetics.GetAllFaces();
            allCircles = Cosmetics.GetAllCircles();

            //Remove hidden cosmeters that are lock from the list to show
            for (int i = 0; i < allCosmetics.Count;) {
                var data = allCosmetics[i];
                if (data.isLockHidden && data.isUnlocked() == false) {
                    allCosmetics.RemoveAt(i);
                    continue;
                }

                // The index advances only when the item stays, because RemoveAt shifts the
                // following item into slot i. With [A, B] where A is hidden and locked, A is
                // removed and B is then checked at index 0.
                i++;
            }
            for (int i = 0; i < allCircles.Count;) {
                var data = allCircles[i];
                if (data.isLockHidden && data.isUnlocked() == false) {
                    allCircles.RemoveAt(i);
                    continue;
                }

                i++;
            }
            for (int i = 0; i < allFaces.Count;) {
                var data = allFaces[i];
                if (data.isLockHidden && data.isUnlocked() == false) {
                    allFaces.RemoveAt(i);
                    continue;
                }

                i++;
            }

            // Capacity is the full count as an upper bound. Items whose rarity is neither Free nor
            // Premium go into neither list and cannot be reached from the cosmetics tab.
            allCosmeticsFree = new List<CosmeticsItem>(allCosmetics.Count);
            allCosmeticsPremium = new List<CosmeticsItem>(allCosmetics.Count);

            for (int i = 0; i < allCosmetics.Count; i++) {
                var cos = allCosmetics[i];

                if (cos.rarityType == CosmeticsBase.RarityType.Free) {
                    allCosmeticsFree.Add(cos);
                    continue;
                }

                if (cos.rarityType == CosmeticsBase.RarityType.Premium) {
                    allCosmeticsPremium.Add(cos);
                    continue;
                }
            }
        }

        /// <summary>
        /// Subscribed in Start to the receipt event. The catalogues are rebuilt and the selection
        /// is found again from the equipped ids, and only then are the preview, panels, badge and
        /// free/premium buttons redrawn from that selection.
        /// </summary>
        private void OnIAPPurchased() {
            Initialize();
            ResetAllCosmetics();
            UpdateUITypes();

            AnimatePlayers();
            UpdatePlayerMesh(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);
            UpdateCosmetic(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);

            UpdateIconNew(selectedCosmeticData.selectedList[selectedCosmeticData.index].isNewAndNotEquipped(), false);

            UpdatePanelFreePremium(force: false);
        }

        /// <summary>
        /// Records whether OnWatchFreeCoin has been assigned on the current shop instance; Update
        /// clears it when the shop disappears, so a later shop instance is hooked again.
        /// </summary>
        private bool addListenerToShopFreeCoin;

        /// <summary>
        /// Runs as a coroutine. Input stays disabled from the first frame until the intro has
        /// completed and the equipped item is shown. Initialize and ResetAllCosmetics run before
        /// any UI work because UpdatePanelFreePremium further down reads selectedCosmeticData.
        /// </summary>
        IEnumerator Start() {
            // force true gives the badge tween a zero duration, so the badge is hidden at once.
            UpdateIconNew(false, true);
            //Disable input
            Five.Singleton<MobileGame.MobileController>.Instance.DisableInput();
            // OnDestroy removes this same handler, so the singleton stops calling into this screen
            // once it is destroyed.
            Five.Singleton<AppController>.Instance.OnReceiptValidatedExceptCoin += OnIAPPurchased;

            Initialize();
            ResetAllCosmetics();
            UpdateUITypes();

            //Initially hide cosmeticsController stuff
            overlay.alpha = 0;
            // Buttons the intro sequence never tweens, such as select, rate, buy, equip and
            // watch-ad, stay at zero here until UpdateCosmetic grows the one that fits the item.
            buttonBack.transform.localScale = Vector3.zero;
            canvasGroupButtonBack.alpha = 0;
            panelCoins.transform.localScale = Vector3.zero;
            canvasGroupPanelCoins.alpha = 0;
            buttonPreviousCosmetic.transform.localScale = Vector3.zero;
            canvasGroupPreviousCosmetic.alpha = 0;
            buttonNextCosmetic.transform.localScale = Vector3.zero;
            canvasGroupNextCosmetic.alpha = 0;
            panelBubble.transform.localScale = Vector3.zero;
            canvasGroupBubble.alpha = 0;
            buttonSelect.transform.localScale = Vector3.zero;
            canvasGroupButtonSelect.alpha = 0;
            buttonRate.transform.localScale = Vector3.zero;
            canvasGroupButtonRate.alpha = 0;
            buttonBuy.transform.localScale = Vector3.zero;
            canvasGroupButtonBuy.alpha = 0;
            buttonEquip.transform.localScale = Vector3.zero;
            canvasGroupButtonEquip.alpha = 0;
            buttonWatchAd.transform.localScale = Vector3.zero;
            canvasGroupButtonWatchAd.alpha = 0;
            buttonCosmeticFree.transform.localScale = Vector3.zero;
            canvasGroupCosmeticFree.alpha = 0;
            buttonCosmeticPremium.transform.localScale = Vector3.zero;
            canvasGroupCosmeticPremium.alpha = 0;

            //Initially hide buttons type
            rectButtonTypes = new RectTransform[buttonTypes.Length];
            canvasGroupButtonTypes = new CanvasGroup[buttonTypes.Length];

            for (int i = 0; i < buttonTypes.Length; i++) {
                var button = buttonTypes[i];
                rectButtonTypes[i] = button.GetComponent<RectTransform>();
                canvasGroupButtonTypes[i] = button.GetComponent<CanvasGroup>();
                rectButtonTypes[i].transform.localScale = Vector3.zero;
                canvasGroupButtonTypes[i].alpha = 0;
            }

            //Reset player circle radius value to 0 and save the original radius
            var originalRadius = playerCircleRadius.radius;
            // The value captured just above becomes the tween target at 0.65 s, so the circle
            // grows from 0 back to its configured radius.
            playerCircleRadius.radius = 0;

            //Fill player mesh info
            allPlayerIdleComponent = new List<FollowerIdleAnimationComponent>(playerMeshes.Length);
            originalIdleComponentValues = new List<IdleData>(playerMeshes.Length);

            allPlayerOriginalPos = new List<Vector3>(playerMeshes.Length);
            allPlayerOriginalScale = new List<Vector3>(playerMeshes.Length);

            for (int i = 0; i < playerMeshes.Length; i++) {
                var mesh = playerMeshes[i];

                //Get player idle component to shake player
                var idleComponent = playerMeshes[i].GetComponentInParent<FollowerIdleAnimationComponent>();
                // Saved before anything changes them; AnimatePlayers copies these values back each
                // time a mesh lands.
                originalIdleComponentValues.Add(new IdleData {
                    minTimer = idleComponent.minAnimationTimer,
                    maxTimer = idleComponent.maxAnimationTimer,
                    power = idleComponent.jumpPower
                });

                // Idle motion stays off while the mesh is hidden and is turned back on only in the
                // landing callback of AnimatePlayers.
                idleComponent.systemEnabled = false;
                allPlayerIdleComponent.Add(idleComponent);

                //Fill the player current and original position
                allPlayerOriginalPos.Add(mesh.transform.localPosition);
                allPlayerOriginalScale.Add(mesh.transform.localScale);

                // Scale is zeroed only after the original scale has been recorded, because
                // AnimatePlayers later restores the mesh to that recorded value.
                mesh.transform.localScale = Vector3.zero;
            }

            // Built once and not auto-killed, so Back can call SmoothRewind on it to play the
            // intro in reverse; OnDestroy kills it explicitly.
            animationSequence = DOTween.Sequence();
            animationSequence.SetAutoKill(false);

            //Overlay
            animationSequence.Insert(0, overlay.DOFade(1, 0.25f));

            //Back button
            animationSequence.Insert(0.25f, buttonBack.DOScale(1, 0.25f).SetEase(Ease.OutBack));
            // Join starts the fade together with the tween inserted just before it. The back,
            // coins, previous and next elements start 0.05 s apart, at 0.25, 0.3, 0.35 and 0.4 s,
            // and each lasts 0.25 s.
            animationSequence.Join(canvasGroupButtonBack.DOFade(1, 0.25f));

            //Coins
            animationSequence.Insert(0.3f, panelCoins.DOScale(1, 0.25f).SetEase(Ease.OutBack));
            animationSequence.Join(canvasGroupPanelCoins.DOFade(1, 0.25f));

            //Previous button cosmetic
            animationSequence.Insert(0.35f, buttonPreviousCosmetic.DOScale(1, 0.25f).SetEase(Ease.OutBack));
            animationSequence.Join(canvasGroupPreviousCosmetic.DOFade(1, 0.25f));

            //Next button cosmetic
            animationSequence.Insert(0.4f, buttonNextCosmetic.DOScale(1, 0.25f).SetEase(Ease.OutBack));
            animationSequence.Join(canvasGroupNextCosmetic.DOFade(1, 0.25f));

            //Type buttons
            for (int i = 0; i < buttonTypes.Length; i++) {
                // Tabs start 0.03 s apart from 0.6 s. With three tabs they start at 0.6, 0.63 and
                // 0.66 s, and the last one ends at 0.91 s.
                animationSequence.Insert(0.6f + (i * 0.03f), rectButtonTypes[i].DOScale(1, 0.25f).SetEase(Ease.OutBack));
                animationSequence.Join(canvasGroupButtonTypes[i].DOFade(1, 0.25f));
            }

            //Animate circle radius
            animationSequence.Insert(0.65f, DOTween.To(() => playerCircleRadius.radius, x => playerCircleRadius.radius = x, originalRadius, 0.25f).SetEase(Ease.OutBack));

            // Builds its own sequence outside animationSequence, so Back does not rewind it. The
            // 0.5 s delay brings the free and premium buttons in during the intro.
            UpdatePanelFreePremium(force: false, delay: 0.5f);
            //Wait until animation finish
            yield return animationSequence.WaitForCompletion();

            //Select cosmetic
            string id = SecurePrefs.GetString("user_equipped_cosmetic");

            //Cosmetic is circle or face?
            if (typeIndex == 1) {
                id = SecurePrefs.GetString("user_equipped_circle");
            }
            else if (typeIndex == 2) {
                id = SecurePrefs.GetString("user_equipped_face");
            }
            UpdateCosmetic(id);

            // Drops the meshes back in; each one's idle motion resumes when it lands.
            AnimatePlayers();

            //Enable input
            Five.Singleton<MobileGame.MobileController>.Instance.EnableInput();
            yield break;
        }

        /// <summary>
        /// Releases the reusable sequence, which is not auto-killed, and unsubscribes from the
        /// receipt event added in Start.
        /// </summary>
        void OnDestroy() {
            animationSequence.Kill();
            Five.Singleton<AppController>.Instance.OnReceiptValidatedExceptCoin -= OnIAPPurchased;
        }

        /// <summary>
        /// Reads the three equipped ids, applies them to the preview, and points
        /// selectedCosmeticData, faceIndex and circleIndex at them. If an id matches no entry, the
        /// previous selection or index stays in place.
        /// </summary>
        void ResetAllCosmetics() {
            //Get previous cosmetic
            string cosmeticID = SecurePrefs.GetString("user_equipped_cosmetic");
            string faceID = SecurePrefs.GetString("user_equipped_face");
            string circleID = SecurePrefs.GetString("user_equipped_circle");

            // Each Update call checks the id's category first, so an id of another category leaves
            // that part of the preview unchanged.
            UpdatePlayerMesh(cosmeticID);
            UpdatePlayerFace(faceID);
            UpdatePlayerCircle(circleID);

            //Select correct cosmetic in cosmetic
            bool notInFreeList = true;

            for (int i = 0; i < allCosmeticsFree.Count; i++) {
                var cos = allCosmeticsFree[i];
                if (cos.id == cosmeticID) {
                    notInFreeList = false;
                    selectedCosmeticData = new SelectedCosmeticData {
                        type = CosmeticsBase.RarityType.Free,
                            selectedList = allCosmeticsFree,
                            index = i
                    };
                    break;
                }
            }

            if (notInFreeList) {
                for (int i = 0; i < allCosmeticsPremium.Count; i++) {
                    var cos = allCosmeticsPremium[i];
                    if (cos.id == cosmeticID) {
                        selectedCosmeticData = new SelectedCosmeticData {
                            type = CosmeticsBase.RarityType.Premium,
                                selectedList = allCosmeticsPremium,
                                index = i
                        };
                    }
                }
            }

            //Select correct cosmetic in face
            for (int i = 0; i < allFaces.Count; i++) {
                var face = allFaces[i];
                if (face.id == faceID) {
                    faceIndex = i;
                    break;
                }
            }

            //Select correct cosmetic in circle
            for (int i = 0; i < allCircles.Count; i++) {
                var circle = allCircles[i];
                if (circle.id == circleID) {
                    circleIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Applies the id to every preview mesh, and does nothing unless Cosmetics classifies it as
        /// a body cosmetic.
        /// </summary>
        void UpdatePlayerMesh(string id) {
            //Add if is cosmetic
            if (Cosmetics.GetType(id) != Cosmetics.CosmeticType.Cosmetics) {
                return;
            }

            for (int i = 0; i < playerMeshes.Length; i++) {
                playerMeshes[i].UpdateMesh(id);
            }
        }

        /// <summary>
        /// Recolors the single shared radius drawer; ids that are not circles are ignored.
        /// </summary>
        void UpdatePlayerCircle(string id) {
            if (Cosmetics.GetType(id) != Cosmetics.CosmeticType.Circle) {
                return;
            }

            playerCircleRadius.UpdateColor(id);
        }

        /// <summary>
        /// Applies a face id to every face updater; ids of any other category are ignored.
        /// </summary>
        void UpdatePlayerFace(string id) {
            if (Cosmetics.GetType(id) != Cosmetics.CosmeticType.Faces) {
                return;
            }

            for (int i = 0; i < playerFaces.Length; i++) {
                playerFaces[i].UpdateFace(id);
            }
        }

        /// <summary>
        /// Which list the cosmetics tab browses and the position in it. index always refers into
        /// selectedList, so the code sets both whenever it switches lists.
        /// </summary>
        struct SelectedCosmeticData {
            public CosmeticsBase.RarityType type;
            public List<CosmeticsItem> selectedList;
            public int index;
        }

        /// <summary>
        /// Shared by browsing, buying, equipping and redrawing. ResetAllCosmetics first sets it
        /// from the equipped cosmetic id.
        /// </summary>
        SelectedCosmeticData selectedCosmeticData;

        /// <summary>
        /// Called by a tab button. The clamped value becomes typeIndex; for example, 5 with three
        /// tabs becomes 2. It then repaints the tab colors, syncs the selection to the equipped
        /// items, shows the equipped id for the requested tab and shows or hides the free/premium
        /// buttons.
        /// </summary>
        public void ChangeCosmeticType(int index) {
            typeIndex = Mathf.Clamp(index, 0, buttonTypes.Length - 1);
            UpdateUITypes();
            ResetAllCosmetics();

            //Update type
            string id = SecurePrefs.GetString("user_equipped_cosmetic");

            //Cosmetic is circle or face?
            if (index == 1) {
                id = SecurePrefs.GetString("user_equipped_circle");
            }
            else if (index == 2) {
                id = SecurePrefs.GetString("user_equipped_face");
            }
            UpdateCosmetic(id);

            UpdatePanelFreePremium(force: false);
        }

        /// <summary>
        /// Kills any running tween on the badge first, so a show and a hide cannot run against each
        /// other. Showing resets the scale to zero so the badge always grows from nothing, and
        /// force makes the tween instant.
        /// </summary>
        void UpdateIconNew(bool show, bool force) {
            iconNew.transform.DOKill();

            float duration = !force ? 0.1f : 0;

            if (show) {
                iconNew.transform.localScale = Vector3.zero;
                iconNew.transform.DOScale(1, duration).SetEase(Ease.OutBack);
            }
            else {
                iconNew.transform.DOScale(0, duration).SetEase(Ease.InBack);
            }

        }

        /// <summary>
        /// Opens the rating flow, then redraws the current item of the active tab through
        /// UpdateCosmetic; the item itself decides whether it now reports as unlocked.
        /// </summary>
        public void OnClickRateToUnlock() {
            RateConfig.staticScript.rateGame();

            CosmeticsBase cosmeticsBase = null;
            if (typeIndex == 0) {
                cosmeticsBase = selectedCosmeticData.selectedList[selectedCosmeticData.index];
            }
            else if (typeIndex == 1) {
                cosmeticsBase = allCircles[circleIndex];
            }
            else if (typeIndex == 2) {
                cosmeticsBase = allFaces[faceIndex];
            }
            else {
                return;
            }

            UpdateCosmetic(cosmeticsBase.id);

        }
        /// <summary>
        /// Switches the cosmetics tab to the free list, and does nothing if the current item is
        /// already free. It lands on the equipped cosmetic when that one is free, and otherwise on
        /// the first free item.
        /// </summary>
        public void OnClickCosmeticFree() {
            if (selectedCosmeticData.selectedList[selectedCosmeticData.index].rarityType == CosmeticsBase.RarityType.Free) {
                return;
            }

            string cosmeticID = SecurePrefs.GetString("user_equipped_cosmetic");
            bool found = false;

            for (int i = 0; i < allCosmeticsFree.Count; i++) {
                var cos = allCosmeticsFree[i];
                if (cos.id == cosmeticID) {
                    found = true;
                    selectedCosmeticData = new SelectedCosmeticData {
                        type = CosmeticsBase.RarityType.Free,
                            selectedList = allCosmeticsFree,
                            index = i
                    };
                    break;
                }
            }

            if (!found) {
                selectedCosmeticData = new SelectedCosmeticData {
                    type = CosmeticsBase.RarityType.Free,
                        selectedList = allCosmeticsFree,
                        index = 0
                };
            }

            // Redraw order shared with browsing: drop-in animation, mesh swap, action panel, new
            // badge, then the free/premium tints.
            AnimatePlayers();
            UpdatePlayerMesh(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);
            UpdateCosmetic(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);

            UpdateIconNew(selectedCosmeticData.selectedList[selectedCosmeticData.index].isNewAndNotEquipped(), false);

            UpdatePanelFreePremium(force: false);
        }

        /// <summary>
        /// Mirror of OnClickCosmeticFree for the premium list. It lands on the equipped cosmetic if
        /// it is premium, and otherwise on index 0.
        /// </summary>
        public void OnClickCosmeticPremium() {
            if (selectedCosmeticData.selectedList[selectedCosmeticData.index].rarityType == CosmeticsBase.RarityType.Premium) {
                return;
            }

            string cosmeticID = SecurePrefs.GetString("user_equipped_cosmetic");
            bool found = false;

            for (int i = 0; i < allCosmeticsPremium.Count; i++) {
                var cos = allCosmeticsPremium[i];
                if (cos.id == cosmeticID) {
                    found = true;
                    selectedCosmeticData = new SelectedCosmeticData {
                        type = CosmeticsBase.RarityType.Premium,
                            selectedList = allCosmeticsPremium,
                            index = i
                    };
                    break;
                }
            }

            if (!found) {
                selectedCosmeticData = new SelectedCosmeticData {
                    type = CosmeticsBase.RarityType.Premium,
                        selectedList = allCosmeticsPremium,
                        index = 0
                };
            }

            AnimatePlayers();
            UpdatePlayerMesh(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);
            UpdateCosmetic(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);

            UpdateIconNew(selectedCosmeticData.selectedList[selectedCosmeticData.index].isNewAndNotEquipped(), false);
            UpdatePanelFreePremium(force: false);
        }

        /// <summary>
        /// Advances within the active tab and wraps around; with four items, index 3 goes to 0.
        /// Only body cosmetics replay the drop-in animation, while circles and faces swap in place.
        /// </summary>
        public void NextCosmetic() {
                //Cosmetic
            if (typeIndex == 0) {
                selectedCosmeticData.index += 1;

                if (selectedCosmeticData.index >= selectedCosmeticData.selectedList.Count) {
                    selectedCosmeticData.index = 0;
                }

                AnimatePlayers();
                UpdatePlayerMesh(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);
                UpdateCosmetic(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);

                UpdateIconNew(selectedCosmeticData.selectedList[selectedCosmeticData.index].isNewAndNotEquipped(), false);
            }
            //Circle
            else if (typeIndex == 1) {
                circleIndex += 1;

                if (circleIndex >= allCircles.Count) {
                    circleIndex = 0;
                }

                UpdatePlayerCircle(allCircles[circleIndex].id);
                UpdateCosmetic(allCircles[circleIndex].id);
                UpdateIconNew(allCircles[circleIndex].isNewAndNotEquipped(), false);
            }
            //Face
            else if (typeIndex == 2) {
                faceIndex += 1;

                if (faceIndex >= allFaces.Count) {
                    faceIndex = 0;
                }

                UpdatePlayerFace(allFaces[faceIndex].id);
                UpdateCosmetic(allFaces[faceIndex].id);
                UpdateIconNew(allFaces[faceIndex].isNewAndNotEquipped(), false);
            }
        }

        /// <summary>
        /// Steps back and wraps to the last entry; with four items, index 0 goes to 3. Cosmetic
        /// browsing stays inside the current free or premium list, and the free/premium buttons
        /// switch between lists.
        /// </summary>
        public void PreviousCosmetic() {
            //Cosmetic
            if (typeIndex == 0) {
                selectedCosmeticData.index -= 1;

                if (selectedCosmeticData.index < 0) {
                    selectedCosmeticData.index = selectedCosmeticData.selectedList.Count - 1;
                }

                AnimatePlayers();
                UpdatePlayerMesh(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);
                UpdateCosmetic(selectedCosmeticData.selectedList[selectedCosmeticData.index].id);

                UpdateIconNew(selectedCosmeticData.selectedList[selectedCosmeticData.index].isNewAndNotEquipped(), false);
            }
            //Circle
            else if (typeIndex == 1) {
                circleIndex -= 1;

                if (circleIndex < 0) {
                    circleIndex = allCircles.Count - 1;
                }
                UpdatePlayerCircle(allCircles[circleIndex].id);
                UpdateCosmetic(allCircles[circleIndex].id);

                UpdateIconNew(allCircles[circleIndex].isNewAndNotEquipped(), false);
            }
            //Face
            else if (typeIndex == 2) {
                faceIndex -= 1;

                if (faceIndex < 0) {
                    faceIndex = allFaces.Count - 1;
                }

                UpdatePlayerFace(allFaces[faceIndex].id);
                UpdateCosmetic(allFaces[faceIndex].id);
                UpdateIconNew(allFaces[faceIndex].isNewAndNotEquipped(), false);
            }
        }


        /// <summary>
        /// On the cosmetics tab, tints the free and premium buttons by the selected item's rarity
        /// and grows them in; on other tabs, shrinks them out. Running tweens are killed first, so
        /// a new call starts from the current scale. force gives zero duration, and delay offsets
        /// both buttons with the second 0.03 s later; with a delay of 0.5, free starts at 0.5 s and
        /// premium at 0.53 s.
        /// </summary>
        void UpdatePanelFreePremium(bool force, float delay = 0) {
            float duration = !force ? 0.25f : 0;
            //Cosmetic panel free/premiun
            if (typeIndex == 0) {
                var selectedData = selectedCosmeticData.selectedList[selectedCosmeticData.index];
                if (selectedData.rarityType == CosmeticsBase.RarityType.Free) {
                    imageButtonCosmeticFree.color = activeButtonColor;
                    imageButtonCosmeticPremium.color = inactiveButtonColor;

                } else if (selectedData.rarityType == CosmeticsBase.RarityType.Premium) {
                    imageButtonCosmeticFree.color = inactiveButtonColor;
                    imageButtonCosmeticPremium.color = activeButtonColor;
                }

                buttonCosmeticFree.transform.DOKill();
                canvasGroupCosmeticFree.DOKill();
                buttonCosmeticPremium.transform.DOKill();
                canvasGroupCosmeticPremium.DOKill();

                Sequence sequence = DOTween.Sequence();
                sequence.Insert(delay, buttonCosmeticFree.DOScale(1, duration).SetEase(Ease.OutBack));
                sequence.Join(canvasGroupCosmeticFree.DOFade(1, duration));

                sequence.Insert(0.03f + delay, buttonCosmeticPremium.DOScale(1, duration).SetEase(Ease.OutBack));
                sequence.Join(canvasGroupCosmeticPremium.DOFade(1, duration));

            } else {
                buttonCosmeticFree.transform.DOKill();
                canvasGroupCosmeticFree.DOKill();
                buttonCosmeticPremium.transform.DOKill();
                canvasGroupCosmeticPremium.DOKill();

                //Hide UI if is circle or face to make this easier
                Sequence sequence = DOTween.Sequence();
                // Hiding runs in the reverse order of showing: premium first, then free.
                sequence.Insert(delay, buttonCosmeticPremium.DOScale(0, duration).SetEase(Ease.InBack));
                sequence.Join(canvasGroupCosmeticPremium.DOFade(0, duration));

                sequence.Insert(0.03f + delay, buttonCosmeticFree.DOScale(0, duration).SetEase(Ease.InBack));
                sequence.Join(canvasGroupCosmeticFree.DOFade(0, duration));
            }
        }

        /// <summary>
        /// Paints the tab at typeIndex with the active color and every other tab with the inactive
        /// color; it only reads typeIndex.
        /// </summary>
        void UpdateUITypes() {
            for (int i = 0; i < buttonTypes.Length; i++) {
                if (i == typeIndex) {
                    buttonTypes[i].color = activeButtonColor;
                } else {
                    buttonTypes[i].color = inactiveButtonColor;
                }
            }
        }

        /// <summary>
        /// Replays the drop-in for every preview mesh. It pauses idle motion, puts the mesh
        /// playerAnimationYOffset above its rest spot at its original scale, and moves it down over
        /// 0.25 s. On landing, the saved idle settings are copied back and idle motion resumes;
        /// with the offset of 0.5, a mesh resting at y 0 starts at y 0.5.
        /// </summary>
        void AnimatePlayers() {
            for (int i = 0; i < playerMeshes.Length; i++) {
                var mesh = playerMeshes[i];

                // Completing with callbacks finishes an earlier drop, so its landing callback
                // still runs before this drop begins.
                mesh.transform.DOComplete(true);
                allPlayerIdleComponent[i].systemEnabled = false;
                mesh.transform.localPosition = allPlayerOriginalPos[i] + (Vector3.up * playerAnimationYOffset);
                mesh.transform.localScale = Vector3.zero;

                // The for variable i is shared across iterations, so the callback captures this
                // copy; capturing i would read its value after the loop has ended.
                int meshIndex = i;
                mesh.transform.localScale = allPlayerOriginalScale[i];

                mesh.transform.DOLocalMove(allPlayerOriginalPos[i], 0.25f, false).OnComplete(() => {
                    var idleComponent = allPlayerIdleComponent[meshIndex];

                    var original = originalIdleComponentValues[meshIndex];
                    idleComponent.minAnimationTimer = original.minTimer;
                    idleComponent.maxAnimationTimer = original.maxTimer;
                    idleComponent.jumpPower = original.power;
                    idleComponent.systemEnabled = true;
                });

            }
        }

        /// <summary>
        /// Redraws the action area for the item the current indices point at. The id only picks the
        /// category and the equipped key to compare with, so that category's index must already
        /// point at the item. Every action button and the bubble are hidden first. Then it shows
        /// select when the item is unlocked but not equipped, equip when it is equipped, or the
        /// bubble when it is locked.
        /// </summary>
        void UpdateCosmetic(string id) {
            Cosmetics.CosmeticType type = Cosmetics.GetType(id);
            CosmeticsBase data = null;

            string prefID = string.Empty;
            if (type == Cosmetics.CosmeticType.Cosmetics) {
                data = selectedCosmeticData.selectedList[selectedCosmeticData.index];
                prefID = SecurePrefs.GetString("user_equipped_cosmetic");
            } else if (type == Cosmetics.CosmeticType.Circle) {
                data = allCircles[circleIndex];
                prefID = SecurePrefs.GetString("user_equipped_circle");
            } else if (type == Cosmetics.CosmeticType.Faces) {
                data = allFaces[faceIndex];
                prefID = SecurePrefs.GetString("user_equipped_face");
            } else {
                return;
            }

            // Reset to white on each call; the mission, rate and ad branches darken the icon to
            // black for items still locked behind them.
            icon.color = Color.white;

            // Kills pending show tweens, so a fast browse cannot finish growing a button this call
            // has just hidden.
            buttonEquip.transform.DOKill();
            buttonSelect.transform.DOKill();
            buttonRate.transform.DOKill();
            buttonBuy.transform.DOKill();
            buttonWatchAd.transform.DOKill();
            panelBubble.transform.DOKill();            

            panelBubble.transform.localScale = Vector3.zero;
            canvasGroupBubble.alpha = 0;

            buttonSelect.transform.localScale = Vector3.zero;
            buttonRate.transform.localScale = Vector3.zero;
            canvasGroupButtonSelect.alpha = 0;
            canvasGroupButtonRate.alpha = 0;

            buttonBuy.transform.localScale = Vector3.zero;
            canvasGroupButtonBuy.alpha = 0;

            buttonEquip.transform.localScale = Vector3.zero;
            canvasGroupButtonEquip.alpha = 0;

            buttonWatchAd.transform.localScale = Vector3.zero;
            canvasGroupButtonWatchAd.alpha = 0;

            // Turned back on each call because only the rate branch hides it.
            sliderPercentage.gameObject.SetActive(true);

            if (data.isUnlocked()) {
                //Show select button
                if (data.id != prefID) {
                    // Buttons grow from half scale rather than from zero, giving a short pop.
                    buttonSelect.transform.localScale = Vector3.one * 0.5f;
                    buttonSelect.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
                    canvasGroupButtonSelect.DOFade(1, 0.25f);
                }
                //Show equiped button
                else {
                    buttonEquip.transform.localScale = Vector3.one * 0.5f;
                    buttonEquip.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
                    canvasGroupButtonEquip.DOFade(1, 0.25f);
                }
            } else {
                panelBubble.transform.localScale = Vector3.one * 0.5f;
                panelBubble.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
                canvasGroupBubble.DOFade(1, 0.25f);
                // Both bubble variants are switched off, and then the branch for the unlock type
                // turns on the one it needs.
                panelBubbleBuy.gameObject.SetActive(false);
                panelBubbleMission.gameObject.SetActive(false);

                if (data.unlockType == CosmeticsBase.UnlockedType.Coin) {
                    //Show buy button
                    panelBubbleBuy.gameObject.SetActive(true);
                    // Shows the coin price in the buy variant of the bubble.
                    textPrice.text = data.price.Format();
                    buttonBuy.transform.localScale = Vector3.one * 0.5f;
                    buttonBuy.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
                    canvasGroupButtonBuy.DOFade(1, 0.25f);
                } else if (data.unlockType == CosmeticsBase.UnlockedType.Mission) {
                    if (data.isMission()) {
                        panelBubbleMission.gameObject.SetActive(true);
                        var missionData = MissionSet.Current.GetData(data.id);
                        textMission.text = MissionSet.Current.ToString(data.id);
                        textPercentage.text = missionData.value.Format() + "/" + missionData.target.Format();
                        // Restarted from 0 on each redraw, so the bar animates up to the current
                        // mission progress.
                        sliderPercentage.value = 0;
                        sliderPercentage.DOValue(missionData.value / missionData.target, 0.25f);
                        icon.color = Color.black;
                    }

                } else if (data.unlockType == CosmeticsBase.UnlockedType.RateToUnlock) {

                    if (data.isRateToUnlock()) {
                        panelBubbleMission.gameObject.SetActive(true);
                        // The rate variant reuses the mission panel with a fixed label and no
                        // progress text or slider.
                        textMission.text = "Rate To Unlock";
                        textPercentage.text = string.Empty;
                        sliderPercentage.gameObject.SetActive(false);
                        icon.color = Color.black;

                        buttonRate.transform.localScale = Vector3.one * 0.5f;
                        buttonRate.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
                        canvasGroupButtonRate.DOFade(1, 0.25f);
                    }

                } else if (data.unlockType == CosmeticsBase.UnlockedType.Ad) {
                    // Ad unlocks reuse the mission progress display and add the watch-ad button.
                    if (data.isMission()) {
                        panelBubbleMission.gameObject.SetActive(true);
                        var missionData = MissionSet.Current.GetData(data.id);
                        textMission.text = MissionSet.Current.ToString(data.id);
                        textPercentage.text = missionData.value.Format() + "/" + missionData.target.Format();
                        sliderPercentage.value = 0;
                        sliderPercentage.DOValue(missionData.value / missionData.target, 0.25f);
                        icon.color = Color.black;

                        buttonWatchAd.transform.localScale = Vector3.one * 0.5f;
                        buttonWatchAd.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
                        canvasGroupButtonWatchAd.DOFade(1, 0.25f);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the current tab's item as equipped, and only when it is unlocked; locked items are
        /// ignored. It clears the item's new flag, stores the id under the tab's key, saves,
        /// redraws so equip replaces select, and logs the change.
        /// </summary>
        public void EquipCosmetic() {
            string key = string.Empty;
            CosmeticsBase data = null;

            if (typeIndex == 0) {
                data = selectedCosmeticData.selectedList[selectedCosmeticData.index];
                key = "user_equipped_cosmetic";
            } else if (typeIndex == 1) {
                data = allCircles[circleIndex];
                key = "user_equipped_circle";
            } else if (typeIndex == 2) {
                data = allFaces[faceIndex];
                key = "user_equipped_face";
            } else {
                return;
            }

            if (data.isUnlocked()) {
                //Remove new
                SecurePrefs.SetBool("user_new_equipped" + data.id, false);
                //Set the equipped cosmetic
                SecurePrefs.SetString(key, data.id);
                // Saves after both prefs are written, so the equipped id and the cleared flag are
                // stored together.
                Five.Singleton<MobileGame.MobileController>.Instance.SaveProgress();

                //Update
                UpdateCosmetic(data.id);
                // The badge is evaluated again after the new flag and the equipped id have
                // changed.
                UpdateIconNew(data.isNewAndNotEquipped(), false);

                Five.Singleton<MobileGame.Tracker>.Instance.Log("player.changeCosmetic",
                    MobileGame.Tracker.PayloadBasic(),
                    AppController.PayloadCosmetic(data.id, "shop"),
                    AppController.PayloadChangeCosmetic()
                );

                return;
            }
        }

        /// <summary>
        /// Coin purchase for the current tab's item. Unlocked items return early. With enough coins
        /// it logs the purchase, subtracts the price and sets a flag keyed by the tab prefix joined
        /// to the id, then saves and equips. With 150 coins and a price of 100, 50 remain. Without
        /// enough coins it opens the shop.
        /// </summary>
        public void BuyCosmetic() {
            string key = string.Empty;
            CosmeticsBase data = null;

            if (typeIndex == 0) {
                data = selectedCosmeticData.selectedList[selectedCosmeticData.index];
                key = "user_cosmetic_";
            } else if (typeIndex == 1) {
                data = allCircles[circleIndex];
                key = "user_circle_";
            } else if (typeIndex == 2) {
                data = allFaces[faceIndex];
                key = "user_face_";
            } else {
                return;
            }

            if (data.isUnlocked()) {
                return;
            }

            //Buy with coin
            if (UserData.Coins >= data.price) {
                Five.Singleton<MobileGame.Tracker>.Instance.Log("player.getCosmetic",
                    MobileGame.Tracker.PayloadBasic(),
                    AppController.PayloadCosmetic(data.id, "shop")
                );

                UserData.AddCoins(-data.price);
                SecurePrefs.SetBool(key + data.id, true);
                Five.Singleton<MobileGame.MobileController>.Instance.SaveProgress();
                // EquipCosmetic reads the same tab and index again and equips only if the item now
                // reports as unlocked.
                EquipCosmetic();
                return;
            }

            //Open shop
            Five.Singleton<AppController>.Instance.OpenShop();
        }

        /// <summary>
        /// Requests a rewarded ad. On success it increments the watch-ads mission and redraws the
        /// current item so the progress bar shows the new count. The tab and indices are read when
        /// the callback runs, not when the ad was requested, and a failed ad changes nothing here.
        /// </summary>
        public void WatchAd() {
            Five.Singleton<MobileGame.MobileController>.Instance.ShowRewardedAd((success) => {
                if (success) {
                    Five.Singleton<AppController>.Instance.IncrementWatchAdsMission();

                    CosmeticsBase data = null;

                    if (typeIndex == 0) {
                        data = selectedCosmeticData.selectedList[selectedCosmeticData.index];
                    } else if (typeIndex == 1) {
                        data = allCircles[circleIndex];
                    } else if (typeIndex == 2) {
                        data = allFaces[faceIndex];
                    } else {
                        return;
                    }

                    //Update
                    UpdateCosmetic(data.id);
                }
            }, "Cosmetics");
        }

        /// <summary>
        /// Leaves the screen. It disables input, plays the intro backwards, stops idle motion,
        /// shrinks the meshes after 0.05 s and shrinks the other visible elements. A timer tween
        /// then re-enables input, goes back in the additive scene manager and shows the menu
        /// interface.
        /// </summary>
        public void Back() {
            Five.Singleton<MobileGame.MobileController>.Instance.DisableInput();

            // Read before rewinding. The full intro lasts at least 0.9 s, since the circle tween
            // starts at 0.65 s and runs 0.25 s, so the exit waits about that long.
            float duration = animationSequence.Duration(true);
            animationSequence.SmoothRewind();

            for (int i = 0; i < allPlayerIdleComponent.Count; i++) {
                {
                    var idleComponent = allPlayerIdleComponent[i];
                    idleComponent.systemEnabled = false;
                }
            }

            for (int i = 0; i < playerMeshes.Length; i++) {
                playerMeshes[i].transform.DOScale(0, 0.25f).SetDelay(0.05f).SetEase(Ease.InBack);
            }

            // Only elements still visible, with x scale above zero, are tweened out; buttons
            // UpdateCosmetic left hidden are skipped.
            if (panelBubble.transform.localScale.x > 0) {
                panelBubble.transform.DOKill();
                panelBubble.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
                canvasGroupBubble.DOFade(0, 0.25f);
            }

            if (buttonSelect.transform.localScale.x > 0) {
                buttonSelect.transform.DOKill();
                buttonSelect.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
                canvasGroupButtonSelect.DOFade(0, 0.25f);
            }

            if (buttonRate.transform.localScale.x > 0) {
                buttonRate.transform.DOKill();
                buttonRate.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
                canvasGroupButtonRate.DOFade(0, 0.25f);
            }

            if (buttonBuy.transform.localScale.x > 0) {
                buttonBuy.transform.DOKill();
                buttonBuy.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
                canvasGroupButtonBuy.DOFade(0, 0.25f);
            }

            if (buttonEquip.transform.localScale.x > 0) {
                buttonEquip.transform.DOKill();
                buttonEquip.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
                canvasGroupButtonEquip.DOFade(0, 0.25f);
            }

            if (buttonWatchAd.transform.localScale.x > 0) {
                buttonWatchAd.transform.DOKill();
                buttonWatchAd.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
                canvasGroupButtonWatchAd.DOFade(0, 0.25f);
            }

            if (iconNew.transform.localScale.x > 0) {
                iconNew.transform.DOKill();
                iconNew.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
            }

            if (buttonCosmeticFree.transform.localScale.x > 0) {
                buttonCosmeticFree.transform.DOKill();
                buttonCosmeticFree.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);

            }
            if (buttonCosmeticPremium.transform.localScale.x > 0) {
                buttonCosmeticPremium.transform.DOKill();
                buttonCosmeticPremium.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
            }

            // Animates only the local copy of duration down to 0. It acts as a timer, so the
            // callback fires once the rewind has had its full length to play.
            DOTween.To(() => duration, x => duration = x, 0, duration).OnComplete(() => {
                //Enable input
                Five.Singleton<MobileGame.MobileController>.Instance.EnableInput();

                //Back
                Five.Singleton<AdditiveSceneManager>.Instance.Back();
                Five.SceneSingleton<MenuController>.Instance.ShowUserInterface();
            });
        }

        /// <summary>
        /// Assigned to the shop's OnWatchFreeCoin in Update. It picks the current item of the
        /// active tab and redraws it through UpdateCosmetic.
        /// </summary>
        void OnWatchFreeCoinFromShop() {
            CosmeticsBase data = null;

            if (typeIndex == 0) {
                data = selectedCosmeticData.selectedList[selectedCosmeticData.index];
            } else if (typeIndex == 1) {
                data = allCircles[circleIndex];
            } else if (typeIndex == 2) {
                data = allFaces[faceIndex];
            } else {
                return;
            }

            //Update
            UpdateCosmetic(data.id);
        }

        /// <summary>
        /// Polls each frame for a shop scene singleton and assigns the callback once per instance.
        /// When the shop is gone, the flag resets so the next shop gets the callback too. The
        /// assignment replaces any handler already set on the shop.
        /// </summary>
        void Update() {
            if (Five.SceneSingleton<ShopController>.Instance != null && !addListenerToShopFreeCoin) {
                addListenerToShopFreeCoin = true;
                Five.SceneSingleton<ShopController>.Instance.OnWatchFreeCoin = OnWatchFreeCoinFromShop;

            } else if (Five.SceneSingleton<ShopController>.Instance == null) {
                addListenerToShopFreeCoin = false;
            }
        }

        //DOTWEEN ANIMATION SEQUENCE

        Sequence animationSequence;
    }
}
