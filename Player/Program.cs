// The host's start: builds the boot scene, then reads typed commands from standard input, one a line.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var player = new GamePlayer();
            player.Start();
            string line;
            while (!player.HasQuit && (line = Console.ReadLine()) != null)
            {
                Console.Out.Write(player.Execute(line));
                Console.Out.Flush();
            }
            if (!player.HasQuit)
            {
                player.Execute("quit");
            }
            return 0;
        }
    }
}
