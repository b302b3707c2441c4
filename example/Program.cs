// The host's start: loads "Main Menu" and plays the input script named on the command line, or the
// one on standard input.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        Script.Start();
        Script.Run(args.Length > 0 ? File.ReadAllText(args[0]) : Console.In.ReadToEnd(), Console.Out);
    }
}
