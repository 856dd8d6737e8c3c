// Stands in for the phone: starts the app over a data folder (the argument, else one under the
// system temp folder), prints the screen, and reads the user's commands from standard input, one a
// line, printing the screen again after each.
using StandInPhone;

string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "anesthesia-phone");
UiLoop loop = Phone.Loop;
Phone phone = loop.Run(() => Task.FromResult(Phone.Start(dataFolder)), TimeSpan.FromSeconds(60));
var screen = new Screen(phone);
// Each command is given a moment for what it starts (pushes, timers, alerts) before the screen.
// The first screen waits longer, while the database opens.
TimeSpan settle = TimeSpan.FromMilliseconds(300);
loop.Pump(() => false, TimeSpan.FromSeconds(1));
Console.Write(screen.Print());
while (true)
{
    Task<string> read = Task.Run(Console.In.ReadLineAsync);
    loop.Pump(() => read.IsCompleted, TimeSpan.MaxValue);
    string line = read.Result;
    if (line == null || line.Trim() == "quit")
        break;
    Console.WriteLine("> " + line);
    string wrong = loop.Run(() => Task.FromResult(screen.Do(line)), TimeSpan.FromSeconds(60));
    if (wrong != null)
    {
        Console.WriteLine(wrong);
        continue;
    }
    loop.Pump(() => false, settle);
    Console.Write(loop.Run(() => Task.FromResult(screen.Print()), TimeSpan.FromSeconds(60)));
}
