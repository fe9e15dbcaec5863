/*
 * Keeps an in-memory record of which original audio file was converted into which file, plus a
 * list of recorded temporary files. Lookups run either way through the same pair list and return a
 * path only while its file still exists on disk, so stale pairs stay in the list but are never
 * returned.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Evdador.DirectShow
{
    public class ConvertedFiles
    {
        private String m_originalFile = null;
        private String m_convertedFile = null;

        public ConvertedFiles( String original, String converted )
        {
            m_originalFile = original;
            m_convertedFile = converted;
        }

        public String OriginalFilePath
        {
            get { return m_originalFile; }
            set { m_originalFile = value; }
        }

        public String ConvertedFilePath
        {
            get { return m_convertedFile; }
            set { m_convertedFile = value; }
        }
    }

    public partial class ConvertedFileManager
    {
        /// <summary>
        /// Kept in insertion order; when several pairs match a lookup, the earliest added wins.
        /// </summary>
        private List<ConvertedFiles> m_pConvertedFileList;
        private List<String> m_pTempFileList;

        public ConvertedFileManager()
        {
            m_pConvertedFileList = new List<ConvertedFiles>();
            m_pTempFileList = new List<String>();
        }

        public String FindConvertedFile( String original, FileType type )
        {
            if ( original != null )
            {
                List<ConvertedFiles> pConvertedFileList = m_pConvertedFileList;

                // A null original or an Unknown type returns null without scanning.
                if ( pConvertedFileList != null && pConvertedFileList.Count > 0 && type != FileType.Unknown )
                {
                    foreach(ConvertedFiles convertedFile in m_pConvertedFileList)
                    {
                        if ( convertedFile != null )
                        {
                            String convertedFilename = convertedFile.ConvertedFilePath;

                            // string.Equals compares ordinally and case-sensitively, so C:\a.wav
                            // and c:\A.wav count as different originals; the converted file's
                            // type, as FileTypeFromFileName reads it from the name, must also
                            // equal the requested type.
                            if ( string.Equals( original, convertedFile.OriginalFilePath ) &&
                                convertedFilename != null &&
                                FileTypeFromFileName( convertedFilename ) == type &&
                                File.Exists( convertedFilename ) )
                            {
                                return convertedFile.ConvertedFilePath;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public String FindOriginalFile( String converted )
        {
            if ( converted != null )
            {
                List<ConvertedFiles> pConvertedFileList = m_pConvertedFileList;

                if ( pConvertedFileList != null && pConvertedFileList.Count > 0 )
                {
                    foreach( ConvertedFiles convertedFile in m_pConvertedFileList )
                    {
                        // The reverse lookup checks that the original, not the converted file,
                        // still exists.
                        if ( convertedFile != null && 
                            string.Equals( converted, convertedFile.ConvertedFilePath ) &&
                            File.Exists( convertedFile.OriginalFilePath ) )
                        {
                            return convertedFile.OriginalFilePath;
                        }
                    }
                }
            }

            return null;
        }

        public void Add( ConvertedFiles pConvertedFile )
        {
            // No duplicate or null check; both lookups skip null entries.
            m_pConvertedFileList.Add( pConvertedFile );
        }

        public void AddRecordedFile( String pRecordingFile )
        {
            // Rebuilt if missing so the path can always be appended; the same path may be added
            // more than once.
            if ( m_pTempFileList == null )
                m_pTempFileList = new List<String>();

            m_pTempFileList.Add( pRecordingFile );
        }
    }			
}
