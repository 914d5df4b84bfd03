/*
 * The start of the client, doing Unity's part and no more: it loads the named scene (Splash,
 * MainGame, WinScreen or LoseScreen), runs frames in real time, and reads typed lines from
 * standard input that do what a user's hand would:
 *
 *   press [@object] Type.Method [argument]   call the public handler the scene wires to a button
 *   type <field> <text>                      type into the input field of that name ("Parent/field"
 *                                            when several share the name); the field
 *                                            "imgui" is the focused text control of the IMGUI screen
 *   toggle <name> [on|off]                   set or flip a toggle
 *   slide <name> <value>                     move a slider
 *   pick <name> <text|index>                 pick a dropdown entry by its text, else its index
 *   row <name>                               pick a row of a list
 *   click <x> <y> | click <text>             click at a point of the IMGUI screen, or on the text
 *                                            or picture it shows there, such as "Fold" or "(PlusOff)"
 *   key <name>                               press a key, such as escape or return
 *   wait <n> | wait <seconds>s               let frames run
 *   show [name]                              print what the screen shows now (only the objects of
 *                                            that name and what they hold, or with "gui" only what
 *                                            the IMGUI layers drew)
 *   quit
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Examples.Player
{
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadScene(args.Length > 0 ? args[0] : "Splash");
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var waitFrames = 1;
            while (!Engine.QuitRequested)
            {
                var started = DateTime.UtcNow;
                Engine.Frame(FrameTime);
                if (--waitFrames <= 0)
                {
                    string line;
                    if (lines.TryTake(out line))
                        waitFrames = Run(line.Trim());
                    else if (lines.IsCompleted)
                        break;
                    else
                        waitFrames = 1;
                }
                var left = TimeSpan.FromSeconds(FrameTime) - (DateTime.UtcNow - started);
                if (left > TimeSpan.Zero)
                    Thread.Sleep(left);
            }
            Console.Out.Flush();
            // Quitting ends the process, as Unity's does, whatever threads the scripts left running.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// Carries out one typed line; answers how many frames to run before the next one.
        /// </summary>
        public static int Run(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
                return 1;
            Console.WriteLine("> " + line);
            var words = line.Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "press": Press(rest); break;
                    case "type": Type(rest); break;
                    case "toggle": Toggle(rest); break;
                    case "slide": Find<Slider>(First(rest)).value = float.Parse(Second(rest), CultureInfo.InvariantCulture); break;
                    case "pick": Pick(rest); break;
                    case "row": Row(rest); break;
                    case "click": Click(rest); break;
                    case "key": Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                    case "wait":
                        return rest.EndsWith("s")
                            ? Math.Max(1, (int)(float.Parse(rest.TrimEnd('s'), CultureInfo.InvariantCulture) / FrameTime))
                            : Math.Max(1, int.Parse(rest));
                    case "show": ScreenText.Print(rest); break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine("? unknown command " + words[0]); break;
                }
            }
            catch (Exception ex)
            {
                var cause = ex is TargetInvocationException ? ex.InnerException : ex;
                Console.WriteLine("? " + cause.Message);
                Console.Error.WriteLine(cause);
            }
            return 1;
        }

        private static string First(string text) { return text.Split(new[] { ' ' }, 2)[0]; }

        private static string Second(string text) { var w = text.Split(new[] { ' ' }, 2); return w.Length > 1 ? w[1] : ""; }

        /// <summary>
        /// Whether the object has that name; "Parent/name" also asks for an ancestor of that name.
        /// </summary>
        private static bool Named(GameObject go, string name)
        {
            var parts = name.Split('/');
            if (go.name != parts[parts.Length - 1])
                return false;
            var ancestor = go.transform.parent;
            for (var i = parts.Length - 2; i >= 0; i--)
            {
                while (ancestor != null && ancestor.name != parts[i])
                    ancestor = ancestor.parent;
                if (ancestor == null)
                    return false;
            }
            return true;
        }

        private static T Find<T>(string name) where T : Component
        {
            var found = Engine.GameObjects.Where(g => g.activeInHierarchy && Named(g, name))
                .Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
            if (found == null)
                throw new InvalidOperationException("no " + typeof(T).Name + " named " + name + " on the screen");
            return found;
        }

        private static void Press(string rest)
        {
            string objectName = null;
            if (rest.StartsWith("@"))
            {
                objectName = First(rest).Substring(1);
                rest = Second(rest);
            }
            var target = First(rest);
            var argument = Second(rest);
            var dot = target.LastIndexOf('.');
            var typeName = target.Substring(0, dot);
            var methodName = target.Substring(dot + 1);
            var component = Engine.GameObjects.Where(g => g.activeInHierarchy && (objectName == null || Named(g, objectName)))
                .SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == typeName);
            if (component == null)
                throw new InvalidOperationException("no " + typeName + (objectName == null ? "" : " on " + objectName) + " on the screen");
            var method = component.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == (argument.Length > 0 ? 1 : 0));
            var parameters = method.GetParameters();
            method.Invoke(component, parameters.Length == 0 ? null : new[] { Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) });
        }

        /// <summary>
        /// Clicks at the point, or in the middle of the topmost drawing of that text.
        /// </summary>
        private static void Click(string rest)
        {
            var xy = rest.Split(' ');
            float x, y;
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                Engine.Click(new Vector2(x, y));
                return;
            }
            var drawn = Engine.Drawn.LastOrDefault(d => d.Value.Replace("\n", " / ") == rest);
            if (drawn.Value == null)
                throw new InvalidOperationException("nothing shows " + rest);
            Engine.Click(drawn.Key.center);
        }

        private static void Type(string rest)
        {
            var name = First(rest);
            var text = Second(rest);
            if (name == "imgui")
            {
                Engine.Type(text);
                return;
            }
            var field = Find<InputField>(name);
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        private static void Toggle(string rest)
        {
            var toggle = Find<UnityEngine.UI.Toggle>(First(rest));
            var value = Second(rest);
            toggle.isOn = value == "" ? !toggle.isOn : value == "on";
        }

        private static void Pick(string rest)
        {
            var dropdown = Find<Dropdown>(First(rest));
            var choice = Second(rest);
            var index = dropdown.options.FindIndex(o => o.text == choice);
            dropdown.value = index >= 0 ? index : int.Parse(choice);
        }

        private static void Row(string rest)
        {
            var row = Find<GUI2TableRowManager>(rest);
            if (row is OrganizationListEntryManager)
                ((OrganizationListEntryManager)row).SetToggleValue();
            else if (row is MenuListEntryManager)
                ((MenuListEntryManager)row).SelectEntry();
            else if (row is TournamentListEntryManager)
                ((TournamentListEntryManager)row).SelectEntry();
        }
    }
}
