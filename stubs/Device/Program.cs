// Stand-in for the phone: reads the device's commands from stdin, one a line, and prints the screen after each.
using System;

var device = new TalriTix.Device.ConsoleDevice();
AppDomain.CurrentDomain.UnhandledException += (s, e) => Console.WriteLine(TalriTix.Device.ConsoleDevice.Crash((Exception)e.ExceptionObject));
Console.Write(device.Start(Environment.GetEnvironmentVariable("TALRITIX_DEVICE_DATA") ?? ".device-data"));
string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
    if (line.Length > 0)
    {
        Console.Write((Console.IsInputRedirected ? "> " + line + "\n" : "") + device.Do(line));
    }
}
