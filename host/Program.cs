// The start: `dotnet run --project host -- [--save DIR] [--seed N] [--lang NAME]`, then one command a line on standard input.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string save = null;
        int seed = 0;
        string lang = "English";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--save") save = System.IO.Path.GetFullPath(args[++i]);
            else if (args[i] == "--seed") seed = int.Parse(args[++i]);
            else if (args[i] == "--lang") lang = args[++i];
        }
        var host = new GameHost(save, seed, lang);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!host.Run(line)) return 0;
        }
        host.Quit();
        return 0;
    }
}
