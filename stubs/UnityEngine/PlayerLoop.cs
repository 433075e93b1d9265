// Stand-in for the engine's player loop: frames at a steady rate, with typed commands in place of
// the touch screen, the Back key and the motion sensor.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FRAME_TIME = 1f / 30f;

        // A new, empty scene whose saved settings live in folder.
        public static void Open(string folder)
        {
            foreach (var root in Scene.roots.ToList()) Object.Destroy(root.gameObject);
            Scene.coroutines.Clear();
            Time.time = 0;
            Input.gyro.attitude = Quaternion.identity;
            AudioListener.volume = 1f;
            PlayerPrefs.Open(folder);
        }

        // Runs frames in real time, one typed command a frame, until quit or the end of input.
        public static void Run(TextReader input)
        {
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            while (true)
            {
                if (commands.TryTake(out var command) && !Command(command)) break;
                Frame(FRAME_TIME);
                var wait = Time.time - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            PlayerPrefs.Save();
        }

        // Advances the clock by seconds and runs one frame: Start, Update, then coroutines.
        public static void Frame(float seconds)
        {
            Time.time += seconds;
            Scene.frame++;
            var behaviours = Scene.ActiveObjects().SelectMany(go => go.components).OfType<MonoBehaviour>().Where(mb => mb.enabled).ToList();
            foreach (var mb in behaviours.Where(mb => !mb.started && mb.gameObject.activeInHierarchy))
            {
                mb.started = true;
                mb.Send("Start");
            }
            // Only Start and Update are sent each frame, unlike Unity, which also sends
            // FixedUpdate and LateUpdate.
            foreach (var mb in behaviours.Where(mb => mb.started && mb.gameObject.activeInHierarchy)) mb.Send("Update");
            foreach (var c in Scene.coroutines.ToList().Where(c => !c.done && !c.Waiting)) c.Step();
            Scene.coroutines.RemoveAll(c => c.done);
            Input.touched = Input.backPressed = false;
        }

        // Applies one typed command; false on quit.
        public static bool Command(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = words.FirstOrDefault() ?? "";
            var rest = line.Trim().Length > verb.Length ? line.Trim().Substring(verb.Length).Trim() : "";
            switch (verb)
            {
                case "": break;
                case "quit": return false;
                case "show": Console.Write(Show()); break;
                case "tap": Input.touched = true; break;
                case "back": Input.backPressed = true; break;
                case "tilt" when float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var degrees):
                    // Held degrees from pointing down, as the game turns the attitude back.
                    Input.gyro.attitude = Quaternion.Euler(degrees - 90f, 0, 0);
                    break;
                case "press":
                    var button = Find<Button>(rest);
                    if (button == null) Console.WriteLine("No button " + rest + " on the screen");
                    else button.onClick.Invoke();
                    break;
                case "type" when words.Length > 1:
                    var field = Find<InputField>(words[1]);
                    if (field == null) { Console.WriteLine("No field " + words[1] + " on the screen"); break; }
                    var text = words.Length > 2 ? words[2] : "";
                    field.text = field.characterLimit > 0 && text.Length > field.characterLimit ? text.Substring(0, field.characterLimit) : text;
                    field.onEndEdit.Invoke(field.text);
                    break;
                default:
                    Console.WriteLine("Commands: show, press NAME, type NAME TEXT, tap, back, tilt DEGREES, quit");
                    break;
            }
            return true;
        }

        private static T Find<T>(string name) where T : Component =>
            Scene.ActiveObjects().Where(go => go.name == name).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

        // The active objects that show something, indented under their parents.
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var root in Scene.roots.ToList()) Show(root, 0, sb);
            return sb.ToString();
        }

        private static bool Show(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy) return false;
            var line = new StringBuilder(new string(' ', 2 * depth) + go.name);
            var text = go.GetComponent<Text>();
            var field = go.GetComponent<InputField>();
            var image = go.GetComponent<Image>();
            var animator = go.GetComponent<Animator>();
            if (text != null) line.Append($": \"{text.text}\" ({text.font?.name}, {text.color})");
            if (field != null) line.Append($": [{field.text}]");
            if (go.GetComponent<Button>() != null) line.Append(" (button)");
            if (image != null) line.Append($" (image {image.color})");
            if (Math.Abs(t.rotation.z) > 0.01f) line.Append($" (tilted {t.rotation.z:0.0}°)");
            if (animator?.lastTrigger != null && t.childCount == 0) line.Append($" ({animator.lastTrigger})");
            var below = new StringBuilder();
            bool shown = false;
            foreach (var child in t.children.ToList()) shown |= Show(child, depth + 1, below);
            if (!shown && text == null && field == null && image == null) return false;
            sb.AppendLine(line.ToString()).Append(below);
            return true;
        }
    }
}
