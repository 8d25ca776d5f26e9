using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: loads the scene and plays it in real time, one typed command a line from standard
/// input, until Application.Quit or the end of input. The one optional argument is the round's
/// seconds.
/// </summary>
public static class Program
{
    private static volatile bool s_inputEnded;

    public static void Main(string[] args)
    {
        Scene scene = new Scene(args.Length > 0 ? int.Parse(args[0]) : null, Console.Out);
        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Enqueue(line);
            s_inputEnded = true;
        });
        reader.IsBackground = true;
        reader.Start();
        while (!Engine.HasQuit)
        {
            bool inputEnded = s_inputEnded;
            while (commands.TryDequeue(out string command))
                scene.Command(command);
            scene.Step();
            if (inputEnded && commands.IsEmpty)
                break;
        }
        Console.WriteLine(Engine.HasQuit ? "quit" : "end of input");
    }
}
