// Stand-in for Acr.UserDialogs: the package is not served here; the loading dialog is shown on the console device until it is disposed.
using System;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new DialogosDoDispositivo();

        sealed class DialogosDoDispositivo : IUserDialogs
        {
            public IProgressDialog Loading(string title)
            {
                return new Carregando(Xamarin.Forms.ConsoleDevice.ShowLoading(title));
            }
        }

        sealed class Carregando : IProgressDialog
        {
            readonly IDisposable naTela;

            public Carregando(IDisposable naTela)
            {
                this.naTela = naTela;
            }

            public void Dispose()
            {
                naTela.Dispose();
            }
        }
    }
}
