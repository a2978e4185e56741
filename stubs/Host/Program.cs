// The start command: plays Android's part for Sakuru on the device stand-in (stubs/Device.cs). It
// launches the game's MainLauncher activity, then reads one command a line until the input ends.
using System;
using System.Globalization;
using System.Reflection;
using Stubs;

var device = Device.Launch(Assembly.Load("Sakuru"));
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var command = words.Length > 0 ? words[0] : "";
    if (command == "wait" && words.Length == 2 && Number(words[1], out var seconds))
        device.Wait(seconds);
    else if (command == "tap" && words.Length == 3 && Number(words[1], out var x) && Number(words[2], out var y))
        device.Tap((float)x, (float)y);
    else if (command == "back" && words.Length == 1)
        device.Back();
    else if (command == "home" && words.Length == 1)
        device.Home();
    else if (command == "return" && words.Length == 1)
        device.Return();
    else if (command == "screen" && words.Length == 1)
        Console.Write(device.Screen());
    else if (command != "")
        Console.WriteLine("can't read \"" + line + "\": the commands are wait S, tap X Y, back, home, return and screen");
}

static bool Number(string text, out double value)
{
    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && double.IsFinite(value);
}
