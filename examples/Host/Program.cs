// Starts the game the way Unity would and plays the player's input typed on standard input.
// dotnet run --project examples/Host [-- --server URL] [--data DIR] [--resources DIR]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string server = null;
        string data = Path.Combine(Directory.GetCurrentDirectory(), "run", "data");
        string resources = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--server": server = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--resources": resources = args[i + 1]; break;
            }
        }

        var host = new GameHost(data, resources, server);
        Console.WriteLine("[host] game server " + host.ServerUrl);
        var input = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                input.Add(line);
            }
            input.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        host.Start();
        while (!Engine.QuitRequested)
        {
            string line;
            if (input.TryTake(out line))
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                try
                {
                    string output = host.Execute(line);
                    if (output != "")
                    {
                        Console.WriteLine("[host] " + output.TrimEnd());
                    }
                }
                catch (Exception e)
                {
                    // Logged as Unity logs an exception from a button handler: type and message, then the stack.
                    Debug.LogException(e);
                }
            }
            else if (input.IsCompleted)
            {
                break;
            }
            host.Frame();
        }
        host.Stop();
        return 0;
    }
}
