// Stand-in embroidery machine (a device): SNMPv1 agent on UDP 161 and HTTPS /sewing/sewing.cgi on 443, on one loopback address.
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace Machine;

public sealed class EmbroideryMachine : IDisposable
{
    /// <summary>What the machine answers for hrDeviceDescr.1; the app looks for this text.</summary>
    private const string Description = "brother sewing";
    private const string UploadPath = "/sewing/upload";

    private readonly CancellationTokenSource _stop = new();
    private readonly UdpClient _snmp;
    private readonly TcpListener _https;
    private readonly X509Certificate2 _certificate;
    private readonly Dictionary<string, ISnmpData> _values;
    private readonly string _name;
    private readonly int _totalSize;
    private readonly string _folder;
    private int _freeSize;

    private EmbroideryMachine(IPAddress address, string name, PhysicalAddress mac, int totalSize, int freeSize, string folder)
    {
        Address = address;
        (_name, _totalSize, _freeSize, _folder) = (name, totalSize, freeSize, folder);
        _values = new()
        {
            ["1.3.6.1.2.1.25.3.2.1.3.1"] = new OctetString(Description),
            ["1.3.6.1.4.1.2435.2.4.3.1240.5.2.3.0"] = new OctetString(address.ToString()),
            ["1.3.6.1.2.1.2.2.1.6.1"] = new OctetString(mac.GetAddressBytes()),
        };
        _snmp = new UdpClient(new IPEndPoint(address, 161));
        _https = new TcpListener(address, 443);
        try
        {
            _https.Start();
        }
        catch (SocketException)
        {
            _snmp.Dispose();
            throw;
        }

        _certificate = new CertificateRequest("CN=" + address, ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        Directory.CreateDirectory(folder);
        _ = AnswerSnmp();
        _ = AcceptHttps();
    }

    /// <summary>The loopback address the machine answers on.</summary>
    public IPAddress Address { get; }

    /// <summary>
    /// Starts a machine with its name, MAC (12 hex digits), upload sizes in bytes and the folder that keeps uploads.
    /// With no address given it picks a free one in 127.0.0.0/8, so parallel runs never meet.
    /// </summary>
    public static EmbroideryMachine Start(string name, string mac, int totalSize, int freeSize, string folder, IPAddress address = null)
    {
        for (var attempt = 0; ; attempt++)
        {
            var at = address ?? new IPAddress([127, (byte)Random.Shared.Next(1, 255), (byte)Random.Shared.Next(256), (byte)Random.Shared.Next(1, 255)]);
            try
            {
                return new EmbroideryMachine(at, name, PhysicalAddress.Parse(mac), totalSize, freeSize, folder);
            }
            catch (SocketException) when (address == null && attempt < 20)
            {
            }
        }
    }

    public void Stop()
    {
        _stop.Cancel();
        _snmp.Dispose();
        _https.Stop();
    }

    public void Dispose() => Stop();

    private async Task AnswerSnmp()
    {
        while (!_stop.IsCancellationRequested)
        {
            try
            {
                var received = await _snmp.ReceiveAsync(_stop.Token);
                var request = Message.Parse(received.Buffer);
                if (request.Type != Message.GetRequestType)
                {
                    continue;
                }

                // SNMPv1: one unknown OID fails the whole request with noSuchName (2) at its index
                var missing = request.Variables.ToList().FindIndex(v => !_values.ContainsKey(v.Id.ToString()));
                var variables = missing >= 0 ? request.Variables : request.Variables.Select(v => new Variable(v.Id, _values[v.Id.ToString()])).ToList();
                var response = new Message(Message.GetResponseType, request.RequestId, request.Version, request.Community, variables, missing >= 0 ? 2 : 0, missing + 1);
                await _snmp.SendAsync(response.ToBytes(), received.RemoteEndPoint);
            }
            catch (Exception) when (!_stop.IsCancellationRequested)
            {
                // a datagram that is no SNMPv1 message
            }
            catch (Exception)
            {
                return;
            }
        }
    }

    private async Task AcceptHttps()
    {
        while (!_stop.IsCancellationRequested)
        {
            try
            {
                _ = Answer(await _https.AcceptTcpClientAsync(_stop.Token));
            }
            catch (Exception)
            {
                return;
            }
        }
    }

    private async Task Answer(TcpClient client)
    {
        using (client)
        using (var stream = new SslStream(client.GetStream()))
        {
            try
            {
                await stream.AuthenticateAsServerAsync(_certificate);
                var (head, body) = await ReadRequest(stream);
                var (status, answer) = Handle(head, body);
                var bytes = Encoding.UTF8.GetBytes(answer);
                await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: text/xml\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n"));
                await stream.WriteAsync(bytes);
            }
            catch (Exception)
            {
                // the client went away
            }
        }
    }

    private static async Task<(string Head, byte[] Body)> ReadRequest(Stream stream)
    {
        var data = new MemoryStream();
        var chunk = new byte[65536];
        async Task Fill()
        {
            var read = await stream.ReadAsync(chunk);
            data.Write(chunk, 0, read > 0 ? read : throw new EndOfStreamException());
        }

        int headEnd;
        while ((headEnd = data.GetBuffer().AsSpan(0, (int)data.Length).IndexOf("\r\n\r\n"u8)) < 0)
        {
            await Fill();
        }

        var head = Encoding.ASCII.GetString(data.GetBuffer(), 0, headEnd);
        var length = Header(head, "Content-Length") is { Length: > 0 } text ? int.Parse(text) : 0;
        while (data.Length < headEnd + 4 + length)
        {
            await Fill();
        }

        return (head, data.ToArray()[(headEnd + 4)..(headEnd + 4 + length)]);
    }

    private static string Header(string head, string name) => Regex.Match(head, $@"(?im)^{name}:\s*(.*?)\s*$").Groups[1].Value;

    private (string Status, string Answer) Handle(string head, byte[] body)
    {
        if (!head.StartsWith("POST /sewing/sewing.cgi "))
        {
            return ("404 Not Found", "");
        }

        var parts = Regex.Match(Header(head, "Content-Type"), "boundary=(.+)").Groups[1].Value is { Length: > 0 } boundary
            ? Multipart(body, boundary)
            : new() { ["req_parameter"] = ("", body) };
        var appState = HttpUtility.ParseQueryString(Encoding.ASCII.GetString(parts.GetValueOrDefault("req_parameter").Content ?? []))["req_appstate"];
        switch (appState)
        {
            case "1":
                return ("200 OK", new XElement("R", new XElement("search_info", new XElement("device_name", _name))).ToString());
            case "2":
                return ("200 OK", new XElement("R", new XElement("data_path", new XElement("upload_path", UploadPath),
                    new XElement("upload_size", _totalSize), new XElement("upload_freesize", _freeSize))).ToString());
            case "3" when parts.TryGetValue("myfile", out var file) && file.FileName.Length > 0:
                if (file.Content.Length > _freeSize)
                {
                    return ("413 Payload Too Large", "");
                }

                File.WriteAllBytes(Path.Combine(_folder, Path.GetFileName(file.FileName)), file.Content);
                Interlocked.Add(ref _freeSize, -file.Content.Length);
                return ("200 OK", new XElement("R").ToString());
            default:
                return ("400 Bad Request", "");
        }
    }

    /// <summary>The parts of a multipart/form-data body by name: file name and content.</summary>
    private static Dictionary<string, (string FileName, byte[] Content)> Multipart(byte[] body, string boundary)
    {
        var parts = new Dictionary<string, (string, byte[])>();
        var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
        var pos = body.AsSpan().IndexOf(delimiter);
        while (pos >= 0 && !body.AsSpan(pos + delimiter.Length).StartsWith("--"u8))
        {
            var start = pos + delimiter.Length + 2;
            var next = body.AsSpan(start).IndexOf(delimiter);
            if (next < 0)
            {
                break;
            }

            var part = body[start..(start + next - 2)];
            var headEnd = part.AsSpan().IndexOf("\r\n\r\n"u8);
            var partHead = Encoding.UTF8.GetString(part, 0, headEnd);
            parts[Regex.Match(partHead, "\\bname=\"([^\"]*)\"").Groups[1].Value] = (Regex.Match(partHead, "filename=\"([^\"]*)\"").Groups[1].Value, part[(headEnd + 4)..]);
            pos = start + next;
        }

        return parts;
    }
}
