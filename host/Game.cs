// The game's start: registers the scenes, builds the prefabs, loads scene 0 and takes the player's
// typed commands in place of a keyboard, mouse or touch screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Game
    {
        internal static Prefabs prefabs;
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static void Main(string[] args)
        {
            int prefs = Array.IndexOf(args, "--prefs");
            // "--prefs" takes the argument after it as the settings file. If it is the last
            // argument, it is ignored and the default path stays.
            Start(args.Contains("--touch"), prefs >= 0 && prefs + 1 < args.Length ? args[prefs + 1] : null);
            string line;
            // Input ends when the engine asks to quit, when input runs out, or on the line "quit".
            // A bad number in a command only prints a message, so the session goes on.
            while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try { Command(line, Console.Out); }
                catch (FormatException) { Console.WriteLine("Not a number in: " + line.Trim()); }
            }
            // Saved after the loop, so settings changed during the session are kept however the
            // loop ended.
            PlayerPrefs.Save();
        }

        // Starts the game afresh: the mobile build when touch is set; saved settings at prefsPath if given.
        public static void Start(bool touch = false, string prefsPath = null)
        {
            // Both resets come first, so a second Start begins from an empty engine rather than on
            // top of the last game.
            EngineHost.Reset();
            Everyplay.Reset();
            // The path is set before scene 0 loads.
            if (prefsPath != null) PlayerPrefs.path = prefsPath;
            prefabs = new Prefabs();
            new Scenes(prefabs, touch);
            EngineHost.LoadNow(0);
        }

        public static void Command(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "wait":
                    // Seconds become 60 steps each, rounded. For example, "wait 0.5" runs 30
                    // steps.
                    EngineHost.Run((int)Math.Round(float.Parse(rest, inv) * 60));
                    break;
                case "click":
                    var button = Find<Button>(rest, output);
                    if (button == null) break;
                    // A click is sent as down, up and then click, at the button's own position.
                    var data = new PointerEventData(EventSystem.current) { position = button.transform.position };
                    foreach (var h in button.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                    foreach (var h in button.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                    foreach (var h in button.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
                    break;
                case "slide":
                    // The last word is the value and the words between are the name. For example,
                    // "slide Music Volume 0.3" looks for "Music Volume".
                    var slider = Find<Slider>(string.Join(" ", words.Skip(1).Take(words.Length - 2)), output);
                    if (slider != null) slider.value = float.Parse(words.Last(), inv);
                    break;
                case "key":
                    if (Enum.TryParse(rest, true, out KeyCode key)) Input.PressKey(key);
                    else output.WriteLine("No such key: " + rest);
                    break;
                case "axis":
                    Input.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), float.Parse(words.Last(), inv));
                    break;
                case "drag":
                    // The last two words are the x and y position; the words before them are the
                    // name.
                    var target = Find<Transform>(string.Join(" ", words.Skip(1).Take(words.Length - 3)), output);
                    if (target == null) break;
                    var drag = new PointerEventData(EventSystem.current) { position = new Vector2(float.Parse(words[words.Length - 2], inv), float.Parse(words.Last(), inv)) };
                    foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(drag);
                    foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(drag);
                    break;
                case "release":
                    var released = Find<Transform>(rest, output);
                    if (released == null) break;
                    // Only pointer-up is sent, with no position.
                    foreach (var h in released.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData(EventSystem.current));
                    break;
                case "show":
                    foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(OnScreen))
                        output.WriteLine(text.name + ": " + text.text);
                    // There may be no current EventSystem, so it is checked before use.
                    var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
                    output.WriteLine("selected: " + (selected ? selected.name : "none"));
                    break;
                default:
                    output.WriteLine("Commands: wait S, click X, slide X V, key K, axis NAME V, drag X x y, release X, show, quit");
                    break;
            }
        }

        // What stands on a closed ribbon is off screen, where no player sees or presses it.
        static bool OnScreen(Component c)
        {
            // An object is hidden if any ancestor, not just itself, is a closed ribbon or ribbon
            // group.
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<MenuRibbonGroup>();
                var ribbon = t.GetComponent<MenuRibbon>();
                if (group && group.state == MenuRibbon.RibbonState.Closed || ribbon && ribbon.state == MenuRibbon.RibbonState.Closed) return false;
            }
            return true;
        }

        // The active object on screen named X or whose label shows X; X#2 is the second such.
        static T Find<T>(string what, TextWriter output) where T : Component
        {
            // A '#' at the very start is part of the name, not a count.
            int nth = 1, hash = what.LastIndexOf('#');
            // A failed TryParse sets nth to 0, so the else branch puts it back to 1. "X#0" and
            // "X#-3" also give the first match, because Skip ignores counts below one.
            if (hash > 0 && int.TryParse(what.Substring(hash + 1), out nth)) what = what.Substring(0, hash);
            else nth = 1;
            // Transforms match by name only; other components also match by the text of any Text
            // under them.
            var found = UnityEngine.Object.FindObjectsOfType<T>().Where(OnScreen).Where(c => c.name == what ||
                c.GetComponentsInChildren<Text>().Any(t => t.text == what) && !(c is Transform)).Skip(nth - 1).FirstOrDefault();
            if (found == null) output.WriteLine("Nothing active called " + what);
            return found;
        }
    }
}
