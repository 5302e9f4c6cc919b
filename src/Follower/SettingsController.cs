/*
 * Drives the settings overlay opened from the menu. Start reads the mute states and the remove-ads
 * price from MobileController, fills the nested panel and plays its entry sequence. The toggles
 * flip both the real mute setting and the ON/OFF label, and Back plays the hide sequence, waits
 * its returned length, then shows the menu UI again and steps the additive scene manager back.
 * Save, load and privacy requests are passed to AppController, and load asks for confirmation
 * first.
 */
using DG.Tweening;
using Five;
using MobileGame;
using MobileGame.UI;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Follower
{
    public class SettingsController : SceneSingleton<SettingsController>
    {
        #region Field(s)
        public UserInterface userInterface;
        #endregion
        #region Method(s)
        #region Unity
        private void Start()
        {
            // Save current value of mute first then prepare for the user interface
            bool sfxEnabled = !Singleton<MobileController>.Instance.IsSFXMuted;
            bool bgmEnabled = !Singleton<MobileController>.Instance.IsMuted;
            InitializeUserInterface(Singleton<MobileController>.Instance.RemoveAdsPrice, sfxEnabled, bgmEnabled);
            ShowUserInterface();
        }
        #endregion
        public void InitializeUserInterface(string price, bool sfxEnabled = false, bool bgmEnabled = false)
        {
            this.userInterface.Initialize(price, sfxEnabled, bgmEnabled);
        }

        public void ShowUserInterface()
        {
            this.userInterface.Show();
        }

        /// <summary>
        /// The callback runs after waiting for the length returned by Hide, and it always receives
        /// true.
        /// </summary>
        public void HideUserInterface(Action<bool> callback)
        {
            StartCoroutine(HideUserInterfaceCoroutine(callback));
        }

        private IEnumerator HideUserInterfaceCoroutine(Action<bool> callback)
        {
            float delay = this.userInterface.Hide();
            yield return new WaitForSeconds(delay);
            callback(true);
        }

        #region Audio
        /// <summary>
        /// The real mute and the label are flipped separately; they agree only because Start seeded
        /// the label from the same mute state.
        /// </summary>
        public void ToggleSFX()
        {
            Singleton<MobileController>.Instance.ToggleMuteSFX();
            this.userInterface.ToggleSFX();
        }

        public void ToggleBGM()
        {
            Singleton<MobileController>.Instance.ToggleMuteMusic();
            this.userInterface.ToggleBGM();
        }
        #endregion

        #region Button
        public void Back()
        {
            // The menu UI is shown only after the hide animation has finished.
            HideUserInterface((done) =>
            {
                MenuController.Instance.ShowUserInterface();
                Singleton<AdditiveSceneManager>.Instance.Back();
            });
        }

        public void HideRemoveAds()
        {
            this.userInterface.HideRemoveAds();
        }

        public void SaveProgress()
        {
            AppController.Instance.SaveToCloud();
        }

        public void LoadProgress()
        {
            // Cloud loading happens only through the Load action; the Cancel handler is empty.
            MNPopup popup = new MNPopup("Load", "Are you sure you want to load the last saved progress?");
            popup.AddAction("Load", () =>
            {
                AppController.Instance.LoadFromCloud();
            });
            popup.AddAction("Cancel", () =>
            {

            });
            popup.Show();
        }

        public void ShowGDPR()
        {
            AppController.Instance.ShowGDPR();
        }
        #endregion
        #endregion
        #region Type(s)
        /// <summary>
        /// Settings panel that records the authored positions and scales once, hides the elements
        /// and animates them in and out.
        /// </summary>
        [Serializable]
        public class UserInterface : BaseUserInterfacePanel
        {
            public RectTransform backButton;

            [Header("Panel")]
            public Ads panelAds;
            public Sound panelSound;
            public Social panelSocial;
            public Data panelData;

            protected Vector3 originalPositionBackButton;
            protected Vector3 originalPositionPanelAds;
            protected Vector3 originalPositionPanelSound;
            protected Vector3 originalPositionSocial;
            protected Vector3 originalPositionData;
            protected Vector3 originalScalePanelAds;
            protected Vector3 originalScalePanelSound;
            protected Vector3 originalScalePanelSocial;
            protected Vector3 originalScalePanelData;

            protected override void Initialize()
            {
                // base.Initialize runs on every call, but the capture is guarded by initialized so
                // it happens once. Positions are read as world positions while scales are zeroed
                // through Utility; the back button is pushed two screen widths left in local
                // space, and Show moves it back with DOMove to the recorded world position.
                base.Initialize();

                if (this.initialized)
                {
                    return;
                }

                this.originalColorBackground = Utility.SetToTransparent(this.background);
                this.originalPositionBackButton = this.backButton.position;
                this.originalPositionPanelAds = this.panelAds.self.position;
                this.originalPositionPanelSound = this.panelSound.self.position;
                this.originalPositionSocial = this.panelSocial.self.position;
                this.originalPositionData = this.panelData.self.position;

                this.backButton.localPosition += Vector3.left * Screen.width * 2;

                this.originalScalePanelAds = Utility.SetToZeroScale(this.panelAds.self);
                this.originalScalePanelSound = Utility.SetToZeroScale(this.panelSound.self);
                this.originalScalePanelSocial = Utility.SetToZeroScale(this.panelSocial.self);
                this.originalScalePanelData = Utility.SetToZeroScale(this.panelData.self);

                // The remove-ads panel is active only when remove-ads has not been bought. The
                // data panel and its save, load and restore buttons are switched off, and privacy
                // is shown only where GDPR applies.
                this.panelAds.self.gameObject.SetActive(!MobileController.Instance.HasRemoveAds);
                this.panelData.top.gameObject.SetActive(false);
                this.panelData.buttonSave.self.gameObject.SetActive(false);
                this.panelData.buttonLoad.self.gameObject.SetActive(false);
                this.panelData.self.gameObject.SetActive(false);
                this.panelData.buttonRestorePurchase.self.gameObject.SetActive(false);
                if (!MobileController.Instance.IsGDPRApplicable)
                {
                    this.panelData.buttonPrivacy.self.gameObject.SetActive(false);
                }
                else
                {
                    this.panelData.buttonPrivacy.self.gameObject.SetActive(true);
                }

                this.initialized = true;
            }

            /// <summary>
            /// Only writes the price and sound labels.
            /// </summary>
            public void Initialize(string price, bool sfxEnabled = false, bool bgmEnabled = false)
            {
                this.panelAds.Initialize(price);
                this.panelSound.Initialize(sfxEnabled, bgmEnabled);
            }

            public override float Show()
            {
                // Steps go into one sequence at absolute times. With d = animationDuration and
                // base delay 0: background fades at 0, back button moves at d, ads panel at 1.25d,
                // sound at 1.75d, data at 2.25d, and 2.75d is returned. When remove-ads is owned
                // the ads step is skipped, so sound is at 1.25d, data at 1.75d and 2.25d is
                // returned.
                float delay = base.Show();
                Sequence sequence = DOTween.Sequence();
                sequence.Insert(delay, Utility.Show(this.background.gameObject, this.background.DOFade(0.78431372549f, this.animationDuration)));
                delay += this.animationDuration;

                sequence.Insert(delay, Utility.Show(this.backButton.gameObject, this.backButton.DOMove(originalPositionBackButton, this.animationDuration)));
                delay += this.animationDuration / 4;

                if (!MobileController.Instance.HasRemoveAds)
                {
                    sequence.Insert(delay, Utility.Show(this.panelAds.self.gameObject, this.panelAds.self.DOScale(this.originalScalePanelAds, this.animationDuration)));
                    delay += this.animationDuration / 2;
                }

                sequence.Insert(delay, Utility.Show(this.panelSound.self.gameObject, this.panelSound.self.DOScale(this.originalScalePanelSound, this.animationDuration)));
                delay += this.animationDuration / 2;

                sequence.Insert(delay, Utility.Show(this.panelData.self.gameObject, this.panelData.self.DOScale(this.originalScalePanelData, this.animationDuration)));
                delay += this.animationDuration / 2;
                this.panelData.self.gameObject.SetActive(false);

                return delay;
            }

            public override float Hide()
            {
                // Ads and sound panels shrink and the back button moves two screen widths left
                // together over d/2, then the background fades over d, so base delay + 1.5d is
                // returned; d = 0.4 adds 0.6 s. HideUserInterfaceCoroutine waits this long.
                float delay = base.Hide();
                Sequence sequence = DOTween.Sequence();

                sequence.Insert(delay, Utility.Hide(this.panelAds.self.gameObject, this.panelAds.self.DOScale(0, this.animationDuration / 2)));
                sequence.Insert(delay, Utility.Hide(this.panelSound.self.gameObject, this.panelSound.self.DOScale(0, this.animationDuration / 2)));
                sequence.Insert(delay, Utility.Hide(this.backButton.gameObject, this.backButton.DOMove(originalPositionBackButton + Vector3.left * Screen.width * 2, this.animationDuration / 2)));
                delay += this.animationDuration / 2;

                sequence.Insert(delay, Utility.Hide(this.background.gameObject, this.background.DOFade(0, this.animationDuration)));
                delay += this.animationDuration;

                return delay;
            }

            /// <summary>
            /// Only deactivates the ads panel root; its price label is left unchanged.
            /// </summary>
            public void HideRemoveAds()
            {
                this.panelAds.self.gameObject.SetActive(false);
            }

            /// <summary>
            /// Returns the new shown state, where true means the label reads ON.
            /// </summary>
            public bool ToggleSFX()
            {
                return this.panelSound.buttonSFX.Toggle();
            }

            public bool ToggleBGM()
            {
                return this.panelSound.buttonBGM.Toggle();
            }

            #region Type(s)
            /// <summary>
            /// Base for the panels: self is the root that Show scales in.
            /// </summary>
            [Serializable]
            public class Attribute
            {
                public RectTransform self;
                public RectTransform text;
            }

            /// <summary>
            /// Shared button holder. Ads and Sound each nest their own subclass named Button, so
            /// inside those panels the name means the nested type, while Data uses this plain one.
            /// </summary>
            [Serializable]
            public class Button
            {
                public RectTransform self;

                public Button()
                {
                }
            }

            [Serializable]
            public class Ads : Attribute
            {
                public Button buttonRemoveAds;

                public Ads()
                {
                }

                public void Initialize(string price)
                {
                    buttonRemoveAds.Initialize(price);
                }

                #region Type(s)
                [Serializable]
                public class Button : Follower.SettingsController.UserInterface.Button
                {
                    [SerializeField]
                    private TextMeshProUGUI value;

                    public Button()
                    {
                    }

                    public void Initialize(string price)
                    {
                        // The price string is shown as given after the fixed prefix.
                        this.value.text = $"REMOVE ADS : {price}";
                    }
                }
                #endregion
            }

            [Serializable]
            public class Sound : Attribute
            {
                public Button buttonSFX;
                public Button buttonBGM;

                public Sound()
                { }

                public void Initialize(bool sfxEnabled = false, bool bgmEnabled = false)
                {
                    buttonSFX.Initialize(sfxEnabled);
                    buttonBGM.Initialize(bgmEnabled);
                }

                #region Type(s)
                [Serializable]
                public class Button : Follower.SettingsController.UserInterface.Button
                {
                    /// <summary>
                    /// Shown state only; the real mute setting is kept in MobileController.
                    /// </summary>
                    private bool enabled;

                    public Color colorEnabled;
                    public Color colorDisabled;

                    public RectTransform text;
                    [SerializeField]
                    private TextMeshProUGUI value;

                    public Button()
                    {
                    }

                    public void Initialize(bool enabled = false)
                    {
                        this.enabled = enabled;
                        UpdateValueText();
                    }

                    /// <summary>
                    /// Flips the shown state, redraws it and returns the new state.
                    /// </summary>
                    public bool Toggle()
                    {
                        enabled = !enabled;
                        UpdateValueText();
                        return enabled;
                    }

                    public void UpdateValueText()
                    {
                        // Off shows OFF in colorDisabled and on shows ON in colorEnabled.
                        this.value.text = !this.enabled ? "OFF" : "ON";
                        this.value.color = !this.enabled ? colorDisabled : colorEnabled;
                    }
                }
                #endregion
            }

            [Serializable]
            public class Social : Follower.SettingsController.UserInterface.Attribute
            {
                public Follower.SettingsController.UserInterface.Button buttonLikeFacebook;
                public Follower.SettingsController.UserInterface.Button buttonRatePlaystore;
                public Follower.SettingsController.UserInterface.Button buttonFeedback;
                public Follower.SettingsController.UserInterface.Button buttonFollowInstagram;
            }

            [Serializable]
            public class Data : Attribute
            {
                public RectTransform top;
                public Button buttonSave;
                public Button buttonLoad;
                public Button buttonRestorePurchase;
                public Button buttonPrivacy;
            }
            #endregion
        }
        #endregion
    }
}
