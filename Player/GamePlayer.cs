// The host's part: runs the engine stand-in's frames and turns typed commands into what a touch screen would do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed class GamePlayer
    {
        public bool HasQuit => Engine.QuitRequested;

        private static string s_serverUrl;

        /// <summary>Builds the boot scene and runs frames until App has finished loading and takes input (or the time runs out).</summary>
        public void Start()
        {
            Engine.Reset();
            StartServer();
            SceneBuilders.Register();
            Engine.Boot("AppStart");
            Engine.RunUntil(() => App.HasInitialized && App.CurrentLoadStep == App.LoadStep.Completed, 120f);
            // The dungeon scrolls to its room on showing, and takes taps once it is there
            Engine.RunUntil(() => ManagerCollection.Get<InputManager>().IsEnabled, 5f);
        }

        // The app server stand-in, once a process; the game finds it through the GAME_SERVER_URL setting.
        private static void StartServer()
        {
            if (s_serverUrl == null)
            {
                string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
                try
                {
                    s_serverUrl = GameServerStandIn.GameServer.Start(string.IsNullOrEmpty(port) ? 0 : int.Parse(port), Application.persistentDataPath);
                }
                catch (System.Net.HttpListenerException) when (!string.IsNullOrEmpty(port))
                {
                    // Another Player's server stand-in listens on that port: this profile plays against it
                    s_serverUrl = "http://127.0.0.1:" + port;
                }
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", s_serverUrl);
            }
        }

        public string Execute(string line)
        {
            string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return string.Empty;
            }
            try
            {
                switch (parts[0])
                {
                    case "wait":
                        Engine.RunSeconds(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : Engine.FrameStep);
                        return string.Empty;
                    case "press":
                        Match press = Regex.Match(line.Trim(), @"^press\s+([\w.]+)(?:\((.*)\))?(?:\s+(\d+))?$");
                        if (!press.Success)
                        {
                            return "Bad command: " + line + "\n";
                        }
                        return Press(press.Groups[1].Value, press.Groups[2].Success ? press.Groups[2].Value.Trim().Trim('"') : null,
                            press.Groups[3].Success ? int.Parse(press.Groups[3].Value, CultureInfo.InvariantCulture) : 0);
                    case "type":
                        string text = line.TrimStart().Length > 4 ? line.TrimStart().Substring(5) : string.Empty;
                        if (!Engine.TypeText(text))
                        {
                            return "No active InputField\n";
                        }
                        Engine.RunFrame();
                        return string.Empty;
                    case "background":
                    case "resume":
                        Engine.SetInBackground(parts[0] == "background");
                        Engine.RunFrame();
                        return string.Empty;
                    case "show":
                        return Show();
                    case "back":
                        Engine.PressKey(KeyCode.Escape);
                        Engine.RunFrame();
                        return string.Empty;
                    case "quit":
                        Application.Quit();
                        return string.Empty;
                    default:
                        return "Unknown command: " + parts[0] + " (wait SECONDS, press Component.Method[(ARG)] [index], type TEXT, back, background, resume, show, quit)\n";
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
            {
                return "Bad command: " + line + "\n";
            }
        }

        private static string Press(string target, string argument, int index)
        {
            int dot = target.LastIndexOf('.');
            if (dot <= 0)
            {
                return "press needs Component.Method\n";
            }
            string typeName = target.Substring(0, dot);
            string methodName = target.Substring(dot + 1);
            Type type = FindType(typeName);
            if (type == null)
            {
                return "No component type " + typeName + "\n";
            }
            List<Component> instances = Engine.FindAll<Component>().Where(c => type.IsInstanceOfType(c)).ToList();
            if (index >= instances.Count)
            {
                return "No active " + typeName + " [" + index + "]\n";
            }
            object[] args = null;
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).OrderBy(m => m.GetParameters().Count(p => !p.HasDefaultValue))
                .FirstOrDefault(m => m.Name == methodName && Arguments(m, argument, out args));
            if (method == null)
            {
                return "No public handler " + target + "(" + argument + ")\n";
            }
            // Nothing takes a tap while the game blocks input
            if (!ManagerCollection.Get<InputManager>().IsEnabled)
            {
                return "Input is blocked: the tap does nothing\n";
            }
            string covered = WiredButton.Covered(instances[index], methodName);
            if (covered != null)
            {
                return covered;
            }
            try
            {
                string refusal = instances[index] is BasePresent courier && methodName == nameof(BasePresent.PresentTapped)
                    ? TapCourier(courier)
                    : WiredButton.Tap(instances[index], method, args);
                if (refusal == string.Empty)
                {
                    method.Invoke(instances[index], args);
                }
                else if (refusal != null)
                {
                    return refusal;
                }
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            Engine.RunFrame();
            return string.Empty;
        }

        // A courier takes a tap through the dungeon's tap area, where it stands on the screen: PresentManager.PresentAreaTapped
        // passes over a courier already tapped or leaving.
        private static string TapCourier(BasePresent courier)
        {
            Vector3 viewport = SingletonInstance<Cameras>.Instance.EnvironmentCamera.WorldToViewportPoint(courier.CharacterBounds.GetBounds().center);
            var screen = new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f);
            return ManagerCollection.Get<PresentManager>().PresentAreaTapped(screen) ? null : "The courier takes no tap\n";
        }

        // The handler's arguments: the button's constant for the first parameter, if it has one, and the defaults for the rest
        // (each parameter's type's default where it has none of its own).
        private static bool Arguments(MethodInfo method, string argument, out object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            args = parameters.Select(p => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            if (argument == null)
            {
                return true;
            }
            if (parameters.Length == 0 || parameters.Skip(1).Any(p => !p.HasDefaultValue))
            {
                return false;
            }
            Type type = parameters[0].ParameterType;
            try
            {
                args[0] = type == typeof(string) ? argument
                    : type.IsEnum ? Enum.Parse(type, argument, true)
                    : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
            {
                return false;
            }
        }

        private static Type FindType(string name)
        {
            Assembly.Load("Game");
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetTypes().FirstOrDefault(t => (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t));
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private static string Show()
        {
            var sb = new StringBuilder();
            SceneTransitionManager transitions = SingletonInstance<SceneTransitionManager>.Instance;
            if (transitions != null && transitions.CurrentPopupOrSectionType != PopupType.None)
            {
                sb.Append("Popup: ").Append(transitions.CurrentPopupOrSectionType).Append('\n');
            }
            foreach (Text text in Engine.FindAll<Text>())
            {
                if (text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text))
                {
                    sb.Append(text.name).Append(": ").Append(text.text).Append('\n');
                }
            }
            return sb.ToString();
        }
    }
}
