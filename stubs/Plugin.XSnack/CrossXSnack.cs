// Stand-in for Plugin.XSnack: the package is not served here; the snackbar message is shown on the console device. ShowMessage returns whether it was shown (the app assigns the result to a var, which the real void method does not allow).
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.XSnack
{
    public interface IXSnack
    {
        bool ShowMessage(string message, int duration = 3, string actionText = null, ICommand actionCommand = null);
    }

    public static class CrossXSnack
    {
        public static IXSnack Current { get; } = new SnackDoDispositivo();

        sealed class SnackDoDispositivo : IXSnack
        {
            public bool ShowMessage(string message, int duration, string actionText, ICommand actionCommand)
            {
                if (ConsoleDevice.Current == null)
                    return false;
                ConsoleDevice.Message("snack: " + message);
                return true;
            }
        }
    }
}
