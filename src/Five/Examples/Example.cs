/*
 * Draws a button showing the current language name in upper case; clicking it switches to the next
 * language.
 */
using UnityEngine;

namespace Five.Examples
{
    public sealed class Example : MonoBehaviour
    {
        public Localization localization;
        public void OnGUI()
        {
            if(GUI.Button(new Rect(10f, 10f, 200f, 100f), Localization.GetCurrentLanguageName().ToUpper()))
            {
                Localization.NextLanguage();
            }
        }
    }
}
