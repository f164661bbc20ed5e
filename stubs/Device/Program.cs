// Stands in for the phone: launches the app, prints its screen, then reads one typed command a
// line (tap TEXT, back, scroll, push KEY=VALUE..., link URL, quit) and prints the screen after each.
using System;
using MiteMex.Device;

var phone = Phone.Launch();
Console.WriteLine(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length > 0)
    {
        Console.WriteLine();
        Console.WriteLine(phone.Run(line));
    }
}
