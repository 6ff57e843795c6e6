using System;
using System.IO;

// Starts as the engine would: scene 0, then one typed line at a time until the input ends.
public static class Program
{
    public static void Main(string[] args)
    {
        ExampleHost.Setup(Path.GetFullPath("example-data"));
        Console.Write(ExampleHost.Run("load 0"));
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(ExampleHost.Run(line));
    }
}
