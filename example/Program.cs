// The start: builds the game scene in the save folder given (Application.persistentDataPath),
// runs a second of frames, then reads one command a line from standard input and prints what a
// player sees after each.
using System;
using System.IO;

internal static class Program
{
    private static void Main(string[] args)
    {
        string dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        Directory.CreateDirectory(dataPath);
        Game game = new Game(dataPath);
        game.Frames(1);
        Console.WriteLine(game.State());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(game.Command(line));
        }
    }
}
