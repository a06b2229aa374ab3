using System;
using StandIn;

public static class Program
{
    /// <summary>Seeds Random when the first argument is a number, then plays the commands on standard input.</summary>
    public static void Main(string[] args)
    {
        if (args.Length > 0 && int.TryParse(args[0], out var seed)) UnityEngine.Random.InitState(seed);
        Scenes.Register();
        Host.Run(Console.In, Console.Out);
    }
}
