/*
 * Plays stages 8 to 13 through Play.Stage to their clear and checks the refusals for wrong moves.
 * Many sequences are built as a prefix of a stage's full command list plus extra commands, so a
 * test can branch from a fixed point in the solution. The counts passed to Upto depend on how each
 * stage's command list is ordered.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class Stages08to13Tests
    {
        private static string[] Upto(int stage, int count, params string[] more)
        {
            // Take(count) keeps the first count commands. For example, Upto(8, 26, ...) keeps 26
            // commands and appends the given taps; a count above the list's length keeps the whole
            // list.
            return Play.File(stage).Take(count).Concat(more).ToArray();
        }

        /// <summary>
        /// Each row pairs a stage with an output line from a step of its solution. Unlike stages 2
        /// to 7, no door-fire or rubble line is checked here.
        /// </summary>
        [Theory]
        [InlineData(8, "animation: 鳥 宝石を運ぶ")]
        [InlineData(9, "moving: 氷")]
        [InlineData(10, "text: 岩が砕けて、泉に水が湧き出した。")]
        [InlineData(11, "moving: 石版")]
        [InlineData(12, "animation: 滑車 ロープ引く")]
        [InlineData(13, "text: 光に包まれて、夜の浮島にやってきた。")]
        public void PlaysToTheStageClear(int stage, string step)
        {
            var output = Play.Stage(stage, Play.File(stage));
            Assert.Contains(step, output);
            Assert.Contains("animation: 脱出ドア ドア開く", output);
            Assert.EndsWith("STAGE CLEAR\n", output.Replace("\r", ""));
        }

        [Fact]
        public void Stage08WrongNotesCallNoBirdAndTheTuneElsewhereKeepsTheWhistle()
        {
            // Branches after 26 commands with a wrong note order: a note sound must still play,
            // while the bird animation must not.
            var wrong = Play.Stage(8, Upto(8, 26, "tap 01", "tap 04", "tap 03", "tap 04", "tap 05", "tap 02"));
            Assert.Contains("sound: st_08_笛_02", wrong);
            Assert.DoesNotContain("鳥 宝石を運ぶ", wrong);

            // Branches after 21 commands instead: the note order played there draws the 'not here'
            // text, and the whistle still ends the items line.
            var elsewhere = Play.Stage(8, Upto(8, 21, "item 笛(アイテム)", "send", "tap 笛", "send", "tap 01", "tap 03", "tap 04", "tap 05", "tap 02"));
            Assert.Contains("text: ここで吹いても何も起こらない。別の場所で吹いてみよう。", elsewhere);
            Assert.EndsWith("items: 本(アイテム) 笛(アイテム)\n", elsewhere.Replace("\r", ""));
            Assert.DoesNotContain("鳥 宝石を運ぶ", elsewhere);

            // Continues that run with send, left and the whistle reselected, then plays the same
            // order again. The bird animation now appears, so the earlier try did not use up the
            // whistle.
            var again = Play.Stage(8, Upto(8, 21, "item 笛(アイテム)", "send", "tap 笛", "send", "tap 01", "tap 03", "tap 04", "tap 05", "tap 02",
                "send", "left", "item 笛(アイテム)", "item 笛(アイテム)", "send", "tap 笛", "send", "tap 01", "tap 03", "tap 04", "tap 05", "tap 02"));
            Assert.Contains("animation: 鳥 宝石を運ぶ", again);
        }

        /// <summary>
        /// Each row names one half and the combined item; its commands pick up the half and tap it
        /// again, and the combined name must never appear in the output.
        /// </summary>
        [Theory]
        [InlineData(9, "弓(アイテム)", "弓矢(アイテム)", "right", "right", "right", "tap 壁", "send", "tap 弓", "send", "tap 弓")]
        [InlineData(11, "切れ端右(アイテム)", "切れ端(アイテム)", "send", "send", "right", "tap 切れ端", "send", "tap 切れ端")]
        [InlineData(12, "麻袋(アイテム)", "岩入り麻袋(アイテム)", "right", "tap 草", "send", "tap 麻袋", "send", "tap 麻袋")]
        public void OneHalfAloneDoesNotCombine(int stage, string half, string combined, params string[] commands)
        {
            var output = Play.Stage(stage, commands);
            Assert.Contains("close-up: " + half, output);
            Assert.DoesNotContain(combined, output);
        }

        [Fact]
        public void Stage09UnlitArrowBouncesOffTheIce()
        {
            // Nineteen script commands, then two moves left and an ice tap, must give the bounce
            // text with no ice movement.
            var output = Play.Stage(9, Upto(9, 19, "left", "left", "tap 氷"));
            Assert.Contains("text: 矢を放ったが、硬い氷にはじかれてしまった。", output);
            Assert.DoesNotContain("moving: 氷", output);
        }

        [Fact]
        public void Stage10DryDoorAndRockWithoutThePickaxe()
        {
            var door = Play.Stage(10, "tap 脱出ドア");
            Assert.Contains("text: 扉は乾いていて、何も起こらない。", door);
            Assert.DoesNotContain("ドア開く", door);

            // The empty bottle is selected rather than the pickaxe, then the rock is tapped three
            // times. Neither the st_10_picax name nor the spring text may appear.
            var rock = Play.Stage(10, Upto(10, 12, "item 空のボトル(アイテム)", "tap 岩", "tap 岩", "tap 岩"));
            Assert.DoesNotContain("st_10_picax", rock);
            Assert.DoesNotContain("text: 岩が砕けて、泉に水が湧き出した。", rock);
        }

        [Fact]
        public void Stage11WrongSequenceIsRefusedAndTheRopeHoldsWithoutTheKnife()
        {
            // Nine taps of the same key and a send must draw the refusal, with no 入力石碑_崩壊 name.
            var pad = Play.Stage(11, new[] { "send", "send", "tap 入力装置" }.Concat(Enumerable.Repeat("tap 01", 9)).Concat(new[] { "send" }).ToArray());
            Assert.Contains("text: 何も起こらない。どうやら違うようだ。", pad);
            Assert.DoesNotContain("入力石碑_崩壊", pad);

            var rope = Play.Stage(11, "send", "send", "right", "right", "right", "right", "right", "tap 宝箱", "send", "tap ロープ", "tap 宝箱の蓋");
            Assert.Contains("close-up: 宝箱", rope);
            Assert.DoesNotContain("ナイフ", rope);
            Assert.DoesNotContain("moving: 石版", rope);
        }

        [Fact]
        public void Stage12PulleyWithoutTheWeightDoesNotMove()
        {
            var output = Play.Stage(12, "right", "right", "tap 滑車", "send", "tap ロープ");
            Assert.Contains("text: ロープを引いても滑車は動かない。重りが必要なようだ。", output);
            Assert.DoesNotContain("ロープ引く", output);
        }

        [Fact]
        public void Stage13WrongCodeIsRefusedAndTheLockHoldsWithoutTheKey()
        {
            var pad = Play.Stage(13, "tap 入力装置", "tap 01", "tap 02", "tap 03", "tap 04", "send");
            Assert.Contains("text: 何も起こらない。どうやら違うようだ。", pad);
            Assert.DoesNotContain("入力石碑_崩壊", pad);

            // Tapping the lock and lid with no key leaves the St13_宝箱 close-up in place, with no
            // st_13_鍵 name and no card movement.
            var chest = Play.Stage(13, "right", "tap ワープ", "send", "right", "right", "tap St02_宝箱", "send", "tap 錠前", "tap 蓋");
            Assert.Contains("close-up: St13_宝箱", chest);
            Assert.DoesNotContain("st_13_鍵", chest);
            Assert.DoesNotContain("moving: カード", chest);
        }
    }
}
