// Stand-in for Plugin.XSnack: the package is not served here; the snackbar message is shown on the console device.
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.XSnack
{
    public interface IXSnack
    {
        void ShowMessage(string message, int duration = 3, string actionText = null, ICommand actionCommand = null);
    }

    public static class CrossXSnack
    {
        public static IXSnack Current { get; } = new SnackDoDispositivo();

        sealed class SnackDoDispositivo : IXSnack
        {
            /// <summary>
            /// Duration, action text and command are ignored here. The real snackbar shows the
            /// action button.
            /// </summary>
            public void ShowMessage(string message, int duration, string actionText, ICommand actionCommand)
            {
                if (ConsoleDevice.Current != null)
                    ConsoleDevice.Message("snack: " + message);
            }
        }
    }
}
