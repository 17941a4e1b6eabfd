/*
 * Groups file versions under a header with an expanded flag; the view model is itself the list,
 * and Files returns that same instance.
 */
using System.Collections.Generic;

using AlviVio.Mobile.Web;

namespace AlviVio.ViewModels
{
    public class BestandenViewModel : List<FileVersionModel>
    {
        public string Header { get; set; }
        public bool IsExpanded { get; set; }
        

        public List<FileVersionModel> Files => this;
    }
}
