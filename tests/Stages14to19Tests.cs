/*
 * Plays stages 14 to 19 through Play.Stage and checks refusals with three helpers. Clear runs a
 * stage's whole command list and requires it to end with the door opening, the clear background
 * and STAGE CLEAR. DoesNothing compares the output with and without the last command, and Until
 * cuts a stage's list at the first occurrence of a command. One test creates Players itself to
 * read the chest and box lid state through ObjReferenceGroup.
 */
using System.IO;
using System.Linq;
using EscapeSystem;
using EscapeSystem.ObjReference;
using Host;
using Xunit;

namespace Tests
{
    public class Stages14to19Tests
    {
        private static string Clear(int stage)
        {
            // Carriage returns are removed so the three-line ending can be matched with plain
            // newline separators.
            var output = Play.Stage(stage, Play.File(stage)).Replace("\r", "");
            Assert.Contains("door fire: lit", output);
            Assert.EndsWith("animation: 脱出ドア ドア開く\nbackground: ステージクリア\nSTAGE CLEAR\n", output);
            return output;
        }

        /// <summary>The last command changes nothing the player sees.</summary>
        private static void DoesNothing(int stage, params string[] commands)
        {
            // Runs the stage twice, the first time without the final command, and equal outputs
            // mean that command added nothing. With one command, the first run gets an empty list.
            Assert.Equal(Play.Stage(stage, commands.Take(commands.Length - 1).ToArray()), Play.Stage(stage, commands));
        }

        private static string[] Until(int stage, string command, params string[] then)
        {
            // TakeWhile stops at the first command equal to the given one and leaves it out. If it
            // never occurs, the whole list is kept before the then commands are appended.
            return Play.File(stage).TakeWhile(c => c != command).Concat(then).ToArray();
        }

        [Fact]
        public void Stage14PlaysToTheClear()
        {
            var output = Clear(14);
            Assert.Contains("text: ふたを開けると、時計の文字盤が見えた。", output);
            Assert.Contains("moving: 瓦礫", output);
        }

        [Fact]
        public void Stage15PlaysToTheClear()
        {
            var output = Clear(15);
            Assert.Contains("moving: 剣", output);
            Assert.Contains("text: まっすぐに直った剣だ。", output);
        }

        [Fact]
        public void Stage16PlaysToTheClear()
        {
            var output = Clear(16);
            Assert.Contains("moving: 魔術書", output);
            Assert.Contains("text: 炎の魔法で焼かれて、原石が赤く熱を帯びた。", output);
            // The three sound names must appear on one line, in exactly this order.
            Assert.Contains("sound: Item_Up_Close, st_16_雷, Item_Up_Open", output);
            Assert.Contains("items: [ジェム(アイテム)]", output);
        }

        [Fact]
        public void Stage17PlaysToTheClear()
        {
            var output = Clear(17);
            Assert.Contains("text: リスがお礼に杖を持ってきてくれた。", output);
            Assert.Contains("moving: ピース1", output);
            Assert.Contains("moving: 瓦礫", output);
        }

        [Fact]
        public void Stage18PlaysToTheClear()
        {
            var output = Clear(18);
            Assert.Contains("animation: 滑車 ロープ引く", output);
            Assert.Contains("items: ナイフ(アイテム) [麻袋(アイテム)]", output);
            Assert.Contains("items: [ジェム(アイテム)]", output);
        }

        [Fact]
        public void Stage19PlaysToTheClear()
        {
            var output = Clear(19);
            Assert.Contains("text: 粘土のくぼみに水がたまっている。", output);
            Assert.Contains("items: 赤のジェム(アイテム) 黄のジェム(アイテム) [氷のジェム(アイテム)]", output);
        }

        [Fact]
        public void Stage14WrongCodeIsRefusedAndThePadResets()
        {
            // A wrong four-key code, a send, then a second code; the rubble must still move, so
            // the wrong entry did not block the later code.
            var output = Play.Stage(14, "tap 入力装置", "tap 01", "tap 01", "tap 03", "tap 04", "send", "tap 01", "tap 02", "tap 02", "tap 01");
            Assert.Contains("text: 何も起こらない。どうやら違うようだ。", output);
            Assert.Contains("moving: 瓦礫", output);
        }

