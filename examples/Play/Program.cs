using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

namespace Play
{
    /// <summary>
    /// The start: project settings, the boot scene, then the frame loop driven by one command a
    /// line from standard input (see the README for the commands).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveFolder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("FOLLOWER_SAVE");
            if (string.IsNullOrEmpty(saveFolder))
            {
                saveFolder = Path.Combine(Directory.GetCurrentDirectory(), "save");
            }

            Scenes.Boot(saveFolder);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
                }
            }

            // The device's back-out: the app is paused (MobileController saves) and stops.
            Console.WriteLine("> (end of input)");
            Scenes.Pause();
            return 0;
        }

        private static void Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "wait":
                    Engine.Run(ToFloat(words[1]));
                    break;
                case "touch":
                    Scenes.Touch(ToFloat(words[1]), ToFloat(words[2]));
                    break;
                case "release":
                    Scenes.Release();
                    break;
                case "call":
                    Console.WriteLine("= " + Call(words[1], words.Skip(2).ToArray()));
                    break;
                case "click":
                    Console.WriteLine("= " + Scenes.Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1));
                    break;
                case "type":
                    Console.WriteLine("= " + Scenes.TypeInto(words[1], string.Join(" ", words.Skip(2))));
                    break;
                case "popup":
                    Scenes.PressPopup(line.Substring(line.IndexOf(' ') + 1));
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("? unknown command: " + words[0]);
                    break;
            }
        }

        private static float ToFloat(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Calls the public method M of the live T (T by simple name in the game assembly) with the
        /// words converted to its parameter types; a static M needs no instance.
        /// </summary>
        private static object Call(string target, string[] args)
        {
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot);
            string methodName = target.Substring(dot + 1);

            Type type = typeof(Follower.MenuController).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            if (type == null)
            {
                return "no type " + typeName;
            }

            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
            if (method == null)
            {
                return "no method " + methodName + " taking " + args.Length + " argument(s)";
            }

            object instance = null;
            if (!method.IsStatic)
            {
                instance = Scenes.FindLive(type);
                if (instance == null)
                {
                    return "no live " + typeName;
                }
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }

            object result = method.Invoke(instance, values);
            return method.ReturnType == typeof(void) ? "ok" : (result ?? "null");
        }

        private static object Convert(string word, Type type)
        {
            if (type == typeof(string))
            {
                return word;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, word, true);
            }
            if (type == typeof(Transform) || typeof(Component).IsAssignableFrom(type))
            {
                // A component argument (e.g. the button's own transform) is the named object's.
                Transform named = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == word);
                return named == null ? null : (type == typeof(Transform) ? (object)named : named.GetComponent(type));
            }
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loaded scenes, then the text of every active TextMeshProUGUI label with a visible scale.
        /// </summary>
        private static void Show()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                names.Add(SceneManager.GetSceneAt(i).name);
            }
            Console.WriteLine("scenes: " + string.Join(", ", names));

            foreach (TextMeshProUGUI label in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
            {
                if (!label.isActiveAndEnabled || string.IsNullOrEmpty(label.text) || label.transform.lossyScale.x == 0f)
                {
                    continue;
                }
                Console.WriteLine("  [" + label.gameObject.scene.name + "] " + label.gameObject.name + ": " + label.text.Replace("\n", " / "));
            }
        }
    }
}
