/*
 * Finds machines on the local network by SNMP v1 broadcast discovery and reports each one through
 * a callback. Start takes the IP address from the resolved IAppService and that adapter's mask,
 * and derives the subnet broadcast from them. It then primes the discoverer with two OIDs and
 * probes each target address in turn, sharing the timeout among them. An agent whose descriptor
 * matches the expected string is queried directly for its MAC address, and only agents that answer
 * produce a MachineInfo. Any setup failure, such as an address with no matching adapter, makes
 * Start return false.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Net.Sockets;

namespace EmbMachineSDK.Core;

internal static class DeviceSearchService
{
    /// <summary>
    /// Agents whose descriptor text differs from this exact lowercase string are ignored.
    /// </summary>
    private const string BrotherSewing = ("brother sewing");
    private const int SNMPPort = 161;

    private const string OIDDeviceDescriptors = "1.3.6.1.2.1.25.3.2.1.3.1";
    private const string OIDIpAddress = "1.3.6.1.4.1.2435.2.4.3.1240.5.2.3.0";
    /// <summary>
    /// The MAC address is queried per agent, because the discovery probe only requests the two OIDs
    /// above.
    /// </summary>
    private const string OIDMacAddress = "1.3.6.1.2.1.2.2.1.6.1";

    public static async Task<bool> Start(Action<MachineInfo> callback, int timeoutMS)
    {
        try
        {
            // 1. Query Local IP, Mask and Broadcast IP
            var ipAddress = IPAddress.Parse(ICM.Resolve<IAppService>().GetIpAddress());
            // GetSubnetMask throws when no IPv4 adapter holds this address; the catch below turns
            // that into false.
            var subnetMask = GetSubnetMask(ipAddress);
            var localBroadcast = GetBroadcast(ipAddress, subnetMask);
            if (localBroadcast == null)
            {
                return false;
            }

            //1.2 Search on both the local and the global broadcast address
            var broadcast = new[]
            {
                localBroadcast.ToString(),
                IPAddress.Broadcast.ToString(),
            };

            // A run or test points the search at one address instead (setting EMB_SEARCH_ADDRESS)
            if (Environment.GetEnvironmentVariable("EMB_SEARCH_ADDRESS") is { Length: > 0 } searchAddress)
            {
                broadcast = new[] { searchAddress };
            }

            //2. Init SNMP Broadcast Discover
            var discoverer = new Lextm.SharpSnmpLib.Messaging.Discoverer();
            InitDiscoverer(discoverer);

            void OnAgentFound(object sender, AgentFoundEventArgs e)
            {
                // A missing variable gives a null name, which never matches the constant, so that
                // agent is skipped.
                var name = e.Variable?.Data.ToString();
                if (name != BrotherSewing)
                {
                    return;
                }

                var ip = e.Agent.Address.ToString();

                {   // Request for mac address
                    // This lookup blocks for up to five seconds per matching agent inside the
                    // event handler.
                    var resultVariables = Query(ip, OIDMacAddress);

                    // An empty list, from an SNMP error or a timeout, means the agent is not
                    // reported at all.
                    if (resultVariables.Count > 0)
                    {
                        // Only the last six bytes of the returned octet string are kept, and
                        // PhysicalAddress.ToString renders them as twelve hex digits without
                        // separators.
                        var mac = new PhysicalAddress(resultVariables[0].Data.ToBytes().TakeLast(6).ToArray());
                        callback?.Invoke(new MachineInfo()
                        {
                            Name = name,
                            IpAddress = ip,
                            MacAddress = mac.ToString(),
                        });
                    }
                }
            }

            // The handler is subscribed once, before the loop, so replies to every probed address
            // reach the same handler.
            discoverer.AgentFound += OnAgentFound; // Add event delegate

            // 3. Start 
            foreach (var broadcastIp in broadcast)
            {
                // Each address gets an equal integer share of the timeout; for example, 30000 ms
                // over the two default addresses gives 15000 ms each, while a single override
                // address gets all 30000 ms. Probes run one after another.
                await discoverer.DiscoverAsync(VersionCode.V1, new IPEndPoint(IPAddress.Parse(broadcastIp), SNMPPort), new OctetString("public"), timeoutMS / broadcast.Count());
            }

            // true only means that discovery ran to the end, not that any machine was found.
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    private static void InitDiscoverer(Discoverer discoverer)
    {
        // Reflection replaces the discoverer's private default variable list so the probe requests
        // these two OIDs; if the field is not found, the null-conditional call does nothing and
        // the library defaults stay.
        typeof(Discoverer).GetField("_defaultVariables", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(discoverer, new List<Variable>
        {
            new(new ObjectIdentifier(OIDDeviceDescriptors)),
            new(new ObjectIdentifier(OIDIpAddress)),
        });
    }

    private static IList<Variable> Query(string ip, string oid, VersionCode version = VersionCode.V1)
    {
        try
        {
            // 1. Setup request message
            var variables = new List<Variable> { new(new ObjectIdentifier(oid)) };
            // Every query uses request id 0 and the "public" community.
            var request = new GetRequestMessage(0, version, new OctetString("public"), variables);

            // 2. Send message and wait response
            var response = request.GetResponse(5000, new IPEndPoint(IPAddress.Parse(ip), SNMPPort));
            // A nonzero error status is treated like no answer and gives an empty list.
            if (response.Pdu().ErrorStatus.ToInt32() == 0)
            {
                return response.Pdu().Variables;
            }

            return new List<Variable>();
        }
        catch (System.Exception)
        {
            // Timeouts and send errors also give an empty list, so callers only need to check
            // Count.
            return new List<Variable>();
        }
    }

    /// <summary>
    /// Get broadcast IP from local ip and subnet mask
    /// </summary>
    /// <param name="ipAddress">Local IP</param>
    /// <param name="subnetMask">Subset mask</param>
    /// <returns>Broadcast IP</returns>
    private static IPAddress GetBroadcast(IPAddress ipAddress, IPAddress subnetMask)
    {
        var addressBytes = ipAddress.GetAddressBytes();
        var subnetBytes = subnetMask.GetAddressBytes();

        for (var i = 0; i < addressBytes.Length; i++)
        {
            addressBytes[i] = (byte)(~subnetBytes[i] | addressBytes[i]);
        }

        return new IPAddress(addressBytes);
    }

    /// <summary>
    /// Get local subnet mask from local IP address
    /// </summary>
    /// <param name="ipAdd"></param>
    /// <returns></returns>
    private static IPAddress GetSubnetMask(IPAddress ipAdd)
    {
        foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
        {
            foreach (var unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses)
            {
                // Only IPv4 entries are compared, so an IPv6 input never matches and ends in the
                // exception below.
                if (unicastIPAddressInformation.Address.AddressFamily != AddressFamily.InterNetwork)
                {
                    continue;
                }

                if (ipAdd.Equals(unicastIPAddressInformation.Address))
                {
                    return unicastIPAddressInformation.IPv4Mask;
                }
            }
        }

        throw new System.Exception($"can not find subnet mask of {ipAdd}");
    }
}
