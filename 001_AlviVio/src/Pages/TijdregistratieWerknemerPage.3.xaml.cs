using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TijdregistratieWerknemerPage : ContentPage
    {
    }
}
