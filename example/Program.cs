using System;
using UnityEngine;

// Starts the game and reads commands, one a line, until quit or the end of input (which closes
// the window, so PlayerPrefs are saved).
Commands.Start();
string line;
while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Commands.Run(line);
}
if (!Host.QuitRequested)
{
    Application.Quit();
}
Console.WriteLine("Game closed.");
