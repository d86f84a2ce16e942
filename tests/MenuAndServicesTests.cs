/*
 * Plays stage 1 through Player commands, or through Program.Main with the console redirected, and
 * checks the printed log. The checks cover how ads change around the menu, the web view, mail link
 * and Title load behind the menu buttons, hint text read back from the server's file, and the
 * door's ways to the stage clear. They also cover the full-screen ad after a pause, and presses
 * ignored while a scene fade runs or the clear screen is up. Run hands commands to one player and
 * returns everything written so far with carriage returns removed, so checks on "\n" hold on any
 * platform.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using ActTransmission;
using EscapeSystem.ObjReference;
using Host;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The menu, the hint view with the server stand-in, the door's paths to the stage clear, and
    /// pause and resume, on stage 1.
    /// </summary>
    public class MenuAndServicesTests
    {
        /// <summary>
        /// Returns the whole output since the player was made, not only these commands' output;
        /// later checks use EndsWith to look at the newest lines.
        /// </summary>
        private static string Run(Player player, StringWriter output, params string[] commands)
        {
            foreach (var command in commands) player.Run(command);
            return output.ToString().Replace("\r", "");
        }

        [Fact]
        public void MenuCoversTheStageAndBackRestoresIt()
        {
            var output = new StringWriter();
            var player = new Player(1, output);
            string run = Run(player, output, "menu", "tap ジェム", "right", "back", "tap ジェム", "menu", "back", "send", "menu", "back");
            Assert.Contains("[ad] rectangle shown: レクタングル\n[ad] all banners hidden\nsound: UI_Btn\nmenu: open\n", run);
            // With the menu open, the arrows are covered, so "right" finds no button.
            Assert.Contains("no Right button on screen", run);
            Assert.Contains("[ad] banner shown: 上段バナー\n[ad] banner shown: 下段バナー\n[ad] rectangle hidden: レクタングル", run);
            // The gem's text is printed exactly twice over the two taps.
            Assert.Equal(2, run.Split('\n').Count(l => l == "text: 青く光る宝石だ。どこかにはめられそうだ。"));
            Assert.False(player.Manager.GetUIManager.GetTextWindow.IsActive);
            // The menu opened over the close-up; closing it frees the background.
            Assert.EndsWith("text: 竜の壁画だ。片方の眼がくぼんだままになっている。\nsound: Item_Up_Open\nclose-up: 壁画\n", Run(player, output, "close", "right", "right", "tap 壁画"));
        }

        [Fact]
        public void MenuButtonsReachTheWebViewMailAnswerAndHome()
        {
            string run = Play.Stage(1, "menu", "hint", "back", "answer", "answer", "mail", "home");
            // The query is built by the web view from its getdatas in order: os, stage, adenable,
            // answer. The server address is the setting DataTransmission.ServerUrl.
            Assert.Contains("[webview] show " + DataTransmission.ServerUrl + "/hint?os=android&stage=1&adenable=adon&answer=on", run);
            Assert.Contains("[webview] hide", run);
            Assert.Contains("no Answer button on screen", run);
            Assert.Contains("[url] mailto:?subject=Stage1", run);
            // Title is not added to the build, so "home" prints the scene manager's build-settings
            // error instead of changing scene.
            Assert.Contains("Scene 'Title' couldn't be loaded", run);
        }

        [Fact]
        public void HintTextForAKeyComesFromTheServer()
        {
            var player = new Player(1, new StringWriter());
            var hintview = player.Manager.GetUIManager.GetMenu.GetComponentInChildren<UIHintView>(true);
            // The server's file is tab-separated as stage, key, text. The third field of the first
            // line for stage 1 and key "hint" is what the view must show.
            string served = File.ReadAllLines(Path.Combine("Server", "hints.txt")).First(l => l.StartsWith("1\thint\t")).Split('\t')[2];
            hintview.TextUpdate("hint");
            Assert.Equal(served, hintview.Text);
        }

        [Fact]
        public void DoorWithClearAnimaFadesBeforeTheStageClear()
        {
            var output = new StringWriter();
            var console = System.Console.Out;
            // Main reads its commands from standard input and prints to standard output, so both
            // are redirected. Output is restored in finally, so a failed run doesn't leave later
            // tests writing into this StringWriter.
            System.Console.SetOut(output);
            System.Console.SetIn(new StringReader(string.Join("\n", Play.File(1))));
            try
            {
                // The arguments are the stage number, then clear animation on and two fade times
                // separated by a comma. Main must return 0.
                Assert.Equal(0, Program.Main(new[] { "1", "clearanima=on", "fadetime=1,1.5" }));
            }
            finally
            {
                System.Console.SetOut(console);
            }
            string run = output.ToString().Replace("\r", "");
            Assert.Contains("animation: 脱出ドア ドア開く\nscreen fade\nbackground: ステージクリア", run);
            Assert.EndsWith("STAGE CLEAR\n", run);

            // A device whose locale writes a comma for the decimal point reads the same setting.
            var culture = CultureInfo.CurrentCulture;
            // In fr-FR the comma is the decimal separator. A culture-dependent parse of "0.5,1.5"
            // could read it differently, and the same log lines show it is read the same.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                output = new StringWriter();
                run = Run(new Player(1, output, "clearanima=on", "fadetime=0.5,1.5"), output, Play.File(1));
                Assert.Contains("animation: 脱出ドア ドア開く\nscreen fade\nbackground: ステージクリア", run);
            }
            finally
            {
                // Restored so later tests do not run under fr-FR.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DoorWithoutAnAnimatorFadesToTheStageClear()
        {
            var output = new StringWriter();
            string run = Run(new Player(1, output, "DoorWithoutAnimator"), output, Play.File(1));
            Assert.DoesNotContain("ドア開く", run);
            // Only the output after the last "door fire: lit" is checked, so the fade and the
            // clear background must come after the door fires.
            Assert.Contains("screen fade\nbackground: ステージクリア", run.Substring(run.LastIndexOf("door fire: lit")));
            Assert.EndsWith("STAGE CLEAR\n", run);
        }

        [Fact]
        public void HalfOpenDoorWaitsThenOpensFromPartWay()
        {
            var output = new StringWriter();
            var player = new Player(1, output);
            var door = player.Manager.GetComponentInChildren<EscapeDoor>(true);
            bool halfopen = false;
            door.HalfOpenWait();
            // Registered after HalfOpenWait; a zero-length wait is enough for the callback to run.
            door.SetHalfOpen(() => halfopen = true);
            Run(player, output, "wait 0");
            Assert.True(halfopen);
            door.HalfOpenWait();
            Run(player, output, "wait 0");
            // Opening from the half-open pose plays "途中からドア開く" rather than the full opening, and
            // still ends in STAGE CLEAR.
            door.Open(false);
            string run = Run(player, output, "wait 0");
            Assert.Contains("animation: 脱出ドア 半開き\n", run);
            Assert.Contains("animation: 脱出ドア 半開き(待機)\n", run);
            Assert.Contains("animation: 脱出ドア 途中からドア開く\n", run);
            Assert.EndsWith("STAGE CLEAR\n", run);
        }

        [Fact]
        public void ResumeAfterAPauseShowsOneFullScreenAd()
        {
            // Resuming without a pause shows no full-screen ad.
            Assert.DoesNotContain("full-screen", Play.Stage(1, "resume"));
            string run = Play.Stage(1, "pause", "resume", "resume");
            // Pause and two resumes give exactly one ad line, so only the first resume after a
            // pause shows it.
            Assert.Single(run.Split('\n'), l => l.Trim() == "[ad] full-screen ad shown");
        }

        [Fact]
        public void PressesDuringTheSceneFadeAreIgnored()
        {
            // The first "home" starts the scene fade. Every press after it is ignored, which
            // leaves one load error, two button sounds (menu and the first home), no mail URL and
            // a menu that never closes.
            string run = Play.Stage(1, "menu", "home", "home", "select", "back", "mail").Replace("\r", "");
            Assert.Single(run.Split('\n'), l => l.Contains("couldn't be loaded"));
            Assert.Equal(2, run.Split('\n').Count(l => l == "sound: UI_Btn"));
            Assert.DoesNotContain("[url]", run);
            Assert.DoesNotContain("menu: closed\n", run.Substring(run.IndexOf("menu: open")));
        }

        [Fact]
        public void SecondPressOnTheStageClearScreenIsIgnored()
        {
            // Once the play file has cleared the stage, only the first of the later presses on the
            // clear screen starts a load.
            string run = Play.Stage(1, Play.File(1).Concat(new[] { "home", "select", "home" }).ToArray());
            Assert.Single(run.Split('\n'), l => l.Contains("couldn't be loaded"));
        }

        [Fact]
        public void BackWithTheWebViewOpenClosesOnlyTheWebView()
        {
            string run = Play.Stage(1, "menu", "hint", "back").Replace("\r", "");
            // Back with the web view open hides the view and shows the rectangle ad again, and the
            // menu stays open.
            Assert.EndsWith("[webview] hide\n[ad] rectangle shown: レクタングル\nsound: UI_Btn\n", run);
            Assert.DoesNotContain("menu: closed", run.Substring(run.IndexOf("menu: open")));
        }
    }
}
