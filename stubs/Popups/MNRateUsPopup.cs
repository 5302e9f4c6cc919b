// Stand-in for the device's native rate-us dialog (Mobile Native Pop-ups: MobileGame.UI.MNRateUsPopup).
using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// The rate-us dialog: rate (opens the store page), decline and remind-later buttons, pressed
    /// like any MNPopup with MNPopup.Press(label).
    /// </summary>
    public class MNRateUsPopup : MNPopup
    {
        private readonly string rateUs;
        private readonly string decline;
        private readonly string remind;
        private string appUrl;
        private MNPopupAction rateUsListener;
        private MNPopupAction declineListener;
        private MNPopupAction remindListener;

        public MNRateUsPopup(string title, string message, string rateUs, string decline, string remind)
            : base(title, message)
        {
            this.rateUs = rateUs;
            this.decline = decline;
            this.remind = remind;
        }

        public void SetAndroidAppUrl(string url)
        {
            appUrl = url;
        }

        public void AddRateUsListener(MNPopupAction callback)
        {
            rateUsListener += callback;
        }

        public void AddDeclineListener(MNPopupAction callback)
        {
            declineListener += callback;
        }

        public void AddRemindListener(MNPopupAction callback)
        {
            remindListener += callback;
        }

        public override void Show()
        {
            AddAction(rateUs, () =>
            {
                Application.OpenURL(appUrl);
                if (rateUsListener != null) { rateUsListener(); }
            });
            AddAction(decline, () =>
            {
                if (declineListener != null) { declineListener(); }
            });
            AddAction(remind, () =>
            {
                if (remindListener != null) { remindListener(); }
            });
            base.Show();
        }
    }
}
