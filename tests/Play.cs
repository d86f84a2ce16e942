using System.IO;
using System.Linq;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Plays a stage through the host as a player does and returns its printout.
    /// </summary>
    public static class Play
    {
        public static string Stage(int stage, params string[] commands)
        {
            var output = new StringWriter();
            var player = new Player(stage, output);
            foreach (var command in commands) player.Run(command);
            return output.ToString();
        }

        /// <summary>The commands of tests/plays/NN.txt, the file a player feeds the host.</summary>
        public static string[] File(int stage)
        {
            return System.IO.File.ReadAllLines(Path.Combine("plays", stage.ToString("00") + ".txt")).Where(l => l.Trim().Length > 0).ToArray();
        }
    }
}
