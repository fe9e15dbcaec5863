/*
 * Defines the errors the configuration layer raises for a missing file, a missing folder, a
 * permission failure and a missing setting. Each one carries its message plus the path or setting
 * it concerns, which can be read back through a get-only property. The first three derive from
 * ConfigInterfaceException, so one catch of that type handles all of them. MissingSettingException
 * derives directly from Exception, so such a catch does not handle it.
 */
using System;

namespace Evdador.Podium.Config.Interface
{
    public class ConfigInterfaceException : Exception
    {
        public ConfigInterfaceException(string message)
            : base(message)
        {
        }
    }

    public class ConfigFileNotFoundException : ConfigInterfaceException
    {
        string m_filename;

        public ConfigFileNotFoundException(string message, string filename)
            : base(message)
        {
            m_filename = filename;
        }

        public string Filename
        {
            get { return m_filename; }
        }
    }

    public class ConfigDirectoryNotFoundException : ConfigInterfaceException
    {
        string m_directory;

        public ConfigDirectoryNotFoundException(string message, string directory)
            : base(message)
        {
            m_directory = directory;
        }

        public string Directory
        {
            get
            {
                return m_directory;
            }
        }
    }

    public class ConfigPermissionException : ConfigInterfaceException
    {
        string m_filename;

        public ConfigPermissionException(string message, string filename)
            : base(message)
        {
            m_filename = filename;
        }

        /// <summary>
        /// Leaves Filename null, for permission failures that are not tied to one file.
        /// </summary>
        public ConfigPermissionException(string message)
            : base(message)
        {
        }

        public string Filename
        {
            get { return m_filename; }
        }
    }

    public class MissingSettingException : Exception
    {
        MissingSetting m_missingSetting;

        public MissingSettingException(MissingSetting missingSetting, string message)
            : base(message)
        {
            m_missingSetting = missingSetting;
        }

        public MissingSetting MissingSetting
        {
            get { return m_missingSetting; }
        }
    }
}
