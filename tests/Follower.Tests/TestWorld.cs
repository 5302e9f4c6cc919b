using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using TMPro;
using Five;
using Five.Module.Launcher;
using MobileGame.UI;
using Play;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Follower.Tests
{
    /// <summary>
    /// A fresh world for each test (xunit makes a new instance per test): its own save folder,
    /// the framework's static state reset, a seeded Random, then the start's boot scene run until
    /// the menu is up. Pass boot false to get only the reset (rules that need no scene).
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        public const int Seed = 1234;

        protected readonly string saveFolder;

        /// <summary>Everything the game printed (Debug.Log goes to standard output) since the test began.</summary>
        protected readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        protected TestWorld(bool boot = true)
        {
            saveFolder = Path.Combine(Path.GetTempPath(), "follower-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(saveFolder);
            Console.SetOut(log);
            if (boot)
            {
                Boot();
            }
            else
            {
                ResetStatics();
                Scenes.Settings(saveFolder);
            }
        }

        public void Dispose()
        {
            Console.SetOut(console);
            ResetStatics();
            Engine.Reset();
            try
            {
                Directory.Delete(saveFolder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Static state that outlives Engine.Reset, put back through public API: launcher
        /// progress listener, open native dialogs, the level structure, the save store, the test
        /// store's paying switch, ad availability and early closing, scheduled notifications, and
        /// the Random seed.
        /// </summary>
        public static void ResetStatics()
        {
            EzLauncher.onProgress = null;
            MobileGame.Tracker.isReadyValidation = null;
            MobileGame.Tracker.onEventLogged = null;
            MobileGame.Tracker.onUserPropertiesUpdated = null;
            MobileGame.Tracker.onUserPropertiesReady = null;
            MenuController.loadGacha = false;
            UserData.usingNewLevelUpData = false;
            while (MNPopup.Dismiss())
            {
            }
            SecurePrefs.Clear();
            TestStore.SetPaying(false);
            Advertisements.adsAvailable = true;
            Advertisements.playToEnd = true;
            UTNotifications.Manager.Instance.CancelAllNotifications();
            UnityEngine.Random.InitState(Seed);
        }

        /// <summary>Empty world on this test's save folder, the boot scene, frames until the menu is up.</summary>
        protected void Boot()
        {
            ResetStatics();
            Scenes.Boot(saveFolder);
            RunUntil(() => IsLoaded("Menu") && Live<MenuController>() != null, 10f);
            Run(0.5f);
        }

        /// <summary>The app started again on the same save folder (what a second launch reads).</summary>
        protected void Restart()
        {
            Scenes.Pause();
            Boot();
        }

        /// <summary>How many printed lines contain this text.</summary>
        protected int Logged(string text)
        {
            return log.ToString().Split('\n').Count(l => l.Contains(text));
        }

        protected static void Run(float seconds)
        {
            Engine.Run(seconds);
        }

        /// <summary>Menu Play with a short remote round length, frames until the round has started.</summary>
        protected static void StartRound(float seconds)
        {
            RemoteVars.Add("game_time_classic", "time", seconds);
            Engine.frameStep = 1f / 15f;
            Call<MenuController>("LoadGameScene");
            RunUntil(() => Live<GameController>() != null && Live<GameController>().GameStarted, 10f);
        }

        /// <summary>Runs frames until the condition holds; fails the test after maxSeconds.</summary>
        protected static void RunUntil(Func<bool> condition, float maxSeconds)
        {
            float waited = 0f;
            while (!condition())
            {
                if (waited > maxSeconds)
                {
                    throw new TimeoutException("condition not met after " + maxSeconds + " s; scenes: " + string.Join(", ", LoadedScenes()));
                }
                Engine.Step();
                waited += Engine.frameStep;
            }
        }

        protected static T Live<T>() where T : class
        {
            return Scenes.FindLive(typeof(T)) as T;
        }

        /// <summary>
        /// Calls public method M of the live T, as the start's `call` does (what a button's
        /// onClick runs); missing trailing arguments take their defaults.
        /// </summary>
        protected static object Call<T>(string method, params object[] args) where T : class
        {
            MethodInfo m = typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .First(x => x.Name == method && x.GetParameters().Length >= args.Length
                    && x.GetParameters().Count(p => !p.IsOptional) <= args.Length);
            object target = m.IsStatic ? null : Scenes.FindLive(typeof(T));
            if (!m.IsStatic && target == null)
            {
                throw new InvalidOperationException("no live " + typeof(T).Name);
            }
            object[] values = m.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray();
            try
            {
                return m.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        protected static bool IsLoaded(string scene)
        {
            return SceneManager.GetSceneByName(scene).isLoaded;
        }

        protected static List<string> LoadedScenes()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                names.Add(SceneManager.GetSceneAt(i).name);
            }
            return names;
        }

        /// <summary>Texts of the active labels with a visible scale, as the start's `show` prints them.</summary>
        protected static List<string> Texts()
        {
            return UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>()
                .Where(l => l.isActiveAndEnabled && !string.IsNullOrEmpty(l.text) && l.transform.lossyScale.x != 0f)
                .Select(l => l.text)
                .ToList();
        }

        protected static bool Shows(string text)
        {
            return Texts().Any(t => t.Contains(text));
        }

        /// <summary>Presses a button of the open native dialog; fails when there is none.</summary>
        protected static void Press(string label)
        {
            if (!MNPopup.Press(label))
            {
                throw new InvalidOperationException("no dialog button [" + label + "]; open: " + (MNPopup.Current == null ? "none" : MNPopup.Current.title));
            }
        }
    }
}
