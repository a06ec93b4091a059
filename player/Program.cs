// The start: builds the main scene, then runs frames and injects input from commands read one a
// line from standard input (wait, down, drag, up, send, dump, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Builds the scene from the command-line options, then runs one command per input line.
        /// The run ends when a command returns false, the game asks to quit, or standard input
        /// ends, and the exit code is always 0.
        /// </summary>
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Start(args);
            string line;
            // QuitRequested is checked before each read, so a quit raised while loading or by the
            // last command ends the run without waiting for more input.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Execute(line)) break;
            }
            return 0;
        }

        /// <summary>Resets the engine and loads the scene with the given options.</summary>
        public static void Start(params string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            // Options are read as name-value pairs with their leading dashes dropped, so "--seed 7
            // -side B" gives seed=7 and side=B. A last name with no value is ignored, and a
            // repeated name keeps its last value.
            for (int i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
            Engine.Reset();
            if (options.TryGetValue("seed", out string seed)) UnityEngine.Random.InitState(int.Parse(seed));
            if (options.TryGetValue("prefs", out string prefs)) PlayerPrefs.Load(prefs);
            // Ad fill is on unless ad-fill is exactly "no".
            NativeAds.Register(!options.TryGetValue("ad-fill", out string fill) || fill != "no");
            // This subscription has to come after Engine.Reset, which clears BeforeFrame; from
            // here on NativeAds.Pump runs at the start of every frame.
            Engine.BeforeFrame += NativeAds.Pump;
            // isCheck is true only for side B, and videoWatched is true unless video is exactly
            // "failed", so a missing video option counts as watched.
            com.company.product.OverrideUnityActivity.instance = new com.company.product.OverrideUnityActivity
            {
                isCheck = options.TryGetValue("side", out string side) && side == "B",
                videoWatched = !options.TryGetValue("video", out string video) || video != "failed"
            };
            // Without a server option this leaves null, and Scene.Load then keeps the default
            // domain.
            options.TryGetValue("server", out string server);
            Scene.Load(server);
        }

        /// <summary>Runs one command; false ends the run.</summary>
        public static bool Execute(string line)
        {
            // Runs of spaces collapse, so the arguments are simply the words after the command.
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            switch (parts[0])
            {
                case "wait":
                    // The seconds become whole frames of 1/60 s, so "wait 0.5" runs 30 frames.
                    Engine.Run(Number(parts[1]));
                    break;
                case "down":
                    Pointer(EventType.MouseDown, parts);
                    break;
                case "drag":
                    Pointer(EventType.MouseDrag, parts);
                    break;
                case "up":
                    Pointer(EventType.MouseUp, parts);
                    break;
                case "send":
                    // Everything after the method name is joined into one string with single
                    // spaces; with no third word the message carries null.
                    Send(parts[1], parts[2], parts.Length > 3 ? string.Join(" ", parts, 3, parts.Length - 3) : null);
                    break;
                case "dump":
                    Dump();
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
            // A command that made the game quit also ends the run.
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same on every system locale.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Pointer(EventType type, string[] parts)
        {
            // x and y are screen pixels with y up, as Input.mousePosition counts them. IMGUI
            // events count y down, so with a screen height of 1920 a y of 100 becomes 1820.
            float x = Number(parts[1]), y = Number(parts[2]);
            Input.mousePosition = new Vector3(x, y, 0);
            Event.current = new Event { type = type, mousePosition = new Vector2(x, Screen.height - y) };
            // The event is handled at once through OnGUI, not at the next frame; frames run only
            // on wait.
            Engine.SendGUI();
        }

        /// <summary>
        /// Looks for the first script on the object that has a one-parameter method of that name
        /// and converts the text to that parameter's type. Enum names go through Enum.Parse and
        /// other types convert invariantly, so "2.5" becomes 2.5 for a float. If no script matches,
        /// the text goes out as a string.
        /// </summary>
        static void Send(string path, string method, string value)
        {
            GameObject go = GameObject.Find(path);
            if (go == null)
            {
                Console.WriteLine("no active object " + path);
                return;
            }
            object arg = value;
            foreach (Component c in go.GetComponents(typeof(MonoBehaviour)))
            {
                MethodInfo m = Engine.FindMethod(c.GetType(), method);
                ParameterInfo[] ps = m == null ? null : m.GetParameters();
                if (ps != null && ps.Length == 1 && value != null)
                {
                    arg = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, value) : Convert.ChangeType(value, ps[0].ParameterType, CultureInfo.InvariantCulture);
                    break;
                }
            }
            go.SendMessage(method, arg);
        }

        /// <summary>
        /// Gives the path from the root with a leading slash, such as /Canvas/Menu, which is the
        /// root form Engine.Find accepts.
        /// </summary>
        static string Path(Transform t) { return (t.parent == null ? "" : Path(t.parent)) + "/" + t.gameObject.name; }

        /// <summary>The screen as text: active objects with their texts, fills and sliders, then the cubes.</summary>
        public static void Dump()
        {
            // Objects are listed in scene order and inactive ones are skipped. Any object carrying
            // the global Collider component is printed as a cube line after all the others, with
            // its tag, its world position and its screen position from the main camera.
            StringBuilder sb = new StringBuilder();
            Camera cam = Camera.main;
            sb.AppendLine("time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " timeScale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
            List<string> cubes = new List<string>();
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (go.GetComponent<global::Collider>() != null)
                {
                    Vector3 p = go.transform.position, s = cam.WorldToScreenPoint(p);
                    cubes.Add(string.Format(CultureInfo.InvariantCulture, "cube {0} at ({1:F2}, {2:F2}, {3:F2}) screen ({4:F0}, {5:F0})", go.tag, p.x, p.y, p.z, s.x, s.y));
                    continue;
                }
                sb.Append(Path(go.transform));
                UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
                if (text != null) sb.Append(" text \"").Append(text.text).Append('"');
                UnityEngine.UI.Image image = go.GetComponent<UnityEngine.UI.Image>();
                // Fill is shown only below 1, so a full image prints no fill.
                if (image != null && image.fillAmount < 1f) sb.Append(" fill ").Append(image.fillAmount.ToString("F2", CultureInfo.InvariantCulture));
                if (image != null && image.sprite != null) sb.Append(" sprite ").Append(image.sprite.texture.width).Append('x').Append(image.sprite.texture.height);
                UnityEngine.UI.Slider slider = go.GetComponent<UnityEngine.UI.Slider>();
                if (slider != null) sb.Append(" value ").Append(slider.value.ToString("F3", CultureInfo.InvariantCulture));
                Vector3 e = go.transform.eulerAngles;
                // Rotation is printed only when at least one angle is non-zero.
                if (e != Vector3.zero) sb.Append(string.Format(CultureInfo.InvariantCulture, " rotation ({0:F1}, {1:F1}, {2:F1})", e.x, e.y, e.z));
                // TrimEnd drops the trailing space when a shown web view has an empty url.
                foreach (UniWebView w in go.GetComponents<UniWebView>()) sb.Append(w.visible ? (" web view shown " + w.url).TrimEnd() : " web view hidden");
                sb.AppendLine();
            }
            foreach (string c in cubes) sb.AppendLine(c);
            Console.Write(sb.ToString());
        }
    }
}
