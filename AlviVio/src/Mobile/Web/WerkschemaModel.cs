namespace AlviVio.Mobile.Web
{
    /// <summary>
    /// Model that Mobile and Portaal use to sync werkschema.
    /// </summary>
    public class WerkschemaModel
    {
        /// <summary>
        /// Begin and end times are kept as strings.
        /// </summary>
        public DagVanDeWeekEnum DagVanDeWeek;
        public double AantalUren;
        public string Begintijd;
        public string Eindtijd;
        public string ExtraData;
    }
}
