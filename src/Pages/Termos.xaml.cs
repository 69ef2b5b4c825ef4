using Xamarin.Forms;

namespace App_Telemetria.Pages
{
    /// <summary>
    /// Termos de uso (aberto pelas Configurações)
    /// </summary>
    public partial class Termos : ContentPage
    {
        public Termos()
        {
            InitializeComponent();
        }
    }
}
