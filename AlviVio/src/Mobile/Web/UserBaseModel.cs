namespace AlviVio.Mobile.Web
{
    /// <summary>
    /// Base Class for all DB tables that contain a login acount that is linked to a Person or customer
    /// </summary>
    public abstract class UserBaseModel
    {
        /// <summary>
        /// Login account ID that links the row to its login.
        /// </summary>
        public int fkLoginID { get; set; }
    }
}
