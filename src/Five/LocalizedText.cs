/*
 * Shows a localized string on the TextMeshPro label of the same object and scales its font per
 * item. Refresh, run on Start, on enable and by Localization on language changes, turns the data
 * array into placeholder values, fetches text and scale by ID from the current or a chosen
 * language, applies the letter case, then resizes the font relative to the scale it last applied.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

namespace Five
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public sealed class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// Scale applied by the previous refresh; zero until the first one, then treated as 1.
        /// </summary>
        private float lastScale;

        public TextMeshProUGUI text;
        public string ID;
        public TextCase textCase;

        public Data[] data;

        public enum TextCase
        {
            NormalCase,
            UpperCase,
            LowerCase,
        }

        [Serializable]
        public struct Data
        {
            public string key;
            public string value;
        }

        private void Reset()
        {
            text = GetComponent<TextMeshProUGUI>();
            // Derives an ID from the label's current text: "Hello World" becomes "hello_world".
            ID = text.text.ToLower().Replace(' ', '_').Trim();
        }

        private void Start()
        {
            if(text == null)
            {
                text = GetComponent<TextMeshProUGUI>();
            }

            Refresh();
        }

        private void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            // -1 selects the current language in Refresh(int).
            Refresh(-1);
        }

        public void Refresh(int language)
        {
            if(lastScale == 0)
            {
                lastScale = 1f;
            }

            if(!String.IsNullOrEmpty(ID))
            {
                Dictionary<string, string> dict = null;
                if(data != null && data.Length > 0)
                {
                    dict = new Dictionary<string, string>();
                    for(int i = 0; i < data.Length; i++)
                    {
                        // Dictionary.Add throws when two entries share a key.
                        dict.Add(data[i].key, data[i].value);
                    }
                }

                // Without an enabled Localization the label is left unchanged.
                if(!Localization.IsReady)
                {
                    if(Application.isPlaying)
                    {
                        Debug.LogWarning("Localization instance does not exist, please put assign one to an object in the scene.");
                    }

                    return;
                }

                string newText;
                float scale;

                if(language == -1)
                {
                    newText = Localization.GetText(ID, dict);
                    scale = Localization.GetScale(ID);
                }
                else
                {
                    newText = Localization.GetText(ID, language, dict);
                    scale = Localization.GetScale(ID, language);
                }

                // NormalCase falls through and keeps the stored casing.
                switch(textCase)
                {
                    case TextCase.UpperCase:
                        newText = newText.ToUpper();
                        break;
                    case TextCase.LowerCase:
                        newText = newText.ToLower();
                        break;
                }

                text.text = newText;
                // An item whose scale was left at its default of zero keeps the label's size.
                if(scale == 0)
                {
                    scale = 1f;
                }
                // Undo the previous scale before applying the new one: size 36 with lastScale 1.5
                // returns to 24, then scale 2 gives 48.
                text.fontSize = Mathf.RoundToInt(text.fontSize / lastScale);
                text.fontSize = Mathf.RoundToInt(text.fontSize * scale);

                lastScale = scale;
            }
        }
    }
}
