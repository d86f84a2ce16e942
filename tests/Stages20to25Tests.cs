/*
 * Plays stages 20 to 25 through Play.Stage to their end, then checks the refusals for wrong moves.
 * Stage 25 ends on a scene-load error line instead of STAGE CLEAR. Last strips carriage returns,
 * and Until cuts a stage's command list before the n-th occurrence of a command so a test can
 * branch there. One test holds a Player itself to read the film's position while dragging it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Stages 20–25 played through the host to their clear (25: its ending), and the refusals each
    /// stage's code has for a wrong move.
    /// </summary>
    public class Stages20to25Tests
    {
        private static string Last(string output) { return output.Replace("\r", ""); }

        /// <summary>The commands of a stage's file up to (not including) the n-th line equal to that command.</summary>
        private static List<string> Until(int stage, string command, int n = 1)
        {
            var lines = Play.File(stage).ToList();
            int index = -1;
            // Each search starts just past the previous hit. For [a, b, a] with n = 2, the first
            // IndexOf gives 0, the second gives 2, and Take(2) returns [a, b]. If there are fewer
            // than n hits, index ends at -1 and Take(-1) returns an empty list.
            for (int i = 0; i < n; i++) index = lines.IndexOf(command, index + 1);
            return lines.Take(index).ToList();
        }

        [Theory]
        [InlineData(20, "text: 切れ端をつなぎ合わせると、一枚のメモになった。", "STAGE CLEAR")]
        [InlineData(21, "items: [フィルム(アイテム)]", "STAGE CLEAR")]
        [InlineData(22, "text: 虫がいなくなり、壁画に暗号が浮かび上がった。", "STAGE CLEAR")]
        [InlineData(23, "sound: Item_Up_Close, 入力石碑_崩壊", "STAGE CLEAR")]
        [InlineData(24, "items: ブロックTELL(アイテム)", "STAGE CLEAR")]
        [InlineData(25, "text: 風の魔法で、立ちこめていた霧が晴れた。", "[Error] Scene 'ED' couldn't be loaded")]
        public void PlaysToItsEnd(int stage, string step, string end)
        {
            var output = Last(Play.Stage(stage, Play.File(stage)));
            Assert.Contains(step, output);
            Assert.Contains("door fire: lit", output);
            // The prefixed newline makes the end text match only at the start of a line.
            Assert.Contains("\n" + end, output);
            // The output must end with STAGE CLEAR exactly when that is the expected end, so stage
            // 25 must not end with it.
            Assert.Equal(end == "STAGE CLEAR", output.EndsWith("STAGE CLEAR\n"));
        }

        [Fact]
        public void Stage21FilmDragsOverTheWindowAndStaysInsideIt()
        {
            var player = new Player(21, new StringWriter());
            foreach (var command in Until(21, "drag フィルム 1 0.5")) player.Run(command);
            var film = player.Manager.GetUpScreen.GetUpObjEvent("窓", "フィルム");
            var start = film.Position;
            player.Run("drag フィルム 1 0.5");
            // A drag of 1, 0.5 moves the film by exactly that amount, compared to three decimal
            // places.
            Assert.Equal(start.x + 1, film.Position.x, 3);
            Assert.Equal(start.y + 0.5f, film.Position.y, 3);
            player.Run("drag フィルム 2 0");
            // The window (4 wide at x 70) holds the film (1 wide) with its centre at most at 71.5.
            Assert.Equal(71.5f, film.Position.x, 3);
        }

        [Fact]
        public void Stage25VacantHouseIsEnteredThroughItsDoorAndLeftToTheTown()
        {
            // Enters the house and visits the shelf, desk and storehouse; the return tap must then
            // leave the town background as the last line.
            var output = Play.Stage(25, "send", "send", "left", "tap 空家ドア", "tap 空家の棚", "send", "close",
                "tap 空家の机", "send", "close", "tap 空家の倉庫", "send", "tap 空家の倉庫ドア", "close", "tap 空家前に戻る");
            Assert.Contains("background: 空き家", output);
            Assert.Contains("text: 空き家の中にある古い棚だ。", output);
            Assert.Contains("text: 空き家に残された古い机だ。", output);
            Assert.Contains("sound: 家_倉庫の扉", output);
            Assert.EndsWith("background: 街\n", Last(output));
        }

        [Theory]
        [InlineData(20, "tap 01", "tap 02", "tap 03")]
        [InlineData(21, "tap 01", "tap 02", "tap 03", "tap 05")]
        [InlineData(22, "tap 01", "tap 01", "tap 01", "tap 01", "tap 01")]
        [InlineData(24, "tap 01", "tap 06", "tap 04", "tap 03")]
        public void WrongCodeShowsTheWrongTextAndResetsThePad(int stage, params string[] keys)
        {
            // Opens the pad, enters the row's wrong keys and sends; no 入力石碑_崩壊 name and no door
            // fire may follow.
            var output = Play.Stage(stage, new[] { "tap 入力装置" }.Concat(keys).Concat(new[] { "send" }).ToArray());
            Assert.Contains("text: 何も起こらない。どうやら違うようだ。", output);
            Assert.DoesNotContain("入力石碑_崩壊", output);
            Assert.DoesNotContain("door fire: lit", output);
        }

        [Fact]
        public void Stage25WrongCodeShowsTheWrongTextAndTheBoxStaysShut()
        {
            // Branches where the script first taps 03, enters seven keys in counting order, sends
            // and closes. The last line must be the box close-up.
            var commands = Until(25, "tap 03");
            commands.AddRange(new[] { "tap 01", "tap 02", "tap 03", "tap 04", "tap 05", "tap 06", "tap 07", "send", "close" });
            var output = Play.Stage(25, commands.ToArray());
            Assert.Contains("text: 何も起こらない。どうやら違うようだ。", output);
            Assert.EndsWith("close-up: 箱\n", Last(output));
        }

        [Fact]
        public void Stage20BarrelLidWithoutTheHammerSelectedStaysWhole()
        {
            // The script is cut just before the hammer is selected, so both lid taps happen
            // without it.
            var commands = Until(20, "item ハンマー(アイテム)");
            commands.AddRange(new[] { "tap 蓋", "tap 蓋" });
            var output = Play.Stage(20, commands.ToArray());
            Assert.DoesNotContain("壊す", output);
            Assert.DoesNotContain("close-up: 樽の中", output);
        }

        [Fact]
        public void Stage20MemoHalfAloneDoesNotJoin()
        {
            var output = Play.Stage(20, "right", "right", "right", "right", "tap 池", "send", "tap メモ", "send", "tap 切れ端");
            Assert.Contains("close-up: メモ左(アイテム)", output);
            // The joined name is not a substring of メモ左(アイテム), so the half's own close-up line
            // cannot make this fail.
            Assert.DoesNotContain("メモ(アイテム)", output);
        }

        [Fact]
        public void Stage25FogWithoutTheBookIsTooThick()
        {
            Assert.EndsWith("background: 街道\ntext: 霧が濃くて、よく見えない。\n", Last(Play.Stage(25, "send", "send", "left", "left", "tap 霧")));
        }

        [Fact]
        public void Stage21WindowWithoutTheFilmShowsNoFilm()
        {
            var output = Play.Stage(21, "left", "tap 窓", "send", "tap 本体", "drag フィルム 1 0");
            Assert.Contains("close-up: 窓", output);
            // The drag finds no film in the window view and reports that by name.
            Assert.Contains("nothing named フィルム in view", output);
        }

        [Fact]
        public void Stage22InsectsWithoutTheTorchSelectedStay()
        {
            var output = Play.Stage(22, "right", "right", "tap 壁画", "send", "tap 光虫");
            Assert.DoesNotContain("炎", output);
            Assert.DoesNotContain("moving: 暗号", output);
        }

        [Fact]
        public void Stage23VinesStayWithoutTheKnifeAndTheEyeRefusesTheStoneByDay()
        {
            var vines = Play.Stage(23, "tap 猫", "send", "tap 蔦", "tap レバー");
            Assert.DoesNotContain("ナイフ", vines);
            Assert.DoesNotContain("moving: レバー", vines);
            // Cuts before the second lever tap, then taps the right eye. The glowing stone must
            // still show, bracketed, and no 入力石碑_崩壊 name may appear.
            var commands = Until(23, "tap レバー", 2);
            commands.Add("tap 右目");
            var byday = Play.Stage(23, commands.ToArray());
            Assert.Contains("items: [光る石(アイテム)]", byday);
            Assert.DoesNotContain("入力石碑_崩壊", byday);
        }

        [Fact]
        public void Stage24EmptySlotWithNoBrickSelectedStaysEmpty()
        {
            var output = Play.Stage(24, "left", "left", "left", "left", "tap 壁", "send", "tap 右上");
            Assert.Contains("close-up: 壁", output);
            // Only output from the wall close-up onward is searched, so an items line printed
            // earlier does not count.
            Assert.DoesNotContain("items:", output.Substring(output.IndexOf("close-up: 壁", System.StringComparison.Ordinal)));
        }
    }
}
