/*
 * Turns an IKeywordSerializable into UTF-8 text: ConvertToText hands a memory stream to
 * ConvertToTextStream, which writes the text into it, then rewinds the stream and reads it back as
 * a string, returning null for null storage.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core.Converters
{
    public static class KeywordToTextConverter
    {
        public static string ConvertToText(IKeywordSerializable storage, bool includeExternalContent)
        {
            if (storage != null)
                using (var resultStream = new MemoryStream())
                using (var sr = new StreamReader(resultStream)){
                    MemoryStream result = resultStream as MemoryStream;
                    if (ConvertToTextStream(storage, result, includeExternalContent))
                    {
                        // Writing leaves the position at the end of the stream, so rewind before
                        // reading.
                        result.Seek(0, SeekOrigin.Begin);
                        return sr.ReadToEnd();
                    }
                }

            return null;
        }

        public static bool ConvertToTextStream(IKeywordSerializable storage, Stream resultStream, bool includeExternalContent)
        {
            if (storage == null || resultStream == null)
                return false;

            // UTF8Encoding(false) writes no byte-order mark ahead of the text.
            StreamWriter sw = new StreamWriter(resultStream, new UTF8Encoding(false));
            bool firstEntry = true;
            storage.SerializeToText(sw, includeExternalContent, ref firstEntry);
            // Flush pushes the writer's buffered text into resultStream; without it the read-back
            // could come up short.
            sw.Flush();

            return true;
        }
    }
}
