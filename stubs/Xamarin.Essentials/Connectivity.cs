// Stand-in for Xamarin.Essentials: the package is not served here; the phone's connection is this machine's: its network interfaces and the system's network-change events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public enum ConnectionProfile
    {
        Unknown,
        Cellular,
        Ethernet,
        WiFi
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        static readonly object trava = new object();
        static EventHandler<ConnectivityChangedEventArgs> assinantes;
        static NetworkAccess ultimoAcesso;
        static ConnectionProfile[] ultimosPerfis;

        // Internet quando alguma interface que não a de loopback está ativa.
        public static NetworkAccess NetworkAccess => Interfaces().Any() ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (trava)
                {
                    if (assinantes == null)
                    {
                        ultimoAcesso = NetworkAccess;
                        ultimosPerfis = Perfis();
                        NetworkChange.NetworkAddressChanged += RedeMudou;
                        NetworkChange.NetworkAvailabilityChanged += RedeMudou;
                    }
                    assinantes += value;
                }
            }
            remove
            {
                lock (trava)
                {
                    assinantes -= value;
                    if (assinantes == null)
                    {
                        NetworkChange.NetworkAddressChanged -= RedeMudou;
                        NetworkChange.NetworkAvailabilityChanged -= RedeMudou;
                    }
                }
            }
        }

        static IEnumerable<NetworkInterface> Interfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }

        static ConnectionProfile[] Perfis()
        {
            return Interfaces().Select(i =>
            {
                switch (i.NetworkInterfaceType)
                {
                    case NetworkInterfaceType.Ethernet:
                    case NetworkInterfaceType.GigabitEthernet:
                    case NetworkInterfaceType.FastEthernetT:
                    case NetworkInterfaceType.FastEthernetFx:
                    case NetworkInterfaceType.Ethernet3Megabit:
                        return ConnectionProfile.Ethernet;
                    case NetworkInterfaceType.Wireless80211:
                        return ConnectionProfile.WiFi;
                    case NetworkInterfaceType.Ppp:
                    case NetworkInterfaceType.Wwanpp:
                    case NetworkInterfaceType.Wwanpp2:
                        return ConnectionProfile.Cellular;
                    default:
                        return ConnectionProfile.Unknown;
                }
            }).Distinct().OrderBy(p => p).ToArray();
        }

        // Como no pacote: só avisa quando o acesso ou os perfis mudaram, e avisa na thread da interface.
        static void RedeMudou(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> avisar;
            ConnectivityChangedEventArgs args;
            lock (trava)
            {
                var acesso = NetworkAccess;
                var perfis = Perfis();
                if (acesso == ultimoAcesso && perfis.SequenceEqual(ultimosPerfis))
                    return;
                ultimoAcesso = acesso;
                ultimosPerfis = perfis;
                avisar = assinantes;
                args = new ConnectivityChangedEventArgs(acesso, perfis);
            }
            if (avisar != null)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => avisar(null, args));
        }
    }
}
