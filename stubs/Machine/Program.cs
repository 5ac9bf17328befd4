// Starts the stand-in embroidery machine for a run; Ctrl+C stops it.
using System.Net;
using Machine;

string Arg(string key, string fallback)
{
    var i = Array.IndexOf(args, "--" + key);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
}

using var machine = EmbroideryMachine.Start(Arg("name", "Machine"), Arg("mac", "02005E000001"), int.Parse(Arg("total", "1048576")),
    int.Parse(Arg("free", "1048576")), Arg("folder", "machine-files"), Arg("address", null) is { } address ? IPAddress.Parse(address) : null);
Console.WriteLine($"machine at {machine.Address} (SNMP udp 161, HTTPS 443): run the app with EMB_SEARCH_ADDRESS={machine.Address}");
var stopped = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    stopped.TrySetResult();
};
await stopped.Task;
