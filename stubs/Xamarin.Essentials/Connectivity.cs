// Stand-in for Xamarin.Essentials: the package is not served here; the phone's connection is this machine's: its network interfaces and the system's network-change events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Xamarin.Essentials also has Unknown, Local and ConstrainedInternet; this stub has only None
    /// and Internet.
    /// </summary>
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static readonly object trava = new object();
        static EventHandler<ConnectivityChangedEventArgs> assinantes;
        static NetworkAccess ultimoAcesso;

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

        // Como no pacote: só avisa quando o acesso mudou, e avisa na thread da interface.
        static void RedeMudou(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> avisar;
            ConnectivityChangedEventArgs args;
            lock (trava)
            {
                var acesso = NetworkAccess;
                // The library also raises the event when only the connection profiles change; this
                // stub checks the access alone.
                if (acesso == ultimoAcesso)
                    return;
                ultimoAcesso = acesso;
                avisar = assinantes;
                args = new ConnectivityChangedEventArgs(acesso);
            }
            if (avisar != null)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => avisar(null, args));
        }
    }
}
