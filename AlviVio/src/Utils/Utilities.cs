/*
 * Maps a file name to display data and answers a few small display questions. A MIME type, a Dutch
 * file-type label and an icon image name are each chosen from the file's last extension,
 * lowercased, through a switch with a catch-all default. The three lookups keep their own
 * extension lists, so an extension can be known to one and not another. CanOpenFile uses a
 * separate suffix pattern, and the two view checks only test a MIME type string for "image/".
 * CompareDateTimes tests two DateTimes for equality down to a chosen unit, and HexColors holds a
 * color string per registration status; nothing here keeps state between calls.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Drawing = System.Drawing;
using Essentials = Xamarin.Essentials;

namespace AlviVio.Utils
{
    public static class Utilities
    {
        public static string GetMimeType(string filename)
        {
            // Any dot counts, even one in a folder name: "dir.v2/file" passes this check, its
            // extension becomes "v2/file", and that falls to the default.
            if (!filename.Contains("."))
                return "*/*"; // == unknown

            // Takes everything from the last dot to the end, strips the dot and lowercases:
            // "Report.PDF" gives "pdf", "backup.tar.gz" gives "gz", and "notes." gives an empty
            // string, which reaches the default.
            var ext = filename.Substring(filename.LastIndexOf("."), filename.Length - filename.LastIndexOf(".")).Replace(".", "").ToLowerInvariant();

            switch (ext)
            {
                // Adobe
                case "pdf":
                    return "application/pdf";

                // Microsoft Office (Word/Excel/PowerPoint)
                case "doc": return "application/msword";
                // The Office cases return a distinct type for the old and the XML-based formats,
                // unlike GetFileType, which gives both the same label.
                case "docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case "xls": return "application/vnd.ms-excel";
                case "xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case "ppt": return "application/vnd.ms-powerpoint";
                case "pptx": return "application/vnd.openxmlformats-officedocument.presentationml.presentation";

                // Google Docs/Sheets/Slides
                case "gdoc": return "application/vnd.google-apps.document";
                case "gsheet": return "application/vnd.google-apps.spreadshet";
                case "gslides": return "application/vnd.google-apps.presentation";
                case "gdraw": return "application/vnd.google-apps.drawing	";
                case "gtable": return "application/vnd.google-apps.fusiontable	";
                case "gform": return "application/vnd.google-apps.form";

                // Executable
                case "exe": return "application/octet-stream";

                // Text
                case "rtf": return "application/rtf";

                // Images
                case "png": return "image/png";
                // Both spellings return the same JPEG type, as tif and tiff do below.
                case "jpg":
                case "jpeg": return "image/jpeg";
                case "bmp": return "image/bmp";
                case "gif": return "image/gif";
                case "tif":
                case "tiff": return "image/tiff";
                case "ico": return "image/x-icon";

                // Text formatted files
                case "txt": return "text/*";
                case "css": return "text/css";
                case "html": return "text/html";
                case "rtx": return "text/richtext";
                case "vcf": return "text/x-vcard";
                case "asp": return "text/asp";
                case "c":
                case "h":
                // C sources, headers and bas files all come back as plain text.
                case "bas": return "text/plain";

                // Audio
                case "mp3": return "audio/mpeg";
                case "aif":
                case "aiff": return "audio/x-aiff";
                case "wav": return "audio/x-wav";
                case "au":
                case "snd": return "audio/basic";
                case "mid":
                case "rmi": return "audio/mid";

                // Video
                case "mpa":
                case "mpe":
                case "mpeg":
                case "mp2": return "video/mpeg";
                case "mp4": return "video/mp4";
                case "qt":
                case "mov": return "video/quicktime";
                case "movie": return "video/x-sgi-movie";
                case "avi": return "video/avi";
                case "asx": return "video/x-ms-asf-plugin";

                // Compression
                case "zip": return "application/zip";
                case "z": return "application/x-compressed";
                case "tgz": return "application/gnutar";
                case "tar": return "application/x-tar";
                // The "gz" and "gzip" cases return the same type.
                case "gz": return "application/x-gzip";
                case "gzip": return "application/x-gzip";
                case "gtar": return "application/x-gtar";

                // Unknown
                default: return "*/*";
            }
        }

        /// <summary>
        /// Returns a Dutch label for the file's kind from the same extension rule as GetMimeType;
        /// its list differs, so "csv" or "7z" has a label here but no MIME type, and "exe" has a
        /// MIME type but only the unknown label.
        /// </summary>
        public static string GetFileType(string filename)
        {
            if (!filename.Contains("."))
                return "Onbekend bestandstype"; // == unknown

            // Same extraction as GetMimeType, so a name ending in a dot yields an empty extension
            // and the unknown label.
            var ext = filename.Substring(filename.LastIndexOf("."), filename.Length - filename.LastIndexOf(".")).Replace(".", "").ToLowerInvariant();

            switch (ext)
            {
                // Adobe
                case "pdf":
                    return "PDF-bestand";

                // Microsoft Office
                case "doc":
                // Old and new Word formats share one label, as the Excel and PowerPoint pairs
                // below do.
                case "docx":
                    return "Word document";

                case "xls":
                case "xlsx":
                    return "Excel-sheet";

                case "ppt":
                case "pptx":
                    return "Powerpoint presentatie";

                // Apple iWork
                case "pages":
                    return "macOS Pages";

                case "numbers":
                    return "macOS Numbers";

                case "keynote":
                    return "macOS Keynote";

                // Google apps
                case "gdoc":
                    // Google app extensions get readable names here and Google MIME types in
                    // GetMimeType.
                    return "Google Document";

                case "gslides":
                    return "Google Presentation";

                case "gsheet":
                    return "Google Spreadsheet";

                case "gdraw":
                    return "Google Drawing";

                case "gtable":
                    return "Google Fusion Table";

                case "gform":
                    return "Google Form";

                // Images
                case "png":
                case "jpg":
                case "jpeg":
                case "tiff":
                case "gif":
                case "tif":
                case "ico":
                case "bmp":
                    // Every listed image extension shares one label, with no per-format
                    // distinction.
                    return "Afbeelding";

                // Compressed Files
                case "zip":
                case "tar":
                case "7z":
                case "rar":
                case "gz":
                case "zipx":
                case "pkg":
                    // Archive formats of every kind listed above share one label.
                    return "Gecomprimeerde map";

                // Text (non-formatted)
                case "csv":
                    return "CSV-bestand";

                case "xml":
                    return "XML-bestand";

                case "dat":
                case "sdf":
                    return "Data-bestand";

                // Video
                case "mov":
                case "mp4":
                case "mpg":
                case "wmv":
                case "swv":
                case "avi":
                case "flv":
                    return "Video-bestand";

                // Audio
                case "mp3":
                case "aif":
                case "wma":
                case "wav":
                case "mpa":
                case "m4a":
                case "iff":
                    return "Audio-bestand";

                // Web/Programming
                case "hmtl":
                case "html":
                case "xhtml":
                    return "Webpagina";

                case "css":
                    return "Stylesheet";

                case "js":
                    return "Javascript";

                case "ts":
                    return "TypeScript";

                case "php":
                    return "php-bestand";

                case "asp":
                case "rss":
                case "jsp":
                case "aspx":
                    return "web-File";

                case "cer":
                    return "Certificaat";

                case "java":
                case "class":
                case "cpp":
                case "xib":
                case "cs":
                case "vb":
                case "pl":
                case "py":
                case "c":
                case "fla":
                case "m":
                case "sln":
                case "config":
                case "h":
                case "lua":
                    // Source, project and config extensions all collapse into one label.
                    return "Developers-file";

                // Text (formatted)
                case "txt":
                case "rtf":
                case "tex":
                case "text":
                    return "Tekstbestand";

                case "log":
                    return "Log-gegevens";

                // This label is the same as the no-dot result, so a caller cannot tell an unlisted
                // extension from a missing one.
                default:
                    return "Onbekend bestandstype";
            }
        }

        /// <summary>
        /// Returns the image file name of an icon for the extension; unlike the other two lookups
        /// it splits on every dot and takes the last piece, and it does not check for a dot first.
        /// </summary>
        public static string GetFileIcon(string filename)
        {
            // On iOS the icons are looked up under "FileIcons/", elsewhere by bare name:
            // "Foto.JPG" gives "FileIcons/jpg.png" on iOS and "jpg.png" on other platforms.
            var pathprefix = Essentials.DeviceInfo.Platform == Essentials.DevicePlatform.iOS ? "FileIcons/" : "";
            // Without a dot the last piece is the whole name, so "README" is matched as "readme"
            // and gets the default icon; a trailing dot gives an empty piece and the default as
            // well.
            var ext = filename.ToLowerInvariant().Split('.')[filename.ToLowerInvariant().Split('.').Length - 1];

            switch (ext)
            {
                case "text":
                case "txt":
                    // The += only joins prefix and icon name into a local that is returned at
                    // once, so nothing carries over between calls.
                    return pathprefix += "txt.png";

                case "rtf":
                    return pathprefix += "rtf.png";

                case "doc":
                    return pathprefix += "doc.png";

                // Word templates reuse the doc icon.
                case "dot":
                    return pathprefix += "doc.png";

                case "odt":
                    return pathprefix += "odt.png";

                case "ott":
                    return pathprefix += "ott.png";

                case "docx":
                    return pathprefix += "docx.png";

                case "csv":
                    return pathprefix += "csv.png";

                case "xls":
                    return pathprefix += "xls.png";

                case "xlsx":
                    return pathprefix += "xlsx.png";

                case "ods":
                    return pathprefix += "ods.png";

                case "ots":
                    return pathprefix += "ots.png";

                case "dotx":
                    return pathprefix += "dotx.png";

                case "pptx":
                case "ppt":
                    return pathprefix += "ppt.png";

                case "pps":
                    return pathprefix += "pps.png";

                case "key":
                    return pathprefix += "key.png";

                case "ai":
                    return pathprefix += "ai.png";

                case "pdf":
                    return pathprefix += "pdf.png";

                case "html":
                case "htm":
                case "xhtml":
                case "xht":
                    return pathprefix += "html.png";

                case "sql":
                    return pathprefix += "sql.png";

                case "dat":
                    return pathprefix += "dat.png";

                case "aiff":
                    return pathprefix += "aiff.png";

                case "asp":
                    return pathprefix += "asp.png";

                case "java":
                    return pathprefix += "java.png";

                case "ics":
                    return pathprefix += "ics.png";

                case "xml":
                case "eml":
                case "atom":
                case "rss":
                    return pathprefix += "xml.png";

                case "eps":
                    return pathprefix += "eps.png";

                case "bmp":
                    return pathprefix += "bmp.png";

                case "png":
                    return pathprefix += "png.png";

                case "jpeg":
                case "jpg":
                    return pathprefix += "jpg.png";

                case "tiff":
                    return pathprefix += "tiff.png";

                case "gif":
                    return pathprefix += "gif.png";

                case "rar":
                    return pathprefix += "rar.png";

                case "tar":
                    return pathprefix += "tar.png";

                case "zip":
                    return pathprefix += "zip.png";

                case "tgz":
                    return pathprefix += "tgz.png";

                case "7z":
                    // Icon names that would begin with a digit carry a leading underscore, as here
                    // and for 3gp.
                    return pathprefix += "_7z.png";

                case "dmg":
                    return pathprefix += "dmg.png";

                case "apk":
                    return pathprefix += "apk.png";

                case "exe":
                    return pathprefix += "exe.png";

                case "aac":
                    return pathprefix += "aac.png";

                case "mid":
                    return pathprefix += "mid.png";

                case "mp2":
                case "mp3":
                    return pathprefix += "mp3.png";

                case "m4a":
                case "m4p":
                case "mp4":
                    return pathprefix += "mp4.png";

                case "mpg":
                    return pathprefix += "mpg.png";

                case "qt":
                    return pathprefix += "qt.png";

                case "flv":
                    return pathprefix += "flv.png";

                case "m4v":
                    return pathprefix += "m4v.png";

                case "wav":
                    return pathprefix += "wav.png";

                case "mov":
                    return pathprefix += "mov.png";

                case "ico":
                    return pathprefix += "ico.png";

                case "svg":
                    return pathprefix += "svg.png";

                case "3gp":
                    return pathprefix += "_3gp.png";

                case "ae":
                    return pathprefix += "ae.png";

                case "avi":
                    return pathprefix += "avi.png";

                case "asf":
                    return pathprefix += "asf.png";

                case "bak":
                    return pathprefix += "bak.png";

                case "cdr":
                    return pathprefix += "cdr.png";

                case "css":
                    return pathprefix += "css.png";

                case "divx":
                    return pathprefix += "divx.png";

                case "dll":
                    return pathprefix += "dll.png";

                case "dif":
                    // The dif extension maps to an icon named diff.
                    return pathprefix += "diff.png";

                case "dw":
                    return pathprefix += "dw.png";

                case "dxf":
                    return pathprefix += "dxf.png";

                case "dwg":
                    return pathprefix += "dwg.png";

                case "fw":
                    return pathprefix += "fw.png";

                case "iso":
                    return pathprefix += "iso.png";

                case "jar":
                    return pathprefix += "jar.png";

                // TypeScript and JavaScript files share the js icon.
                case "ts":
                case "js":
                    return pathprefix += "js.png";

                case "mpeg":
                    return pathprefix += "mpeg.png";

                case "php":
                    return pathprefix += "php.png";

                case "psd":
                    return pathprefix += "psd.png";

                case "ps":
                    return pathprefix += "ps.png";

                case "swf":
                    return pathprefix += "swf.png";

                case "bat":
                // Batch and system files share one icon.
                case "sys":
                    return pathprefix += "sys.png";

                case "ps1":
                    return pathprefix += "ps1.png";

                // Any other extension gets the generic page icon, with the same platform prefix.
                default:
                    return pathprefix += "_page.png";
            }
        }

        /// <summary>
        /// True when the lowercased name ends in one of the listed extensions, dot included.
        /// </summary>
        public static bool CanOpenFile(string fn)
        {
            // The trailing $ anchors the match at the end, so "scan.PDF" matches after lowercasing
            // while "pdf.bak" and a bare "pdf" do not; the pattern is compiled anew on each call.
            var reFilter = new Regex("(\\.html|\\.pdf|\\.png|\\.bmp|\\.jpg|\\.jpeg|\\.gif|\\.tif|\\.tiff|\\.ppt|\\.pptx|\\.xls|\\.xlsx|\\.doc|\\.docx|\\.txt|\\.text|\\.rtf|\\.csv|\\.html|\\.ico|\\.xml)$");
            return reFilter.Match(fn.ToLowerInvariant()).Success;
        }

        /// <summary>
        /// True only on iOS and only for a MIME type containing "image/"; on any other platform it
        /// returns false whatever the type.
        /// </summary>
        public static bool CanUseWebView(string MimeType)
        {
            return ((Device.RuntimePlatform == Device.iOS) && MimeType.Contains("image/"));
        }

        public static bool CanUseImageView(string MimeType)
        {
            return (MimeType.Contains("image/"));
        }

        /// <summary>
        /// Reports whether two DateTimes agree on each calendar field from the year down to the
        /// chosen level; finer fields are ignored and Kind is not compared, so a local and a UTC
        /// value with the same fields count as equal.
        /// </summary>
        public static bool CompareDateTimes(DateTime date1, DateTime date2, DateTimeComparisonLevel level)
        {
            switch (level)
            {
                case DateTimeComparisonLevel.Millisecond:
                    // Even at this level ticks below one millisecond are ignored, so two values
                    // within the same millisecond compare equal.
                    return (date1.Year == date2.Year && date1.Month == date2.Month && date1.Day == date2.Day &&
                        date1.Hour == date2.Hour && date1.Minute == date2.Minute && date1.Second == date2.Second &&
                        date1.Millisecond == date2.Millisecond);

                // Example: 10:15:30 and 10:15:59 on the same day are unequal here but equal at
                // Minute.
                case DateTimeComparisonLevel.Second:
                    return (date1.Year == date2.Year && date1.Month == date2.Month && date1.Day == date2.Day &&
                        date1.Hour == date2.Hour && date1.Minute == date2.Minute && date1.Second == date2.Second);

                case DateTimeComparisonLevel.Minute:
                    return (date1.Year == date2.Year && date1.Month == date2.Month && date1.Day == date2.Day &&
                        date1.Hour == date2.Hour && date1.Minute == date2.Minute);

                case DateTimeComparisonLevel.Hour:
                    return (date1.Year == date2.Year && date1.Month == date2.Month && date1.Day == date2.Day &&
                        date1.Hour == date2.Hour);

                // The time of day is ignored: 08:00 and 23:59 on the same date are equal.
                case DateTimeComparisonLevel.Day:
                    return (date1.Year == date2.Year && date1.Month == date2.Month && date1.Day == date2.Day);

                case DateTimeComparisonLevel.Month:
                    return (date1.Year == date2.Year && date1.Month == date2.Month);

                case DateTimeComparisonLevel.Year:
                    return (date1.Year == date2.Year);

                // Values outside the named levels give false, even for identical dates.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Color strings in #RRGGBB form, one per registration status, parsed with Color.FromHex by
        /// the calendar view model; they are readonly fields set once when the class is first used.
        /// </summary>
        public static class HexColors
        {
            public static readonly string Werkschema = "#3a9c8d";
            public static readonly string Ingevoerd = "#0499CF";
            public static readonly string Goedgekeurd = "#669D31";
            public static readonly string Afgekeurd = "#FF4D35";
            public static readonly string Verwerkt = "#5a8335";
            public static readonly string Gewijzigd = "#F4AF0B";
            public static readonly string Verwijdert = "#514742";
            public static readonly string AfgekeurdAdmin = "#862118";
            public static readonly string GewijzigdWerkgever = "#BE19A4";
        }
    }
}
