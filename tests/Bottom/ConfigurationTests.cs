/*
 * Checks that ApplicationConfiguration saves its application section and custom sections to a file
 * and reads them back, with and without a password. xUnit makes a new class instance for each
 * test, so each test gets its own file path, and Dispose deletes that file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Evdador.Configuration;
using Xunit;

namespace Podium.Tests.Bottom
{
    public class ConfigurationTests : IDisposable
    {
        readonly string m_path = Path.Combine(Path.GetTempPath(), "podium-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            File.Delete(m_path);
        }

        [Fact]
        public void SavesEncryptedAndReadsBack()
        {
            ApplicationConfiguration saved = new ApplicationConfiguration(m_path);
            saved.ApplicationSection.Settings["ftpaddress"] = "127.0.0.1";
            saved.ApplicationSection.Settings["port"] = "2121";
            ConfigurationSection custom = new ConfigurationSection("Window");
            custom.Settings["width"] = "640";
            saved.CustomSections.Add(custom);
            saved.Encrypted = true;
            saved.EncryptionPassword = "secret";
            saved.Save();

            // No setting name may show in the raw bytes read as ASCII, which shows the saved file
            // is not plain text.
            Assert.DoesNotContain("ftpaddress", Encoding.ASCII.GetString(File.ReadAllBytes(m_path)));

            ApplicationConfiguration loaded = new ApplicationConfiguration(m_path);
            loaded.Encrypted = true;
            loaded.EncryptionPassword = "secret";
            loaded.Open();

            Assert.Equal("127.0.0.1", loaded.ApplicationSection.Settings["ftpaddress"]);
            Assert.Equal("2121", loaded.ApplicationSection.Settings["port"]);
            // A setting that was never saved reads as null rather than throwing.
            Assert.Null(loaded.ApplicationSection.Settings["ftpusername"]);
            Assert.Equal("Window", loaded.CustomSections[0].Name);
            Assert.Equal("640", loaded.CustomSections[0].Settings["width"]);
        }

        [Fact]
        public void APlainFileFailsToDecryptAndOpensPlain()
        {
            // The program opens its file encrypted first and falls back to plain XML on a
            // CryptographicException.
            ApplicationConfiguration saved = new ApplicationConfiguration(m_path);
            saved.ApplicationSection.Settings["copyright"] = "me";
            saved.Save();

            ApplicationConfiguration loaded = new ApplicationConfiguration(m_path);
            loaded.Encrypted = true;
            loaded.EncryptionPassword = "secret";
            // Opening a plain file with Encrypted set must throw CryptographicException; with
            // Encrypted cleared, the same object then opens the file as plain XML.
            Assert.Throws<CryptographicException>(() => loaded.Open());

            loaded.Encrypted = false;
            loaded.Open();
            Assert.Equal("me", loaded.ApplicationSection.Settings["copyright"]);
        }
    }
}
