/*
 * Plays stages 2 to 7 through Play.Stage, both to their clear and into refusals, by matching lines
 * of the text output. Each command string is one action, such as a move, a tap on a named object,
 * an item selection or closing a close-up. Output lines carry prefixes like text:, moving:,
 * animation: and items:, and most asserts look at those lines. The last test instead builds a
 * Player itself, so it can inspect scene objects after running its commands.
 */
using System.IO;
using System.Linq;
using EscapeSystem;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Stages 02-07 played through the host to their clear, then the refusals their code has for a
    /// wrong move.
    /// </summary>
    public class Stages02to07Tests
    {
        /// <summary>
        /// Refusal text shared by the wrong-order checks; matching the whole line keeps other text
        /// lines from passing by accident.
        /// </summary>
        private const string Wrong = "text: 何も起こらない。どうやら違うようだ。";

        /// <summary>
        /// Each row adds one output line from that stage's key step, checked alongside the shared
        /// rubble, door-fire and clear lines.
        /// </summary>
        [Theory]
        [InlineData(2, "moving: 魔法陣")]
        [InlineData(3, "text: 汚れが落ちて、鳥の壁画がよく見えるようになった。")]
        [InlineData(4, "moving: 氷")]
        [InlineData(5, "moving: 花")]
        [InlineData(6, "animation: ロープ ロープ引く")]
        [InlineData(7, "text: 木槌で叩くと、石の箱に穴が開いた。")]
        public void PlaysToTheStageClear(int stage, string hint)
        {
            var output = Play.Stage(stage, Play.File(stage));
            Assert.Contains(hint, output);
            Assert.Contains("moving: 瓦礫", output);
            Assert.Contains("door fire: lit", output);
            Assert.Contains("animation: 脱出ドア ドア開く", output);
            Assert.EndsWith("STAGE CLEAR\n", output.Replace("\r", ""));
        }

        /// <summary>A wrong order shows 不正解 and resets the pad, so the right order then clears.</summary>
        [Theory]
        [InlineData(2, "tap 00|tap 01|tap 02|tap 03|tap OK", "tap 01|tap 02|tap 00|tap 03|tap OK")]
        [InlineData(5, "tap 01|tap 01|tap 01|tap 01|tap 01", "tap 01|tap 03|tap 02|tap 02|tap 03")]
        public void WrongStoneOrderIsRefusedAndThePadResets(int stage, string wrong, string right)
        {
            // First run: open the pad and enter only the wrong order; the refusal text must appear
            // and the door fire must stay unlit.
            var output = Play.Stage(stage, new[] { "tap 入力装置" }.Concat(wrong.Split('|')).ToArray());
            Assert.Contains(Wrong, output);
            Assert.DoesNotContain("door fire: lit", output);

            // The second run replays the wrong order, then a send, then the right order. Lighting
            // the door fire shows that the wrong entries did not carry over into the new sequence.
            output = Play.Stage(stage, new[] { "tap 入力装置" }.Concat(wrong.Split('|')).Concat(new[] { "send" }).Concat(right.Split('|')).ToArray());
            Assert.Contains("door fire: lit", output);
        }

        [Fact]
        public void Stage02CandleWithoutTheTorchOnlyTurnsTheView()
        {
            var output = Play.Stage(2, "right", "tap ろうそく", "send", "tap ろうそく(斜め)", "tap ろうそく(真上)");
            Assert.DoesNotContain("sound: 炎", output);
            Assert.DoesNotContain("moving: 魔法陣", output);
        }

        [Fact]
        public void Stage03MuralWithoutTheClothSelectedStaysDirty()
        {
            // Both items are picked up before the bird mural is tapped. The asserted items line
            // has the panel bracketed rather than the cloth, and in that state the wipe name must
            // not appear.
            var output = Play.Stage(3, "right", "tap 草", "send", "tap 布巾", "send", "close", "close",
                "tap 地面", "send", "tap パネル", "send", "close", "close", "right", "tap 壁画", "send", "tap 鳥の壁画");
            Assert.Contains("items: 布巾(アイテム) [パネル(アイテム)]", output);
            Assert.DoesNotContain("st_03_布巾拭く", output);
        }

        [Fact]
        public void Stage04FrozenDoorAndLockedChestRefuse()
        {
            var output = Play.Stage(4, "tap 脱出ドア", "send", "left", "left", "tap 宝箱", "send", "tap 開ける", "tap 魔道書");
            Assert.Contains("text: 扉が氷で凍りついていて開かない。", output);
            Assert.Contains("text: 鍵がかかっていて開かない。", output);
            Assert.DoesNotContain("st_13_鍵", output);
            Assert.DoesNotContain("close-up: 3冊の魔術書", output);
        }

        /// <summary>Closing the lid before taking the book, then opening it again, leaves the book takable.</summary>
        [Fact]
        public void Stage04BookStaysTakableAfterTheLidClosesAndOpens()
        {
            // The key is fetched from the barrel first so the chest can be opened. The open, close
            // and open taps then check that the book tap still reaches its close-up.
            var output = Play.Stage(4, "left", "left", "left", "tap 樽", "send", "tap 鍵", "send", "close", "close", "right",
                "tap 宝箱", "send", "tap 開ける", "send", "tap 開ける", "tap 閉める", "tap 開ける", "tap 魔道書");
            Assert.Contains("close-up: 3冊の魔術書", output);
        }

        [Fact]
        public void Stage05WaterBeforeThePlantingIsKept()
        {
            // Water is drawn before the soil tap. The bottle must still show, bracketed, in the
            // items line, and no flower movement may follow.
            var output = Play.Stage(5, "right", "right", "tap 空のボトル", "send", "close", "right", "right",
                "tap 池", "send", "tap 水", "send", "close", "close", "left", "left", "left", "tap 地面", "send", "tap 土");
            Assert.Contains("items: [水入りボトル(アイテム)]", output);
            Assert.DoesNotContain("moving: 花", output);
        }

        [Fact]
        public void Stage06PulleyGemAndWrongRecessRefuse()
        {
            var output = Play.Stage(6, "send", "send", "right", "right", "tap 滑車", "send", "tap ジェム", "close",
                "right", "right", "tap 樽", "send", "tap ジェム", "send", "close", "close", "right", "right", "right",
                "tap 入力装置", "tap 右のくぼみ");
            Assert.DoesNotContain("close-up: ジェム右(アイテム)", output);
            Assert.DoesNotContain("moving: 瓦礫", output);
            // The run must end on the device close-up line, so the recess tap adds no line after
            // it.
            Assert.EndsWith("close-up: 入力装置\n", output.Replace("\r", ""));
        }

        [Fact]
        public void Stage07BoxWithoutTheMalletHoldsTheCane()
        {
            var output = Play.Stage(7, "left", "left", "left", "tap 箱(通常)", "send", "tap 杖", "tap 通常");
            Assert.DoesNotContain("st_07_20_壊す", output);
            Assert.DoesNotContain("close-up: 杖(アイテム)", output);
        }

        /// <summary>The cane on the slate draws every line of the wall, one by one, and stays held.</summary>
        [Fact]
        public void Stage07CaneOnTheSlateDrawsTheLines()
        {
            // A Player writing into a StringWriter lets the test read both the scene objects and
            // the text once the commands have run.
            var output = new StringWriter();
            var player = new Player(7, output);
            foreach (var command in new[] { "right", "tap 草", "send", "tap 木槌", "send", "close", "close", "right", "right", "right",
                "tap 箱(通常)", "send", "tap 通常", "send", "tap 杖", "send", "close", "close", "left", "tap 壁", "send", "tap 石板" })
            {
                player.Run(command);
            }
            // Walks the child transforms under the LineAnimetion found on 壁. After the slate tap,
            // every child must be active.
            var lines = player.Manager.GetUpScreen.GetUpObjComponent<LineAnimetion>("壁").transform;
            Assert.True(Enumerable.Range(0, lines.childCount).All(i => lines.GetChild(i).gameObject.activeSelf));
            // After drawing, the final output line still lists the cane, unbracketed.
            Assert.EndsWith("items: 杖(アイテム)\n", output.ToString().Replace("\r", ""));
        }
    }
}
