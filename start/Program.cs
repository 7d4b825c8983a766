// The start program: builds the scene, runs Awake and Start, then reads one command a line from
// standard input (see README) until "quit" or the end of input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var scene = new Scene();
        Console.WriteLine(scene.Status());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine(scene.Run(line));
        }
        Engine.Quit();
    }
}
