// Starts the stand-in usage-log receiver for a run; Ctrl+C stops it.
using UsageLog;

string? Arg(string key)
{
    var i = Array.IndexOf(args, "--" + key);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
}

using var receiver = UsageLogReceiver.Start(int.Parse(Arg("port") ?? "0"), Arg("folder") ?? "usage-logs");
receiver.Received += upload => Console.WriteLine($"upload (key {upload.AppKey}): {upload.Body}");
Console.WriteLine($"usage-log receiver at {receiver.Url}: run the app with USAGE_LOG_URL={receiver.Url}");
var stopped = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    stopped.TrySetResult();
};
await stopped.Task;
