// The program's start: boots the host at the splash and reads one command a line from standard
// input (see README.md) until the input ends or the game quits.
using System;
using StandIn;

Host.Boot();
Console.WriteLine(Host.Screen());
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    try { Console.WriteLine(Host.Run(line)); }
    catch (Exception e) { Console.WriteLine("Error: " + e.Message); }
}
