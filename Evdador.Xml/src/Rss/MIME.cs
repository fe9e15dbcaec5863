/*
 * Holds a single MIME type constant, the standard type for MPEG audio.
 */
namespace Evdador.Xml.Rss
{
    public sealed class MIME
    {
        public const string MIME_AUDIO_MPEG = "audio/mpeg";
    }
}
