/*
 * Menu entry pairing a page value with a title, and exposing that page's numeric enum value as Id.
 */
namespace AlviVio.ViewModels
{
    public class FlyoutMenuItem
    {
        public AppPageEnum PageID { get; set; } 
        public int Id => (int)PageID;
        public string Title { get; set; }
    }
}
