// The player's stand-in for the renderer and the pointer: the tree that `dump` prints and the lookup
// of what `click` and `type` reach.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static class Dump
    {
        // Active objects, scene by scene; a branch with nothing to show (no text, picture, control or web view) is
        // left out. `all` shows every object, inactive ones marked; one scaled to nothing (not drawn) is marked.
        public static void Write(TextWriter o, bool all = false)
        {
            foreach (var scene in Engine.Scenes)
            {
                var lines = new List<string>();
                foreach (var root in scene.GetRootGameObjects()) Walk(root, 1, lines, all);
                if (lines.Count > 0) { o.WriteLine($"[{scene.name}]"); foreach (var l in lines) o.WriteLine(l); }
            }
        }

        static bool Walk(GameObject go, int depth, List<string> lines, bool all)
        {
            if (!go.activeInHierarchy && !all) return false;
            int at = lines.Count;
            var own = Describe(go) + (go.activeInHierarchy ? "" : " (inactive)") + (go.transform.localScale == Vector3.zero ? " (scale 0)" : "");
            lines.Add(new string(' ', depth * 2) + go.name + own);
            bool shown = own.Length > 0 || all;
            foreach (Transform child in go.transform) shown |= Walk(child.gameObject, depth + 1, lines, all);
            if (!shown) lines.RemoveRange(at, lines.Count - at);
            return shown;
        }

        static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (var t in go.GetComponents<Text>()) if (t.enabled && !string.IsNullOrEmpty(t.text)) parts.Add($"\"{t.text.Replace("\n", "\\n")}\"");
            foreach (var i in go.GetComponents<Image>()) if (i.enabled && i.sprite != null) parts.Add($"image={i.sprite.name}");
            foreach (var b in go.GetComponents<Button>()) parts.Add(b.IsInteractable() ? "[button]" : "[button, not interactable]");
            foreach (var t in go.GetComponents<Toggle>()) parts.Add(t.isOn ? "[toggle on]" : "[toggle off]");
            foreach (var f in go.GetComponents<InputField>()) parts.Add($"[input \"{f.text}\"]");
            foreach (var w in go.GetComponents<UniWebView>()) parts.Add($"[web {w.url}]");
            if (parts.Count == 0 && go.GetComponents<IPointerClickHandler>().Length > 0) parts.Add("[tap]");
            return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
        }
    }

    public static class Finder
    {
        static IEnumerable<GameObject> Active() =>
            Engine.Scenes.SelectMany(s => s.GetRootGameObjects()).SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);

        static bool Named(GameObject go, string name) =>
            go.name == name || go.GetComponentsInChildren<Text>().Any(t => t.text?.Trim() == name);

        // Candidates for a click, best first: an object name wins over a text, and among equals the
        // last in tree order, as it is drawn on top. NAME#N is the Nth object so named in the dump's
        // order (one of a list of like items), unless an object has that whole name (a list's cells are
        // named "...:#N").
        public static IEnumerable<GameObject> Clickable(string name)
        {
            var all = Active().Where(g => g.GetComponents<Button>().Length > 0 || g.GetComponents<Toggle>().Length > 0
                                          || g.GetComponents<IPointerClickHandler>().Length > 0).Reverse().ToList();
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out var n) && n > 0 && all.All(g => g.name != name))
                return all.Where(g => g.name == name.Substring(0, hash)).Reverse().Skip(n - 1).Take(1);
            return all.Where(g => g.name == name).Concat(all.Where(g => g.name != name && Named(g, name)));
        }

        // Any active object by its name (NAME#N: the Nth so named, in the dump's order), for a drag's ends.
        public static GameObject Object(string name)
        {
            int hash = name.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n) && n > 0 && Active().All(g => g.name != name))
                return Active().Where(g => g.name == name.Substring(0, hash)).Skip(n - 1).FirstOrDefault();
            return Active().FirstOrDefault(g => g.name == name);
        }

        public static GameObject Field(string name)
        {
            var all = Active().Where(g => g.GetComponents<InputField>().Length > 0).ToList();
            return all.LastOrDefault(g => g.name == name) ?? all.LastOrDefault(g => Named(g, name));
        }
    }
}
