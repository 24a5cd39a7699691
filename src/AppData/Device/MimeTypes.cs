/*
 * Maps between file extensions, media (MIME) types and type identifiers, using fixed tables plus
 * one reverse table built when the class is first used. Lookups trim and lower-case their input
 * before searching. When the identifier table has no entry, the identifier falls back to "public."
 * plus an extension. The static constructor must finish filling the reverse table before
 * ExtensionByMimeType or UTIByMimeType can find anything beyond the two seeded sequence types.
 * Each lookup gives an empty string for null or empty input, but a miss on a non-empty input can
 * give null, because TryGetValue writes null into the result.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.AppData.Common;

namespace ZALRELIN.AppData.Device
{
    public static class MimeTypes
    {
        /// <summary>
        /// Several of these constants are reused as keys and values in the tables below, so callers
        /// and the tables compare the same strings.
        /// </summary>
        public const string PlainText = "text/plain";
        public const string MP4Video = "video/mp4";
        public const string MP3Audio = "audio/mpeg";
        public const string JPEGImage = "image/jpeg";
        public const string PNGImage = "image/png";
        public const string GIFImage = "image/gif";
        public const string vCardText = "text/vcard";
        public const string AndroidvCardText = "text/x-vcard";
        public const string ePubBook = "application/epub+zip";
        public const string ZipArchive = "application/zip";
        public const string iPhoneApp = "application/iphone";
        public const string SmilText = "application/smil";
        public const string OctetStream = "application/octet-stream";
        public const string HEICImage = "image/heic";
        public const string HEIFImage = "image/heif";

        /// <summary>
        /// Identifier to media type, read only by FromUTIType. Keys are lower case because
        /// FromUTIType lowers its input. Some entries share a value, for example public.plain-text
        /// and public.text both give text/plain.
        /// </summary>
        private static Dictionary<string, string> UTIMimeType = new Dictionary<string, string>()
        {
            { "public.jpeg", MimeTypes.JPEGImage },
            { "public.png", MimeTypes.PNGImage },
            { "public.heic", MimeTypes.HEICImage },
            { "public.tiff", "image/tiff" },
            { "public.jpeg-2000", "image/jp2" },
            { "com.compuserve.gif", MimeTypes.GIFImage },
            { "com.microsoft.ico", "image/x-icon" },
            { "com.microsoft.bmp", "image/bmp" },
            { "com.apple.pict", "image/pict" },
            { "com.apple.icns", "image/icns" },
            { "com.apple.quicktime-movie", "video/quicktime" },
            { "com.apple.m4v-video", "video/m4v" },
            { "public.mpeg-4", MimeTypes.MP4Video },
            { "public.mpeg", "video/mpeg" },
            { "com.apple.m4a-audio", "audio/m4a" },
            { "com.apple.protected-mpeg-4-audio", "audio/m4b" },
            { "public.mp3", "audio/mp3" },
            { "public.plain-text", MimeTypes.PlainText },
            { "public.text", MimeTypes.PlainText },
            { "public.url", "text/url" },
            { "public.vcard", MimeTypes.vCardText },
            { "public.rtf", "text/rtf" },
            { "public.html", "text/html" },
            { "com.apple.notes.sketch", "application/com.apple.notes.sketch" },
            { "com.apple.drawing", "application/com.apple.drawing" },
            { "com.apple.notes.gallery", "application/com.apple.notes.gallery" },
            { "com.apple.notes.table", "application/com.apple.notes.table" },
            { "org.openxmlformats.presentationml.presentation", "application/vnd.openxmlformats-officedocument.presentationml.presentation" }
        };

        /// <summary>
        /// Media type to type identifier. Keys must be lower case, since UTIByMimeType lowers its
        /// input first. Several media types can share one identifier, so a round trip through
        /// FromUTIType does not always return the starting value.
        /// </summary>
        private static Dictionary<string, string> mimeTypeUTI = new Dictionary<string, string>
        {
            { JPEGImage, "public.jpeg" },
            { PNGImage, "public.png" },
            { GIFImage, "com.compuserve.gif" },
            { "image/x-icon", "com.microsoft.ico" },
            { "image/bmp", "com.microsoft.bmp" },
            { HEICImage, "public.heic" },
            { HEIFImage, "public.heif" },
            { "image/tiff", "public.tiff" },
            { "video/m4v", "com.apple.m4v-video" },
            { "audio/m4a", "com.apple.m4a-audio" },
            { MP4Video, "public.mpeg-4" },
            { "video/quicktime", "com.apple.quicktime-movie" },
            { vCardText, "public.vcard" },
            { "text/x-vlocation", "public.vcard" },
            { PlainText, "public.plain-text" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", "org.openxmlformats.presentationml.presentation" },
            { "application/x-diskcopy", "dyn.age80k5ph" },
            { "application/com.apple.notes.sketch", "com.apple.notes.sketch" },
            { "application/com.apple.drawing", "com.apple.drawing" },
            { "application/com.apple.notes.gallery", "com.apple.notes.gallery" },
            { "application/com.apple.notes.table", "com.apple.notes.table" },
        };

        /// <summary>
        /// Reverse of MimeTypeDictionary, from media type to extension. It starts with two sequence
        /// types mapped to their still-image extensions, and the static constructor adds the rest.
        /// </summary>
        private static Dictionary<string, string> MimeTypeExtensionDictionary = new Dictionary<string, string>
        {
            { "image/heif-sequence", "heif" },
            { "image/heic-sequence", "heic" }
        };

        /// <summary>
        /// Extension to media type. Keys are lower case with no leading dot, which is the form
        /// MimeTypeByExtension reduces its input to. Several extensions can share one media type,
        /// for example mpe, mpeg and mpg all give video/mpeg.
        /// </summary>
        private static Dictionary<string, string> MimeTypeDictionary = new Dictionary<string, string>
        {
            // video 
            { "3g2", "video/3gpp2" },
            { "3gp", "video/3gpp" },
            { "3gp2", "video/3gpp2" },
            { "3gpp", "video/3gpp" },
            { "mp4", "video/mp4" },
            { "mpe", "video/mpeg" },
            { "mpeg", "video/mpeg" },
            { "mpg", "video/mpeg" },
            { "avi", "video/x-msvideo" },
            { "m4u", "video/vnd.mpegurl" },
            { "m4v", "video/m4v" },
            { "mov", "video/quicktime" },
            { "mkv", "video/x-matroska" },
            { "flv", "video/x-flv" },
            { "movie", "video/x-sgi-movie" },
            { "m2t", "video/vnd.dlna.mpeg-tts" },
            { "m2ts", "video/vnd.dlna.mpeg-tts" },
            { "m2v", "video/mpeg" },
            { "mp2v", "video/mpeg" },
            { "wmv", "video/x-ms-wmv" },
            { "asf", "video/x-ms-asf" },
            { "f4v", "video/x-f4v" },
            { "vob", "video/x-ms-vob" },
            { "rm", "video/vnd.rn-realmedia" },
            { "rmvb", "video/vnd.rn-realvideo" },
            { "mts", "video/avchd" },
            { "mod", "video/mpeg" },
            { "tp", "video/tp" },
            { "trp", "video/trp" },
            { "ts", "video/mp2t" },

            // audio 
            { "mp3", "audio/mpeg" },
            { "mp2", "audio/mpeg" },
            { "m4a", "audio/mp4a-latm" },
            { "mpa", "audio/mpeg" },
            { "m4b", "audio/x-m4b" },
            { "m4p", "audio/x-m4p" },
            { "m4r", "audio/x-m4r" },
            { "mpga", "audio/mpeg" },
            { "aac", "audio/aac" },
            { "ac3", "audio/ac3" },
            { "aif", "audio/x-aiff" },
            { "aifc", "audio/x-aiff" },
            { "aiff", "audio/x-aiff" },
            { "au", "audio/basic" },
            { "ra", "audio/x-pn-realaudio" },
            { "ram", "audio/x-pn-realaudio" },
            { "wav", "audio/x-wav" },
            { "wma", "audio/x-ms-wma" },
            { "snd", "audio/basic" },
            { "mid", "audio/midi" },
            { "midi", "audio/midi" },
            { "mka", "audio/x-matroska" },
            { "flac", "audio/x-flac" },
            { "amr", "audio/amr" },
            { "ogg", "audio/ogg" },
            { "ape", "audio/ape" },
            { "m3u", "audio/x-mpegurl" },
            { "aud", "audio/aud" },

            // img 
            { "bmp", "image/bmp" },
            { "gif", "image/gif" },
            { "jp2", "image/jp2" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "jpe", "image/jpeg" },
            { "png", "image/png" },
            { "tif", "image/tiff" },
            { "tiff", "image/tiff" },
            { "ico", "image/x-icon" },
            { "pic", "image/pict" },
            { "pict", "image/pict" },
            { "wbmp", "image/vnd.wap.wbmp" },
            { "heif", "image/heif" },
            { "heic", "image/heic" },

            // txt 
            { "txt", "text/plain" },
            { "htm", "text/html" },
            { "html", "text/html" },
            { "xml", "text/xml" },
            { "vcf", "text/vcard" },
            { "rtf", "text/rtf" },
            { "smi", "application/smil" },
            { "smil", "application/smil" },

            // application 
            { "ipa", "application/iphone" },
            { "apk", "application/vnd.android.package-archive" },
            { "zip", "application/zip" },
            { "rar", "application/octet-stream" },
            { "pdf", "application/pdf" },
            { "epub", "application/epub+zip" },
            { "doc", "application/vnd.ms-word" },
            { "xls", "application/vnd.ms-excel" },
            { "ppt", "application/vnd.ms-powerpoint" },
            { "pps", "application/vnd.ms-powerpoint" },
            { "vsd", "application/vnd.ms-visio" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { "ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow" },
            { "vsdx", "application/vnd.openxmlformats-officedocument.presentationml.visio" },
        };

        static MimeTypes()
        {
            //compute the reverse dictionary
            foreach (var kvp in MimeTypeDictionary)
            {
                // Many media types appear under several extensions, and Add would throw on a
                // repeated key, which would make type initialization fail. Only the first
                // extension met during enumeration is kept, and the two seeded entries are never
                // replaced.
                if (!MimeTypeExtensionDictionary.ContainsKey(kvp.Value))
                {
                    MimeTypeExtensionDictionary.Add(kvp.Value, kvp.Key);
                }
            }
        }

        /// <summary>
        /// Null or empty names give an empty string. Otherwise the extension UnixPath returns goes
        /// to MimeTypeByExtension, which strips any leading dots itself.
        /// </summary>
        public static string MimeTypeByFileName(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                string extension = UnixPath.GetExtension(fileName);

                return MimeTypeByExtension(extension);
            }
            
            return string.Empty;
        }

        /// <summary>
        /// An unknown extension leaves strReturn as null, not empty, because TryGetValue resets its
        /// out value.
        /// </summary>
        public static string MimeTypeByExtension(string extension)
        {
            string strReturn = string.Empty;

            if (!string.IsNullOrEmpty(extension))
            {
                // Normalization example: " .JPG " trims to ".JPG", loses the dot to give "JPG",
                // lowers to "jpg", and the lookup then returns image/jpeg.
                string ext = extension.Trim().TrimStart(new char[] { '.' }).ToLower();

                MimeTypeDictionary.TryGetValue(ext, out strReturn);
            }

            return strReturn;
        }

        /// <summary>
        /// The key is not lower-cased here, so the input must already match the table's lower-case
        /// keys. UTIByMimeType lowers the type before calling this method. A miss returns null.
        /// </summary>
        public static string ExtensionByMimeType(string mimeType)
        {
            string strReturn = string.Empty;

            if (!string.IsNullOrEmpty(mimeType))
            {
                MimeTypeExtensionDictionary.TryGetValue(mimeType, out strReturn);
            }
            
            return strReturn;
        }

        /// <summary>
        /// Tries the direct table first, then falls back through the reverse extension table. For
        /// example, audio/x-flac is not in mimeTypeUTI, the reverse table gives flac, and the
        /// result is public.flac. A type found in neither table returns null.
        /// </summary>
        public static string UTIByMimeType(string mimeType)
        {
            string strReturn = string.Empty;

            if (!string.IsNullOrEmpty(mimeType))
            {
                mimeType = mimeType.ToLower();

                if (!mimeTypeUTI.TryGetValue(mimeType, out strReturn))
                {
                    string extension = ExtensionByMimeType(mimeType);

                    if (!string.IsNullOrEmpty(extension))
                    {
                        // Only reached when the direct lookup failed, which left strReturn null. A
                        // missing extension therefore leaves the result null.
                        strReturn = string.Format("public.{0}", extension);
                    }
                }
            }

            return strReturn;
        }

        /// <summary>
        /// Resolves the extension to a media type, then the media type to an identifier. For
        /// example, jpg gives image/jpeg and then public.jpeg. The result is never null for
        /// non-empty input, because every miss ends in the "public." fallback.
        /// </summary>
        public static string UTIByExtension(string extension)
        {
            string strReturn = string.Empty;

            if (!string.IsNullOrEmpty(extension))
            {
                string ext = extension.Trim().TrimStart(new char[] { '.' }).ToLower();

                string mimeType = MimeTypeByExtension(ext);
                // A failed TryGetValue sets strReturn to null, but the else branch then overwrites
                // it.
                if (!string.IsNullOrEmpty(mimeType) && mimeTypeUTI.TryGetValue(mimeType, out strReturn))
                { 
                }
                else
                {
                    // Example: mkv maps to video/x-matroska, which has no identifier entry, so the
                    // result is public.mkv. An unknown extension such as xyz gives public.xyz.
                    strReturn = string.Format("public.{0}", ext);
                }
            }

            return strReturn;
        }

        /// <summary>
        /// Identifier keys are matched in lower case. An unknown identifier returns null, and null
        /// or empty input returns an empty string.
        /// </summary>
        public static string FromUTIType(string utiType)
        {
            string strReturn = string.Empty;

            if (!string.IsNullOrEmpty(utiType))
            {
                UTIMimeType.TryGetValue(utiType.ToLower(), out strReturn);
            }

            return strReturn;
        }
    }
}
