// O papel do telefone: cria o App real e o executa no dispositivo de console do stand-in de Xamarin.Forms.
using System;
using Xamarin.Forms;

namespace App_Telemetria.Host
{
    class Program
    {
        static void Main()
        {
            var device = new ConsoleDevice(Console.Out);
            device.Start(() => new App());
            device.Run(Console.In);
        }
    }
}
