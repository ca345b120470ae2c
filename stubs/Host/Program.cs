// Stand-in for the phone: `Host --api URL [--data DIR]` starts the app and reads one command a line.
using EvraBex.Host;
using Platform = EvraBex.Host.Platform;

string api = "http://127.0.0.1:5080/", data = Path.Combine(Path.GetTempPath(), "evrabex-host");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--api") api = args[i + 1];
    else if (args[i] == "--data") data = args[i + 1];
}
Platform.Start(data, api);
Console.WriteLine(Screen.Render());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    Console.WriteLine(Screen.Execute(line.Trim()));
}
