/*
 * Carries the database IDs of an uploaded file and its version.
 */
namespace AlviVio.Mobile.Web
{
    public class UploadResultModel
    {
        public int FileID;
        public int FileVersionID;
    }
}
