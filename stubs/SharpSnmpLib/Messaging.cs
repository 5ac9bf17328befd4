// Stand-in of Lextm.SharpSnmpLib.Messaging: SNMPv1 GetRequest/GetResponse over UDP and broadcast discovery.
using System.Net;
using System.Net.Sockets;

namespace Lextm.SharpSnmpLib.Messaging;

/// <summary>
/// Empty here, unlike SharpSnmpLib's ISnmpMessage, which has members such as Version and ToBytes;
/// outside this assembly a message is read only through the Pdu and GetResponse extensions.
/// </summary>
public interface ISnmpMessage
{
}

/// <summary>One SNMPv1 message: version, community and a PDU.</summary>
internal sealed class Message : ISnmpMessage, ISnmpPdu
{
    internal const byte GetRequestType = 0xA0, GetResponseType = 0xA2;

    internal Message(byte type, int requestId, VersionCode version, OctetString community, IList<Variable> variables, int errorStatus = 0, int errorIndex = 0)
    {
        Type = type;
        RequestId = requestId;
        Version = version;
        Community = community;
        Variables = variables;
        ErrorStatus = new Integer32(errorStatus);
        ErrorIndex = errorIndex;
    }

    internal byte Type { get; }

    internal int RequestId { get; }

    internal VersionCode Version { get; }

    internal OctetString Community { get; }

    internal int ErrorIndex { get; }

    public Integer32 ErrorStatus { get; }

    public IList<Variable> Variables { get; }

    internal byte[] ToBytes() => Ber.Tlv(Ber.SequenceTag, Ber.Int((int)Version), Community.ToBytes(),
        Ber.Tlv(Type, Ber.Int(RequestId), ErrorStatus.ToBytes(), Ber.Int(ErrorIndex),
            Ber.Tlv(Ber.SequenceTag, Variables.Select(v => Ber.Tlv(Ber.SequenceTag, v.Id.ToBytes(), v.Data.ToBytes())).ToArray())));

    internal static Message Parse(byte[] bytes)
    {
        var message = Ber.Children(Ber.Children(bytes)[0].Content);
        var pdu = Ber.Children(message[2].Content);
        var variables = Ber.Children(pdu[3].Content).Select(v => Ber.Children(v.Content))
            .Select(f => new Variable(new ObjectIdentifier(f[0].Content), Ber.Data(f[1].Tag, f[1].Content))).ToList();
        return new Message(message[2].Tag, Ber.ToInt(pdu[0].Content), (VersionCode)Ber.ToInt(message[0].Content),
            new OctetString(message[1].Content), variables, Ber.ToInt(pdu[1].Content), Ber.ToInt(pdu[2].Content));
    }
}

public sealed class GetRequestMessage : ISnmpMessage
{
    public GetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
    {
        Message = new Message(Message.GetRequestType, requestId, version, community, variables);
    }

    internal Message Message { get; }
}

public static class SnmpMessageExtension
{
    /// <summary>Sends the request and waits for the response with the same request id; throws on timeout.</summary>
    public static ISnmpMessage GetResponse(this ISnmpMessage request, int timeout, IPEndPoint receiver)
    {
        var message = request.Message();
        using var udp = new UdpClient(receiver.AddressFamily);
        udp.Client.ReceiveTimeout = timeout;
        udp.Send(message.ToBytes(), receiver);
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            // On timeout udp.Receive throws a SocketException (TimedOut), where SharpSnmpLib
            // throws its own Messaging.TimeoutException; a reply with another request id is
            // skipped, and the next wait gets the full timeout again.
            var response = Lextm.SharpSnmpLib.Messaging.Message.Parse(udp.Receive(ref from));
            if (response.RequestId == message.RequestId)
            {
                return response;
            }
        }
    }

    public static ISnmpPdu Pdu(this ISnmpMessage message) => message.Message();

    private static Message Message(this ISnmpMessage message) => message as Message ?? ((GetRequestMessage)message).Message;
}

public sealed class AgentFoundEventArgs : EventArgs
{
    internal AgentFoundEventArgs(IPEndPoint agent, Variable variable)
    {
        Agent = agent;
        Variable = variable;
    }

    public IPEndPoint Agent { get; }

    public Variable Variable { get; }
}

/// <summary>Sends one GetRequest to a (broadcast) address and reports every agent that answers in time.</summary>
public sealed class Discoverer
{
    private List<Variable> _defaultVariables = [new(new ObjectIdentifier("1.3.6.1.2.1.1.1.0"))];

    public event EventHandler<AgentFoundEventArgs> AgentFound;

    public async Task DiscoverAsync(VersionCode version, IPEndPoint broadcastAddress, OctetString community, int interval)
    {
        var request = new Message(Message.GetRequestType, Random.Shared.Next(1, int.MaxValue), version, community, _defaultVariables);
        using var udp = new UdpClient(broadcastAddress.AddressFamily) { EnableBroadcast = true };
        using var timeout = new CancellationTokenSource(interval);
        await udp.SendAsync(request.ToBytes(), broadcastAddress);
        try
        {
            while (true)
            {
                var result = await udp.ReceiveAsync(timeout.Token);
                var response = Message.Parse(result.Buffer);
                if (response.RequestId == request.RequestId && response.ErrorStatus.ToInt32() == 0)
                {
                    AgentFound?.Invoke(this, new AgentFoundEventArgs(result.RemoteEndPoint, response.Variables.FirstOrDefault()));
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
