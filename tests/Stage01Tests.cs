/*
 * Drives stage 1 through Play.Stage with text commands and checks the printed output. The full
 * command sequence from Play.File must reach STAGE CLEAR, while three short sequences show that a
 * refused move leaves its effect out of the output.
 */
using Xunit;

namespace Tests
{
    public class Stage01Tests
    {
        [Fact]
        public void PlaysToTheStageClear()
        {
            var output = Play.Stage(1, Play.File(1));
            Assert.Contains("text: 青く光る宝石だ。", output);
            Assert.Contains("items: [ジェム(アイテム)]", output);
            Assert.Contains("moving: 口", output);
            Assert.Contains("door fire: lit", output);
            Assert.Contains("animation: 脱出ドア ドア開く", output);
            // Carriage returns are stripped so the final-line check holds whether the output uses
            // CRLF or LF line endings.
            Assert.EndsWith("STAGE CLEAR\n", output.Replace("\r", ""));
        }

        [Fact]
        public void EyeSocketWithoutTheSelectedGemDoesNothing()
        {
            var output = Play.Stage(1, "right", "right", "tap 壁画", "send", "tap くぼみ");
            Assert.Contains("close-up: 壁画", output);
            Assert.DoesNotContain("moving: 口", output);
        }

        [Fact]
        public void NoStoneDeviceStandsAtTheSkyGate()
        {
            Assert.Contains("nothing named 入力装置 in view", Play.Stage(1, "tap 入力装置"));
        }

        [Fact]
        public void DoorStaysShutBeforeTheClear()
        {
            var output = Play.Stage(1, "tap 脱出ドア");
            Assert.DoesNotContain("ドア開く", output);
            Assert.DoesNotContain("STAGE CLEAR", output);
        }
    }
}
