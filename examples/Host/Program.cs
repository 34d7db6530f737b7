// The example: does the mod loader's part (starts the plug-in) and the game's part (the world
// the plug-in hooks into), then takes the player's actions as typed commands, one a line, from
// standard input or from a file named after the config folder.
using System;
using System.IO;
using WelveNor.Host;

string configPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "welvenor-" + Guid.NewGuid().ToString("N"));
var host = new Session(Console.Out);
host.Start(configPath);
Console.WriteLine($"Settings file: {host.ConfigFile}");
Console.WriteLine(File.ReadAllText(host.ConfigFile));

TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
Console.WriteLine("Type 'help' for the commands.");
string? line;
while ((line = input.ReadLine()) != null)
{
    if (line.Trim() == "quit") break;
    host.Execute(line);
}
