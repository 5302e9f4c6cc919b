/*
 * Checks framework behaviour through public calls: prefs that round-trip through bytes, remote
 * variables with defaults, a step queue, an additive scene stack, and text localization with its
 * label component. SecurePrefs, RemoteVars and Localization are used through static members, so
 * each test first builds the state it reads. That means Init before any pref call, scene builders
 * registered before ShowScene, and LoadLanguages before any text lookup. Scene requests are
 * stepped with Engine.Step, and LocalizedText reacts to activation and to language changes, so the
 * order of calls inside each test is part of what is checked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Five;
using Play;
using Xunit;

namespace Follower.Tests
{
    /// <summary>
    /// Rules of the maker's framework (Five) that need no booted game: an empty world only.
    /// </summary>
    public class FrameworkRuleTests : TestWorld
    {
        public FrameworkRuleTests() : base(false)
        {
        }

        [Fact]
        public void SecurePrefsReadsDefaultsAddsTotalsAndLoadsOnlyItsOwnData()
        {
            // The first Init argument decides which bytes Deserialize accepts: bytes saved after
            // this call are refused once Init is called with key-b, and accepted again after
            // switching back to key-a.
            SecurePrefs.Init("key-a", "serialize-a");

            // Keys never written read as the type's default, and a missing string comes back empty
            // rather than null.
            Assert.False(SecurePrefs.GetBool("missing"));
            Assert.Equal(0, SecurePrefs.GetInt("missing"));
            Assert.Equal(0L, SecurePrefs.GetLong("missing"));
            Assert.Equal(0f, SecurePrefs.GetFloat("missing"));
            Assert.Equal(string.Empty, SecurePrefs.GetString("missing"));

            // AddInt and AddLong return the new total: 0 + 3 = 3, then 3 - 2 = 1, so a negative
            // amount subtracts. 5,000,000,000 is past the int range, and adding 20 gives
            // 5,000,000,020 with no wrap.
            Assert.Equal(3, SecurePrefs.AddInt("plays", 3));
            Assert.Equal(1, SecurePrefs.AddInt("plays", -2));
            Assert.Equal(5000000000L, SecurePrefs.AddLong("coins", 5000000000L));
            Assert.Equal(5000000020L, SecurePrefs.AddLong("coins", 20));

            SecurePrefs.SetBool("flag", true);
            SecurePrefs.SetFloat("rate", 0.75f);
            // Tab, newline and backslash check that the saved form keeps these characters intact.
            SecurePrefs.SetString("name", "tab\there\nline \\ end");
            byte[] saved = SecurePrefs.Serialize();

            // Clearing first means every value asserted below can only come from the saved bytes.
            SecurePrefs.Clear();
            SecurePrefs.Deserialize(saved);
            Assert.Equal(1, SecurePrefs.GetInt("plays"));
            Assert.Equal(5000000020L, SecurePrefs.GetLong("coins"));
            Assert.True(SecurePrefs.GetBool("flag"));
            Assert.Equal(0.75f, SecurePrefs.GetFloat("rate"));
            Assert.Equal("tab\there\nline \\ end", SecurePrefs.GetString("name"));

            // Data written under another key, or damaged, throws and leaves the store as it was.
            SecurePrefs.SetInt("plays", 9);
            SecurePrefs.Init("key-b", "serialize-a");
            Assert.ThrowsAny<Exception>(() => SecurePrefs.Deserialize(saved));
            byte[] damaged = (byte[])saved.Clone();
            // XOR with 0x5A flips bits of the first byte only, so this copy differs from a valid
            // save in a single byte.
            damaged[0] ^= 0x5A;
            SecurePrefs.Init("key-a", "serialize-a");
            Assert.ThrowsAny<Exception>(() => SecurePrefs.Deserialize(damaged));
            // Three arbitrary bytes are refused as well.
            Assert.ThrowsAny<Exception>(() => SecurePrefs.Deserialize(new byte[] { 1, 2, 3 }));
            // plays was 1 in the saved bytes and was set to 9 afterwards, so reading 9 shows that
            // none of the three refused loads wrote anything.
            Assert.Equal(9, SecurePrefs.GetInt("plays"));
        }

        [Fact]
        public void RemoteVarsServeTheRegisteredDefaultElseTheCallersDefault()
        {
            // With nothing registered under this group and name, Get returns the caller's default,
            // 7 here; the form without a default gives null for a string.
            Assert.Equal(7, RemoteVars.Get("rules_test", "unset", 7));
            Assert.Null(RemoteVars.Get<string>("rules_test", "unset"));

            RemoteVars.Add("rules_test", "count", 8);
            RemoteVars.Add("rules_test", "scene", "Level2");
            // A registered default wins over the caller's: 8 is returned although 3 is passed.
            Assert.Equal(8, RemoteVars.Get("rules_test", "count", 3));
            Assert.Equal("Level2", RemoteVars.Get<string>("rules_test", "scene"));
        }

        [Fact]
        public void ActionQueueRunsStepsInOrderEachWaitingForThePreviousToComplete()
        {
            List<string> log = new List<string>();
            bool firstDone = false;
            ActionQueue queue = new ActionQueue();
            queue.Enqueue(new ActionQueue.Action { start = () => log.Add("first"), completed = () => firstDone });
            queue.Enqueue(new ActionQueue.Action { start = () => log.Add("second"), completed = () => true });
            queue.Enqueue(new ActionQueue.Action { start = () => log.Add("third"), completed = () => false });

            // Each Update starts at most one step, and starts the next only when the running
            // step's completed returns true; firstDone is false, so three calls still log only
            // first.
            queue.Update();
            queue.Update();
            queue.Update();
            Assert.Equal(new[] { "first" }, log);

            firstDone = true;
            // completed now returns true and second starts, but third waits for the next Update
            // even though second completes at once, so only one step starts per call.
            queue.Update();
            Assert.Equal(new[] { "first", "second" }, log);
            queue.Update();
            Assert.Equal(new[] { "first", "second", "third" }, log);
            // third never completes, so further Updates start nothing and the log stays at three
            // entries.
            queue.Update();
            queue.Update();
            Assert.Equal(3, log.Count);
        }

        [Fact]
        public void AdditiveSceneManagerStacksScenesAndBackUnloadsTheTop()
        {
            // Each registered builder makes one root object; Missing is never registered, so its
            // request is expected to report false.
            Engine.RegisterScene("Base", () => Scenes.New("BaseRoot"));
            Engine.RegisterScene("Over", () => Scenes.New("OverRoot"));
            Engine.RegisterScene("Top", () => Scenes.New("TopRoot"));
            Scenes.Add<AdditiveSceneManager>("AdditiveSceneManager");
            AdditiveSceneManager manager = AdditiveSceneManager.Instance;

            List<string> loaded = new List<string>();
            manager.ShowScene("Base", (ok, scene) => loaded.Add("Base:" + ok));
            Engine.Step();
            manager.ShowScene("Over", (ok, scene) => loaded.Add("Over:" + ok));
            Engine.Step();
            manager.ShowScene("Missing", (ok, scene) => loaded.Add("Missing:" + ok));
            Engine.Step();
            Engine.Step();
            Assert.Equal(new[] { "Base:True", "Over:True", "Missing:False" }, loaded);
            Assert.True(IsLoaded("Base") && IsLoaded("Over"));

            // One Back unloads Over, so the failed Missing request left nothing on the stack above
            // it.
            manager.Back();
            Engine.Step();
            Assert.False(IsLoaded("Over"));
            Assert.True(IsLoaded("Base"));

            // ShowScene also works without a callback; Top goes above Base, and one Back removes
            // only Top.
            manager.ShowScene("Top");
            Engine.Step();
            manager.Back();
            Engine.Step();
            Assert.False(IsLoaded("Top"));
            Assert.True(IsLoaded("Base"));
            // The last Back unloads Base as well, so Back can empty the stack completely.
            manager.Back();
            Engine.Step();
            Assert.False(IsLoaded("Base"));
        }

        private static Localization LoadLanguages()
        {
            // Builds the asset with two languages through Scenes.Set on its languages field: index
            // 0 is English and index 1 is Indonesia. greet is in both with scales 1.5 and 0.8,
            // only_second is only in the second, and unscaled leaves scale at the float default of
            // zero.
            return Engine.LoadAsset<Localization>(asset => Scenes.Set(asset, "languages", new[]
            {
                new Localization.Language
                {
                    name = "English",
                    items = new[]
                    {
                        new Localization.Item { id = "greet", text = "Hello {{name}}, {{count}} left", scale = 1.5f },
                        new Localization.Item { id = "plain", text = "Plain", scale = 1f },
                    },
                },
                new Localization.Language
                {
                    name = "Indonesia",
                    items = new[]
                    {
                        new Localization.Item { id = "greet", text = "Halo {{name}}", scale = 0.8f },
                        new Localization.Item { id = "only_second", text = "Kedua", scale = 1f },
                        new Localization.Item { id = "unscaled", text = "Tanpa skala" },
                    },
                },
            }));
        }

        [Fact]
        public void LocalizationFillsPlaceholdersAndFallsBackToTheIdAndTheFirstLanguage()
        {
            LoadLanguages();
            Dictionary<string, string> data = new Dictionary<string, string> { { "name", "Ana" } };

            // data has no count, so {{count}} becomes empty and leaves two spaces in "Hello Ana,
            // left". Without data the placeholders stay as written, and an unknown ID comes back
            // as the ID itself.
            Assert.Equal("Hello Ana,  left", Localization.GetText("greet", data));
            Assert.Equal("Hello {{name}}, {{count}} left", Localization.GetText("greet"));
            Assert.Equal("nope", Localization.GetText("nope", data));
            Assert.Equal(1.5f, Localization.GetScale("greet"));
            Assert.Equal(1f, Localization.GetScale("nope"));
            // IsDataRequired is true for text holding {{...}} placeholders and false for plain
            // text.
            Assert.True(Localization.IsDataRequired("greet"));
            Assert.False(Localization.IsDataRequired("plain"));
            // Existence is judged on the first language only.
            Assert.False(Localization.HasID("only_second"));
            // An index argument reads that language directly, whatever the current one is.
            Assert.Equal("Kedua", Localization.GetText("only_second", 1));
            Assert.Equal(0.8f, Localization.GetScale("greet", 1));

            Localization.ChangeLanguage("Indonesia");
            Assert.Equal("Halo Ana", Localization.GetText("greet", data));
            // An unknown name does not keep Indonesia: the current language becomes English, the
            // first one.
            Localization.ChangeLanguage("Klingon");
            Assert.Equal("English", Localization.GetCurrentLanguageName());
        }

        [Fact]
        public void LocalizedTextAppliesCaseDataAndUndoesThePreviousScale()
        {
            LoadLanguages();
            TextMeshProUGUI label = Scenes.Add<TextMeshProUGUI>("Label");
            label.fontSize = 36f;
            // The object stays inactive while the component is set up, so the text seen after
            // SetActive(true) already uses the ID, case and data set below.
            label.gameObject.SetActive(false);
            LocalizedText text = label.gameObject.AddComponent<LocalizedText>();
            text.text = label;
            text.ID = "greet";
            text.textCase = LocalizedText.TextCase.UpperCase;
            text.data = new[] { new LocalizedText.Data { key = "name", value = "Ana" }, new LocalizedText.Data { key = "count", value = "3" } };

            label.gameObject.SetActive(true);
            Assert.Equal("HELLO ANA, 3 LEFT", label.text);
            // A font size of 36 times the greet scale of 1.5 gives 54, and the upper case is
            // applied after the placeholders are filled.
            Assert.Equal(54f, label.fontSize);

            // Every live LocalizedText refreshes on a language change: 54 / 1.5 * 0.8 = 28.8 -> 29.
            Localization.ChangeLanguage(1);
            Assert.Equal("HALO ANA", label.text);
            Assert.Equal(29f, label.fontSize);

            text.textCase = LocalizedText.TextCase.LowerCase;
            text.ID = "missing_id";
            // Refresh undoes the last scale before applying the new one: 29 / 0.8 = 36.25, rounded
            // to 36, then times 1 for an unknown ID gives 36.
            text.Refresh();
            Assert.Equal("missing_id", label.text);
            Assert.Equal(36f, label.fontSize);

            // An item whose scale was left at zero keeps the size.
            text.ID = "unscaled";
            // The current language is still Indonesia, which holds unscaled, so the size stays at
            // 36.
            text.Refresh();
            Assert.Equal(36f, label.fontSize);
        }
    }
}
