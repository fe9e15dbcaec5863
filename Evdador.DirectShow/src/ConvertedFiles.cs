/*
 * Holds a pair of paths, an original file and its converted counterpart, readable and replaceable
 * through two properties.
 */
namespace Evdador.DirectShow
{
    public class ConvertedFiles
    {
        private string m_FileOriginal;
        private string m_FileConverted;
        /// <summary>
        /// Stores both arguments unchanged, without validation, so either path may be null, empty
        /// or nonexistent.
        /// </summary>
        public ConvertedFiles(string original, string converted)
        {
            m_FileOriginal = original;
            m_FileConverted = converted;
        }

        public string OriginalFilePath
        {
            get { return m_FileOriginal; }
            set { m_FileOriginal = value; }
        }
        public string ConvertedFilePath
        {
            get { return m_FileConverted; }
            set { m_FileConverted = value; }
        }
    }
}
