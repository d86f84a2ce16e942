using ActTransmission;
using EscapeSystem;
using GameExtention;
using Server;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Does Unity's part for one stage: registers the stage's scene and the shared "UI" scene, loads
    /// the stage (its GameStageNN starts through the engine), runs frames, turns the player's
    /// commands into taps on the pointer or clicks through UICamera, and reports what changed.
    /// </summary>
    public class Player
    {
        private const float MaxSettle = 30f;
        private readonly TextWriter output;
        private readonly Dictionary<Animator, string> animations = new Dictionary<Animator, string>();
        private readonly HashSet<UITweener> moving = new HashSet<UITweener>();
        private string lastline = string.Empty, lastview, lastitems, lastfire, lastclear, lastmenu;
        private bool lastfade;
        private List<Component> loaded = new List<Component>();

        public int Stage { get; private set; }
        public bool Quit { get; private set; }

        /// <param name="lists">scene lists built after the stage's own (a variant of its objects), and
        /// KEY=VALUE player settings stored before the stage loads</param>
        public Player(int stage, TextWriter output, params string[] lists)
        {
            Stage = stage;
            // What the stand-ins print (ads, web view, server, logs) goes to the same output.
            this.output = TextWriter.Synchronized(output);
            Console.SetOut(this.output);
            GameServer.Start(DataTransmission.ServerUrl);
            string id = stage.ToString("00");
            Engine.Reset();
            AudioController.Played.Clear();
            foreach (var setting in lists.Where(l => l.Contains('=')).Select(l => l.Split(new[] { '=' }, 2)))
            {
                PlayerPrefs.SetString(setting[0], setting[1]);
            }
            lists = lists.Where(l => !l.Contains('=')).ToArray();
            SceneManager.AddToBuild("Stage" + id, stage, () => new SceneList(id).Build(new[] { "Stage", "Stage" + id }.Concat(lists).ToArray()));
            SceneManager.AddToBuild("UI", 100, () => new SceneList(id).Build("UI"));
            SceneManager.LoadScene("Stage" + id);
            Settle();
            Report();
        }

        public BaseGameManager Manager { get { return BaseGameManager.Instance; } }

        private UIManager UIRoot { get { return Manager.GetUIManager; } }

        /// <summary>Runs one command as the player gives it and reports what changed.</summary>
        public void Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            string command = parts[0], arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (command)
            {
                case "": return;
                case "tap": Tap(arg); break;
                case "drag": Drag(arg); break;
                case "item": Item(arg); break;
                case "left": Click("UI Root/ToolBar/Bottom/Left"); break;
                case "right": Click("UI Root/ToolBar/Bottom/Right"); break;
                case "close": Click("UI Root/ToolBar/Bottom/Close"); break;
                case "send": Click("UI Root/TextWindow/Body/Send"); break;
                case "menu": Click("UI Root/ToolBar/Top/Home"); break;
                case "back": Click("UI Root/Menu/Body/Back"); break;
                case "hint": Click("UI Root/Menu/Body/Hint"); break;
                case "answer": Click("UI Root/Menu/Body/Answer"); break;
                case "home":
                case "select":
                case "mail":
                    string name = char.ToUpper(command[0]) + command.Substring(1);
                    Click(UIRoot.GetStageClear.IsActive ? "UI Root/StageClear/Body/" + name : "UI Root/Menu/Body/" + name);
                    break;
                case "pause": Engine.ApplicationPause(true); break;
                case "resume": Engine.ApplicationPause(false); break;
                case "wait": Frames(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "quit": Quit = true; return;
                default: output.WriteLine("unknown command: " + command); return;
            }
            Settle();
            Report();
        }

        /// <summary>A tap on the named object in view: the open close-up, else the background in the centre.</summary>
        private void Tap(string name)
        {
            var target = InView(name);
            if (target == null) return;
            var point = target.bounds.center;
            Input.SetPointer(point, true);
            Frame();
            Input.SetPointer(point, false);
            Frame();
        }

        /// <summary>A drag, `drag NAME DX DY`: press on the object, move the pointer by DX,DY over a few frames, release.</summary>
        private void Drag(string arg)
        {
            var parts = arg.Split(' ');
            var target = InView(parts[0]);
            if (target == null) return;
            var point = target.bounds.center;
            var by = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0);
            Input.SetPointer(point, true);
            Frame();
            for (int i = 1; i <= 5; i++)
            {
                Input.SetPointer(point + by * (i / 5f), true);
                Frame();
            }
            Input.SetPointer(point + by, false);
            Frame();
        }

        private Collider2D InView(string name)
        {
            var up = Manager.GetUpScreen;
            Transform view = up.IsUp ? up.GetUpObj(up.GetUpName).transform : CurrentBackground();
            var target = view.GetComponentsInChildren<Collider2D>(false)
                .FirstOrDefault(c => c.name == name || Path(c.transform).EndsWith("/" + name));
            if (target == null) output.WriteLine("nothing named " + name + " in view");
            return target;
        }

        private void Item(string tag)
        {
            int index = Manager.GetItem.ItemTags.IndexOf(tag);
            if (index < 0)
            {
                output.WriteLine("no item " + tag);
                return;
            }
            UICamera.Notify(Manager.GetItem.transform.GetChild(index).gameObject, "OnClick");
        }

        private void Click(string path)
        {
            var go = Find(SceneManager.GetSceneByName("UI"), path);
            if (go == null || !go.activeInHierarchy)
            {
                output.WriteLine("no " + path.Substring(path.LastIndexOf('/') + 1) + " button on screen");
                return;
            }
            UICamera.Notify(go, "OnClick");
        }

        private static GameObject Find(Scene scene, string path)
        {
            var names = path.Split('/');
            var root = scene.GetRootGameObjects().FirstOrDefault(r => r.name == names[0]);
            var t = root?.transform.Find(string.Join("/", names.Skip(1)));
            return t?.gameObject;
        }

        private Transform CurrentBackground()
        {
            var bg = Manager.GetBgObj;
            return bg.transform.Find(bg.GetLocationName + "/" + bg.GetBgName);
        }

        private static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        private void Frames(float seconds)
        {
            for (float t = 0; t < seconds; t += Engine.FrameTime) Frame();
        }

        private void Frame()
        {
            Engine.Frame();
            loaded = AllLoaded();
            Observe();
        }

        /// <summary>Runs frames until nothing in the stage moves any more (the sky's drift aside).</summary>
        private void Settle()
        {
            int quiet = 0;
            for (float t = 0; t < MaxSettle && quiet < 3; t += Engine.FrameTime)
            {
                Frame();
                quiet = Moving() ? 0 : quiet + 1;
            }
        }

        private bool Moving()
        {
            if (Engine.MovingCoroutineOwners.Any(o => !Ambient(o))) return true;
            return Loaded<UITweener>().Any(t => t.enabled && t.style == UITweener.Style.Once && !Ambient(t))
                || Loaded<Animator>().Any(a => a.IsPlaying && a.isActiveAndEnabled)
                || Loaded<ParticleSystem>().Any(p => p.isPlaying && !p.loop && p.gameObject.activeInHierarchy && !Ambient(p));
        }

        private static bool Ambient(Component c)
        {
            return Path(c.transform).StartsWith("Stage/BgEffect");
        }

        /// <summary>The components of the loaded scenes as the last frame left them, gathered once a frame.</summary>
        private IEnumerable<T> Loaded<T>() { return loaded.OfType<T>(); }

        private static List<Component> AllLoaded()
        {
            var all = new List<Component>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects()) all.AddRange(root.GetComponentsInChildren<Component>(true));
            }
            return all;
        }

        /// <summary>What is seen frame by frame: each text line, animations started, tweens that ran.</summary>
        private void Observe()
        {
            if (Manager == null || UIRoot == null) return;
            var window = UIRoot.GetTextWindow;
            var label = window.GetComponentInChildren<UITextWindowLabel>(true).Label;
            if (window.IsActive && window.IsWait && !string.IsNullOrEmpty(label) && label != lastline)
            {
                var plate = window.GetComponentInChildren<UITextWindowNamePlate>(true);
                output.WriteLine("text: " + (plate.IsActive && !string.IsNullOrEmpty(plate.Label) ? plate.Label + ": " : "") + label);
            }
            lastline = window.IsActive ? label : string.Empty;
            if (CameraFade.IsActive && !lastfade) output.WriteLine("screen fade");
            lastfade = CameraFade.IsActive;
            foreach (var anima in Loaded<Animator>())
            {
                animations.TryGetValue(anima, out var before);
                if (anima.CurrentState != before && anima.gameObject.activeInHierarchy)
                {
                    output.WriteLine("animation: " + anima.name + " " + anima.CurrentState);
                }
                animations[anima] = anima.CurrentState;
            }
            foreach (var tween in Loaded<UITweener>().Where(t => !Ambient(t) && t.style == UITweener.Style.Once))
            {
                if (tween.enabled && tween.gameObject.activeInHierarchy && moving.Add(tween))
                {
                    output.WriteLine("moving: " + tween.name);
                }
                else if (!tween.enabled) moving.Remove(tween);
            }
        }

        /// <summary>The state after a command, each part printed when it changed.</summary>
        private void Report()
        {
            if (AudioController.Played.Count > 0)
            {
                output.WriteLine("sound: " + string.Join(", ", AudioController.Played));
                AudioController.Played.Clear();
            }
            if (Manager == null || UIRoot == null) return;
            var up = Manager.GetUpScreen;
            Print(ref lastview, up.IsUp ? "close-up: " + up.GetUpName : "background: " + Manager.GetBgObj.GetBgName);
            var items = Manager.GetItem.ItemTags.Select(t => t == Manager.GetItem.SelectTag ? "[" + t + "]" : t);
            Print(ref lastitems, "items: " + (items.Any() ? string.Join(" ", items) : "(none)"));
            Print(ref lastfire, Manager.GetBgEffect.IsDoorFire ? "door fire: lit" : "door fire: out");
            Print(ref lastmenu, UIRoot.GetMenu.IsActive ? "menu: open" : "menu: closed");
            Print(ref lastclear, UIRoot.GetStageClear.IsActive ? "STAGE CLEAR" : string.Empty);
        }

        private void Print(ref string last, string now)
        {
            if (now != last && !string.IsNullOrEmpty(now)) output.WriteLine(now);
            last = now;
        }
    }
}
