// Stand-in usage-log server (telemetry; the app's address is a placeholder): a plain HTTP receiver on 127.0.0.1 that keeps every upload.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UsageLog;

public sealed class UsageLogReceiver : IDisposable
{
    /// <summary>One upload: the request path, the app-key header ("cxx") and the JSON body.</summary>
    public sealed record Upload(string Path, string? AppKey, string Body);

    public const string UploadPath = "/logsave/upload";

    private readonly TcpListener _listener;
    private readonly string? _file;
    private readonly List<Upload> _uploads = new();

    private UsageLogReceiver(int port, string? folder)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        if (folder != null)
        {
            Directory.CreateDirectory(folder);
            _file = System.IO.Path.Combine(folder, "uploads.jsonl");
        }
        _ = Accept();
    }

    /// <summary>Starts a receiver on 127.0.0.1 (port 0: a free one), keeping uploads in memory and, with a folder, one line each in uploads.jsonl.</summary>
    public static UsageLogReceiver Start(int port = 0, string? folder = null) => new(port, folder);

    /// <summary>The address to upload to (the app's setting USAGE_LOG_URL).</summary>
    public string Url => $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}{UploadPath}";

    /// <summary>What was uploaded so far, in order.</summary>
    public IReadOnlyList<Upload> Uploads { get { lock (_uploads) return _uploads.ToList(); } }

    /// <summary>Called with each upload as it arrives.</summary>
    public event Action<Upload>? Received;

    public void Stop() => _listener.Stop();

    public void Dispose() => Stop();

    private async Task Accept()
    {
        while (true)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(); }
            catch (Exception e) when (e is SocketException or ObjectDisposedException) { return; }
            _ = Answer(client);
        }
    }

    private async Task Answer(TcpClient client)
    {
        using var _ = client;
        try
        {
            var stream = new BufferedStream(client.GetStream());
            var head = new List<byte>();
            while (head.Count < 4 || !head.TakeLast(4).SequenceEqual("\r\n\r\n"u8.ToArray()))
            {
                var b = stream.ReadByte();
                if (b < 0) return;
                head.Add((byte)b);
            }
            var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
            var request = lines[0].Split(' ');
            var headers = lines.Skip(1).Where(l => l.Contains(':'))
                .ToDictionary(l => l[..l.IndexOf(':')].Trim(), l => l[(l.IndexOf(':') + 1)..].Trim(), StringComparer.OrdinalIgnoreCase);
            var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
            await stream.ReadExactlyAsync(body);

            var path = request.Length > 1 ? request[1] : "";
            var ok = request[0] == "POST" && path == UploadPath;
            if (ok)
            {
                var upload = new Upload(path, headers.GetValueOrDefault("cxx"), Encoding.UTF8.GetString(body));
                lock (_uploads)
                {
                    _uploads.Add(upload);
                    if (_file != null) File.AppendAllText(_file, upload.Body.ReplaceLineEndings(" ") + "\n");
                }
                Received?.Invoke(upload);
            }
            var answer = ok ? "200 OK" : "404 Not Found";
            await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {answer}\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            await stream.FlushAsync();
        }
        catch (Exception e) when (e is IOException or EndOfStreamException)
        {
        }
    }
}
