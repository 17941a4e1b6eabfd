using System;

namespace AlviVio.Mobile.Web
{
    public class AfdelingModel
    {
        public string Naam;
        public string Nummer;
        public int LoonAfdelingID;

		[Newtonsoft.Json.JsonIgnore]
		public string Label
		{
			get
			{
				// The whitespace check alone would cover the empty case too; a blank Nummer falls
				// through to the label without a bracketed number.
				if (!string.IsNullOrEmpty(this.Nummer) && !string.IsNullOrWhiteSpace(this.Nummer))
				{
					// Both spellings of the placeholder end up as "Alle afdelingen", e.g. Nummer
					// "3", Naam "<Geen>" gives "[3] Alle afdelingen". Throws if Naam is null.
					return "[" + Nummer + "] " + this.Naam.Replace("<Geen>", "<geen>").Replace("<geen>", "Alle afdelingen");
				}
				// Both spellings of the placeholder become "Alle Afdelingen"; any other name is shown as it is.
				return this.Naam.Replace("<Geen>", "<geen>").Replace("<geen>", "Alle Afdelingen");
			}
		}
	}
}
