using System;
using UnityEngine;

// The host's part: builds LevelSelection, then takes one command a line from standard input until
// its end or Application.Quit.
Host.Start();
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null)
{
    try { Host.Run(line); }
    catch (ArgumentException e) { Console.WriteLine(e.Message); }
}
