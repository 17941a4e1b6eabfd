/*
 * Plain data for one info entry: a header, its text, and flags for link and hidden display.
 */
using AlviVio.Mobile.Web;

namespace AlviVio.ViewModels
{
    public class InfoViewModel
    {
        public string Header { get; set; }
        public bool IsLink { get; set; }
        public bool IsHidden { get; set; }

        public string Teksten { get; set; }
    }
}
