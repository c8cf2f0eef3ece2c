// Stand-in for the Unity player: the host's part and nothing more. It sets the data folder, starts the
// game server stand-in on 127.0.0.1 and points the code's server host at it, loads build scene 0 from
// the scene table, runs the [RuntimeInitializeOnLoadMethod] methods where Unity does (after the first
// scene's Awake, before Start), drives the frame loop at about 60 frames a second, and reads typed
// commands from standard input, one a line:
//   dump [all]         the loaded scenes' active objects as an indented tree (the renderer's stand-in);
//                      `all` shows every object, inactive ones too
//   click NAME         clicks the active Button, Toggle or pointer handler whose object name or text is NAME
//                      (NAME#N: the Nth object of that name in the dump's order): the finger goes down there
//                      a frame before the click and lets go with it
//   type NAME TEXT     sets an InputField's text and ends the edit
//   drag FROM TO       drags the object FROM onto the object TO (names as in `dump all`, NAME#N as for click):
//                      the finger goes down on FROM, moves to TO and lets go there, the event system's drag with it
//   wait SECONDS       lets the game run that long before the next command
//   scene NAME         loads a scene of the build list by name, as the editor's play button does
//   quit               (end of input quits too)
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault()
                ?? Environment.GetEnvironmentVariable("UNITY_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "player-data");
            using var player = new Player(data, Console.Out);
            player.Start();
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.In.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            player.Run(lines);
            return 0;
        }
    }

    public sealed class Player : IDisposable
    {
        public const string ServerHost = "app.gameserver.example";
        readonly TextWriter output;
        readonly string dataDir;
        public GameServer.Server Server { get; private set; }
        float waitUntil;
        string waitFor;
        // The frame by which a click's or drag's finger has lifted: the next command waits for it.
        int fingerLifted;
        // What the finger does before a coming frame: (the frame count it waits for, the move).
        readonly System.Collections.Generic.List<(int frame, Action act)> later = new System.Collections.Generic.List<(int, Action)>();
        bool quit;

        public Player(string dataDir, TextWriter output)
        {
            this.dataDir = Path.GetFullPath(dataDir);
            this.output = output;
        }

        public void Start()
        {
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("UNITY_DATA_DIR", dataDir);
            Server = new GameServer.Server(Path.Combine(dataDir, "server"));
            Server.Start();
            Environment.SetEnvironmentVariable("UNITY_HOSTS", $"{ServerHost}=127.0.0.1:{Server.Port}");
            Engine.Reset();
            SceneTable.Register();
            var assembly = typeof(SceneBuildIndex).Assembly;
            var init = assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null).ToList();
            foreach (var (m, a) in init.Where(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)) Call(m);
            // The one event system the scenes' input goes through. Each scene's root controller turns
            // off the event systems among its scene's roots, so this one sits below a root of its own.
            var app = new GameObject("App");
            UnityEngine.Object.DontDestroyOnLoad(app);
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem)).transform.SetParent(app.transform);
            SceneManager.LoadScene(0);
            Engine.LoadPendingScenes();
            foreach (var (m, a) in init.Where(x => x.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad)) Call(m);
        }

        static void Call(MethodInfo m)
        {
            try { m.Invoke(null, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine($"Exception in {m.DeclaringType}.{m.Name}: {e.InnerException}"); }
        }

        // Runs frames and the commands as they come, until quit or the end of input.
        public void Run(BlockingCollection<string> commands)
        {
            while (!quit && !Engine.QuitRequested)
            {
                var start = Time.realtimeSinceStartup;
                if (waitFor != null && (Finder.Clickable(waitFor).Any() || Finder.Object(waitFor) != null))
                {
                    output.WriteLine($"found {waitFor}");
                    (waitFor, waitUntil) = (null, start);
                }
                if (start >= waitUntil && Engine.FrameCount >= fingerLifted)
                {
                    if (waitFor != null) output.WriteLine($"not found: {waitFor}");
                    waitFor = null;
                    if (commands.TryTake(out var line)) { Execute(line); continue; }
                    if (commands.IsCompleted) break;
                }
                foreach (var due in later.Where(l => Engine.FrameCount >= l.frame).ToList()) { later.Remove(due); due.act(); }
                Engine.Frame();
                int rest = (int)((1f / 60f - (Time.realtimeSinceStartup - start)) * 1000);
                if (rest > 0) Thread.Sleep(rest);
            }
            Engine.SendToAll("OnApplicationQuit");
        }

        public void Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": break;
                case "dump": Dump.Write(output, arg == "all"); break;
                case "click":
                    // As a finger taps: Input reports it down the next frame; the click and the finger's lift come
                    // after that frame, and the next command waits for them. The first candidate that takes the tap
                    // (one under a blocking layer doesn't); one that destroys itself as it is clicked, or that the
                    // finger's touch took away (a tap-to-close layer), took it too.
                    var candidates = Finder.Clickable(arg).ToList();
                    if (candidates.Count == 0) { output.WriteLine($"nothing to click: {arg}"); break; }
                    Vector2 at = candidates[0].transform.position;
                    Engine.SetPointer(at, true);
                    int down = Engine.FrameCount;
                    later.Add((down + 1, () =>
                    {
                        bool clicked = candidates.Any(g => !g || UnityEngine.EventSystems.EventSystem.Click(g));
                        output.WriteLine(clicked ? $"clicked {arg}" : $"nothing to click: {arg}");
                        output.Flush();
                        Engine.SetPointer(at, false);
                    }));
                    fingerLifted = down + 2;
                    break;
                case "type":
                    var words = arg.Split(' ', 2);
                    var field = Finder.Field(words[0]);
                    output.WriteLine(field != null && UnityEngine.EventSystems.EventSystem.Type(field, words.Length > 1 ? words[1] : "")
                        ? $"typed into {words[0]}" : $"no input field: {words[0]}");
                    break;
                case "drag":
                    var ends = arg.Split(' ', 2);
                    var (from, to) = (Finder.Object(ends[0]), ends.Length > 1 ? Finder.Object(ends[1]) : null);
                    if (from == null || to == null) { output.WriteLine($"nothing to drag: {arg}"); break; }
                    Vector2 a = OnScreen(from), b = OnScreen(to);
                    var steps = UnityEngine.EventSystems.EventSystem.Drag(from, b - a);
                    output.WriteLine($"dragged {ends[0]} to {ends[1]}");
                    // Down on FROM the next frame, moved to TO the frame after, let go there the one after that;
                    // the event system's steps go with the finger.
                    Engine.SetPointer(a, true);
                    steps.MoveNext();
                    int now = Engine.FrameCount;
                    later.Add((now + 1, () => { Engine.SetPointer(b, true); steps.MoveNext(); }));
                    later.Add((now + 2, () => { Engine.SetPointer(b, false); steps.MoveNext(); }));
                    // The next command waits for the finger to lift, so that drags in a row are each one of their own.
                    fingerLifted = now + 3;
                    break;
                case "wait":
                    waitUntil = Time.realtimeSinceStartup + float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "waitfor":
                    // Until an active object (or a control so labelled) of that name is there, for at most SECONDS.
                    var (name, most) = (arg.Substring(0, arg.LastIndexOf(' ')), arg.Substring(arg.LastIndexOf(' ') + 1));
                    waitFor = name;
                    waitUntil = Time.realtimeSinceStartup + float.Parse(most, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "scene":
                    // A scene of the build list by name, as the editor's play button starts one: the game's own
                    // loader loads it alone (by its path where it has one, as the code names the scenes it loads)
                    // and hands its root controller nothing.
                    if (SceneBuildIndex.SceneIndex.ContainsKey(arg)) Y3.Scene.SceneTransfer.LoadSceneSingle(SceneTable.PathOf(arg) ?? arg);
                    output.WriteLine(SceneBuildIndex.SceneIndex.ContainsKey(arg) ? $"loading {arg}" : $"no scene in the build list: {arg}");
                    break;
                case "quit": quit = true; break;
                default: output.WriteLine("commands: dump [all], click NAME, type NAME TEXT, drag FROM TO, wait SECONDS, waitfor NAME SECONDS, scene NAME, quit"); break;
            }
            output.Flush();
        }

        // Where the main camera shows an object on the screen.
        static Vector2 OnScreen(GameObject go) => Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;

        public void Dispose() => Server?.Dispose();
    }
}