        [Fact]
        public void Stage14SoilWithoutTheShovelDoesNothing()
        {
            DoesNothing(14, "right", "tap 地面", "send", "tap 掘る");
        }

        [Fact]
        public void Stage15PedestalWithoutTheStraightSwordOnlySpeaks()
        {
            var output = Play.Stage(15, "tap 台座");
            Assert.Contains("text: 白い台座だ。何かを差し込めそうだ。", output);
            Assert.DoesNotContain("door fire: lit", output);
        }

        [Fact]
        public void Stage16OreRefusesWithoutTheRightBook()
        {
            Assert.Contains("text: 原石が高く浮かんでいて、手が届かない。", Play.Stage(16, "left", "left", "left", "left", "tap ジェム鉱石"));
            // Cuts the script just before the red book is selected and selects the other book
            // instead. Tapping 通常 must then end the output with the thunder refusal.
            var output = Play.Stage(16, Until(16, "item 赤の魔術書(アイテム)", "item 黃の魔術書(アイテム)", "tap 通常"));
            Assert.EndsWith("text: このままでは雷の魔法は効かないようだ。\n", output.Replace("\r", ""));
        }

        [Fact]
        public void Stage16And17LidsShutWhenTheCloseUpCloses()
        {
            var chest = new Player(16, new StringWriter());
            // The TreasureChest reference is taken before any command, so the same object is
            // checked while the commands run.
            var tbox = chest.Manager.GetComponent<ObjReferenceGroup>().GetReference<TreasureChest>();
            // Runs the script only up to the book tap, which leaves the lid open in its close-up;
            // closing the close-up must shut it.
            foreach (var command in Until(16, "tap 魔術書")) chest.Run(command);
            Assert.True(tbox.IsOpen);
            chest.Run("close");
            Assert.False(tbox.IsOpen);

            var box = new Player(17, new StringWriter());
            var wbox = box.Manager.GetComponent<ObjReferenceGroup>().GetReference<WoodenBox>();
            foreach (var command in new[] { "left", "tap 木箱", "send", "tap 木箱の蓋" }) box.Run(command);
            Assert.True(wbox.IsOpen);
            box.Run("close");
            Assert.False(wbox.IsOpen);
        }

        [Fact]
        public void Stage17SquirrelWithoutTheNutAndPuzzleWithoutTheStaff()
        {
            var output = Play.Stage(17, "right", "tap 草", "send", "tap 本体", "tap 本体", "tap 本体", "send", "tap リス");
            Assert.EndsWith("text: リスがこちらをじっと見ている。\n", output.Replace("\r", ""));
            // Without the staff, tapping 魔法 after opening the device must add no output.
            DoesNothing(17, "tap 入力装置", "send", "tap 魔法");
        }

        [Fact]
        public void Stage18RefusesWithoutTheKnifeAndTheVacantHouseStaysShut()
        {
            // Without the knife, the wound rope adds no output. The script is then cut before the
            // knife is selected, so the bag tap must end on the tied-bag text.
            DoesNothing(18, "send", "send", "left", "left", "left", "tap 樽", "send", "tap 巻き付きロープ");
            var output = Play.Stage(18, Until(18, "item ナイフ(アイテム)", "tap 袋"));
            Assert.EndsWith("text: 麻袋の口が固く縛られていて、中身を取り出せない。\n", output.Replace("\r", ""));
            output = Play.Stage(18, "send", "send", "left", "tap 空家ドア");
            Assert.EndsWith("text: 空き家の扉は閉ざされていて、中に入れない。\n", output.Replace("\r", ""));
        }

        [Fact]
        public void Stage19SocketTakesOnlyItsOwnGemAndTheDoorStaysShut()
        {
            // After the right socket has been visited, tapping the left one must add no output.
            DoesNothing(19, "tap 入力装置", "tap 右の台座", "send", "close", "tap 左の台座");
            var output = Play.Stage(19, "tap 脱出ドア");
            Assert.DoesNotContain("ドア開く", output);
        }
    }
}
