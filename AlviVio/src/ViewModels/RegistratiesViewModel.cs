/*
 * Groups registrations of any type under a header, with a type string and ID; Registraties returns
 * the list itself.
 */
using System.Collections.Generic;

namespace AlviVio.ViewModels
{
    public class RegistratiesViewModel : List<object>
    {
        public string Header { get; set; }

        public string Type { get; set; }
        public int ID { get; set; }

        public List<object> Registraties => this;
    }
}
