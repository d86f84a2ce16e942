using System;
using System.Linq;

namespace Host
{
    /// <summary>
    /// The start: `dotnet run --project host -- N [KEY=VALUE ...]` plays stage N with those player
    /// settings, one command a line from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int stage;
            if (args.Length < 1 || !int.TryParse(args[0], out stage) || stage < 1 || stage > 25 || !args.Skip(1).All(a => a.Contains('=')))
            {
                Console.Error.WriteLine("usage: dotnet run --project host -- STAGE (1-25) [KEY=VALUE ...]");
                return 2;
            }
            var player = new Player(stage, Console.Out, args.Skip(1).ToArray());
            string line;
            while (!player.Quit && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line.Trim());
                player.Run(line);
            }
            return 0;
        }
    }
}
