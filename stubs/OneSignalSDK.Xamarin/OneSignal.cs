// Stand-in for OneSignalSDK.Xamarin: there is no push service here; the device's subscription (id and token) is made once and kept in the app's data folder, as the SDK keeps it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using OneSignalSDK.Xamarin.Core;

namespace OneSignalSDK.Xamarin
{
    public static class OneSignal
    {
        public static OneSignalSDKInternal Default { get; } = new OneSignalSDKInternal();
    }
}

namespace OneSignalSDK.Xamarin.Core
{
    public class OneSignalSDKInternal
    {
        static readonly object trava = new object();
        static readonly JsonSerializerOptions opcoes = new JsonSerializerOptions { IncludeFields = true };   // os campos do DeviceState

        // Lido da pasta de dados a cada acesso: a pasta pode mudar entre dois starts do app no mesmo processo.
        public DeviceState DeviceState
        {
            get
            {
                string pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "OneSignal");
                string arquivo = Path.Combine(pasta, "device_state.json");
                lock (trava)
                {
                    if (File.Exists(arquivo))
                    {
                        try
                        {
                            var salvo = JsonSerializer.Deserialize<DeviceState>(File.ReadAllText(arquivo), opcoes);
                            if (salvo != null && !string.IsNullOrEmpty(salvo.userId) && !string.IsNullOrEmpty(salvo.pushToken))
                                return salvo;
                        }
                        catch (JsonException)
                        {
                            // arquivo corrompido: nova inscrição
                        }
                    }

                    var nova = new DeviceState
                    {
                        userId = Guid.NewGuid().ToString(),
                        pushToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant()
                    };
                    Directory.CreateDirectory(pasta);
                    File.WriteAllText(arquivo, JsonSerializer.Serialize(nova, opcoes));
                    return nova;
                }
            }
        }
    }

    public sealed class DeviceState
    {
        public string userId;
        public string pushToken;
    }
}
