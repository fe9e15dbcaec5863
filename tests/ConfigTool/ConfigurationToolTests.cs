/*
 * Each test writes a podium.config, opens the configuration window and drives it through protected
 * methods reached by reflection. Modal windows are answered by a timer while a click is running.
 * The test then checks the file or the PodcastConfiguration singleton, which the window shares.
 * The constructor snapshots the file's bytes and the registry's folder list, and Dispose restores
 * the folder first, then the file, then the registry, and removes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Evdador.Podium.Config;
using Evdador.Podium.Config.Interface;
using Microsoft.Win32;
using Xunit;

namespace Podium.Tests.ConfigTool
{
    /// <summary>
    /// The configuration tool as a user drives it: its window loads podium.config, the page's
    /// controls are clicked and typed into, and Save writes the file. podium.config (under the
    /// program's common configuration folder) and the list of settings folders in the registry are
    /// shared with the Network tests, so these run in the same collection and put both back.
    /// </summary>
    [Collection("FTP server")]
    public class ConfigurationToolTests : IDisposable
    {
        /// <summary>
        /// The values under this key are named "File 0", "File 1" and so on. The snapshot keeps
        /// them in name order, and Dispose writes them back under the same names.
        /// </summary>
        private const string FolderList = @"SOFTWARE\Evdador\Podium\Configuration\MRU";

        /// <summary>
        /// The window works on this same singleton, so the in-memory values the tests set are the
        /// ones it sees.
        /// </summary>
        private readonly PodcastConfiguration m_config = PodcastConfiguration.GetInstance();
        private readonly string m_localFolder;
        private readonly string m_configFile;
        private readonly byte[] m_savedConfig;
        private readonly object[] m_savedFolderList;
        private readonly string m_otherFolder;

        public ConfigurationToolTests()
        {
            m_configFile = m_config.GetLocalConfigurationFileName();
            m_localFolder = Path.GetDirectoryName(m_configFile);
            // Null means no file existed, so Dispose deletes whatever a test wrote.
            m_savedConfig = File.Exists(m_configFile) ? File.ReadAllBytes(m_configFile) : null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FolderList))
            {
                // Null records that the key did not exist, so Dispose leaves it deleted.
                m_savedFolderList = key == null ? null
                    : key.GetValueNames().OrderBy(n => n).Select(n => key.GetValue(n)).ToArray();
            }
            // A unique folder per instance acts as the second settings folder that the tests can
            // switch to.
            m_otherFolder = Path.Combine(Path.GetTempPath(), "podium-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_otherFolder);
        }

        public void Dispose()
        {
            // A refused change must not leave the configuration pointing elsewhere for later tests.
            m_config.ChangeSavedFolder(m_localFolder);
            if (m_savedConfig != null)
                File.WriteAllBytes(m_configFile, m_savedConfig);
            else if (File.Exists(m_configFile))
                File.Delete(m_configFile);
            // With false, a missing key is not an error, so this works whether or not a test
            // created it.
            Registry.LocalMachine.DeleteSubKeyTree(FolderList, false);
            if (m_savedFolderList != null)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FolderList))
                {
                    for (int i = 0; i < m_savedFolderList.Length; i++)
                        key.SetValue("File " + i, m_savedFolderList[i]);
                }
            }
            Directory.Delete(m_otherFolder, true);
        }

        /// <summary>
        /// A plain podium.config, as the program reads it when it is not encrypted.
        /// </summary>
        private static void WritePlainConfig(string file, bool passwordChecking, bool publishPasswordChecking)
        {
            // Concatenating a bool writes "True" or "False" into the setting.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n  <section name=\"Application\">\r\n"
                + "    <setting name=\"passwordchecking\">" + passwordChecking + "</setting>\r\n"
                + "    <setting name=\"publishpasswordchecking\">" + publishPasswordChecking + "</setting>\r\n"
                + "  </section>\r\n</configuration>\r\n");
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants, and Single throws unless exactly one control has that
            // name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// What a mouse click does: the control's own OnClick, so a check box toggles and raises Click.
        /// </summary>
        private static void Click(Control control)
        {
            // OnClick is protected, so it is called by reflection. DoEvents then runs any messages
            // the click queued before the test looks at the result.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        private static string ToolString(string name)
        {
            // GetString uses the current UI culture, so the expected text matches whatever
            // language the tool shows.
            return new ResourceManager("Evdador.Podium.Config.LocalisedResources", typeof(ConfigurationForm).Assembly).GetString(name);
        }

        /// <summary>
        /// Answers the first modal window that <paramref name="answer"/> accepts while
        /// <paramref name="action"/> runs, as a user would; returns the window's title.
        /// </summary>
        private static string Answering(Func<Form, bool> answer, Action action)
        {
            // Stays null if no window is accepted before action returns.
            string title = null;
            // A Windows Forms timer ticks on the UI thread's message loop. It keeps firing while a
            // modal window runs its own loop inside action, which is what lets the handler answer
            // that window.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    // OpenForms is copied first because closing a form inside the loop would
                    // change the collection being enumerated.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.Visible && answer(form))
                        {
                            // Only the first accepted window is answered; stopping the timer keeps
                            // later windows from being handled.
                            timer.Stop();
                            title = form.Text;
                            break;
                        }
                    }
                };
                timer.Start();
                action();
            }
            return title;
        }

        private static ConfigurationForm OpenTool()
        {
            ConfigurationForm form = ConfigurationForm.GetInstance();
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void PasswordSettingsAreSavedAndReadBackWithAMismatchShown()
        {
            // Both publish and edit password checking start on.
            WritePlainConfig(m_configFile, true, true);
            ConfigurationForm form = OpenTool();
            try
            {
                CheckBox publish = Find<CheckBox>(form, "m_CheckBoxPublishPassword");
                CheckBox edit = Find<CheckBox>(form, "m_CheckboxPassword");
                Assert.True(publish.Checked);
                // While publish checking is on, the edit check box is disabled.
                Assert.False(edit.Enabled);

                // The click toggles publish checking off, which enables the edit check box and
                // leaves it checked.
                Click(publish);
                Assert.True(edit.Enabled);
                Assert.True(edit.Checked);

                Find<TextBox>(form, "m_TextBoxNewPassword").Text = "n3w-secret";
                // The confirmation differs from the new password only in the case of its last
                // letter.
                Find<TextBox>(form, "m_TextboxComfirmPassword").Text = "n3w-secreT";
                Label match = Find<Label>(form, "m_passwordMatchLabel");
                Assert.Equal(ToolString("PasswordsDoNotMatch"), match.Text);
                Assert.Equal(System.Drawing.Color.Red, match.ForeColor);

                // Saving with a mismatch is refused with a message and writes nothing.
                DateTime before = File.GetLastWriteTimeUtc(m_configFile);
                // The refusal is recognised as any window other than the tool whose title is the
                // product name. Close answers it and returns true, so Answering stops.
                string refusal = Answering(f => f != form && f.Text == ConfigurationForm.ProductApplicationName && Close(f),
                    () => Click(Find<Button>(form, "m_buttonSave")));
                Assert.Equal(ConfigurationForm.ProductApplicationName, refusal);
                // An unchanged write time shows that the refused save left the file alone.
                Assert.Equal(before, File.GetLastWriteTimeUtc(m_configFile));

                Find<TextBox>(form, "m_TextboxComfirmPassword").Text = "n3w-secret";
                Assert.Equal(ToolString("PasswordsDoMatch"), match.Text);
                // With the passwords matching, this save writes the file.
                Click(Find<Button>(form, "m_buttonSave"));
            }
            finally
            {
                form.Close();
            }

            // Read back: a new window loads the file again, over other values in memory.
            m_config.Password = "other";
            m_config.PublishPasswordChecking = true;
            form = OpenTool();
            try
            {
                Assert.False(Find<CheckBox>(form, "m_CheckBoxPublishPassword").Checked);
                Assert.True(Find<CheckBox>(form, "m_CheckboxPassword").Checked);
                Assert.Equal("n3w-secret", Find<TextBox>(form, "m_TextBoxNewPassword").Text);
                // The saved password is the one the configuration accepts.
                Assert.True(m_config.CheckPassword("n3w-secret"));
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// Returns true so that Answering counts the window as answered and stops.
        /// </summary>
        private static bool Close(Form form)
        {
            form.Close();
            return true;
        }

        [Fact]
        public void AFolderChangeRefusedKeepsTheFolder()
        {
            // Here only password checking is on in the local file.
            WritePlainConfig(m_configFile, true, false);
            // The other folder holds settings of its own, so the change asks first.
            WritePlainConfig(Path.Combine(m_otherFolder, "podium.config"), false, false);
            // The other file's bytes are kept to prove later that nothing was written there.
            byte[] otherSettings = File.ReadAllBytes(Path.Combine(m_otherFolder, "podium.config"));
            // Both folders go into the registry list so the combo box offers them.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FolderList))
            {
                key.SetValue("File 0", m_localFolder);
                key.SetValue("File 1", m_otherFolder);
            }

            ConfigurationForm form = OpenTool();
            try
            {
                ComboBox folders = Find<ComboBox>(form, "m_ComboBoxConfigurationFileDirectory");
                Assert.Equal(m_localFolder, folders.Text);

                // Choosing the other folder raises the options question, which is cancelled. A
                // non-null title proves the question was shown.
                string asked = Answering(f => f is OptionsDialog && Cancel(f),
                    () => folders.SelectedIndex = folders.Items.IndexOf(m_otherFolder));
                Assert.NotNull(asked);

                Assert.Equal(m_localFolder, folders.Text);
                Assert.Equal(m_localFolder, m_config.GetConfigFileDirectory());
                // Password checking still comes from the local file, so the settings were not
                // reloaded from the other folder.
                Assert.True(Find<CheckBox>(form, "m_CheckboxPassword").Checked);

                Click(Find<Button>(form, "m_buttonSave"));
            }
            finally
            {
                form.Close();
            }

            // The settings stayed in the first folder, and the other folder's file is untouched.
            Assert.Equal(otherSettings, File.ReadAllBytes(Path.Combine(m_otherFolder, "podium.config")));
            // It is set off in memory so that finding it on after the load proves the saved local
            // file was read.
            m_config.PasswordChecking = false;
            Assert.True(m_config.LoadConfigurationFile());
            Assert.True(m_config.PasswordChecking);
            Assert.Equal(m_localFolder, m_config.GetConfigFileDirectory());
        }

        [Fact]
        public void ABrowsedFolderChangeCancelledLeavesTheSettingsWhereTheyWere()
        {
            WritePlainConfig(m_configFile, true, false);
            string first = Path.Combine(m_otherFolder, "A");
            string second = Path.Combine(m_otherFolder, "B");
            Directory.CreateDirectory(first);
            Directory.CreateDirectory(second);
            WritePlainConfig(Path.Combine(second, "podium.config"), false, false);
            // The settings are in the first folder, as the tool's own change puts them.
            Assert.True(m_config.LoadConfigurationFile());
            Assert.True(m_config.ChangeSavedFolder(first));
            m_config.SaveConfigurationFile();
            string settingsFolder = m_config.GetConfigFileDirectory();

            ConfigurationForm form = OpenTool();
            try
            {
                ComboBox folders = Find<ComboBox>(form, "m_ComboBoxConfigurationFileDirectory");
                // The folder browser is a private field of the ConfigurationToolSettings control.
                // Its path is preset, so pressing OK chooses the second folder.
                FolderBrowserDialog browser = (FolderBrowserDialog)typeof(ConfigurationToolSettings)
                    .GetField("m_ConfigFileDirFolderBrowseDialog", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(folders.FindForm().Controls.OfType<ConfigurationToolSettings>().Single());
                browser.SelectedPath = second;

                // The folder browser is answered OK on the second folder, the question that follows Cancel.
                bool browsed = false;
                // The handler returns false after pressing OK so the timer keeps running and can
                // cancel the options question that follows. browsed keeps OK from being pressed
                // twice.
                string asked = Answering(f =>
                {
                    if (f is OptionsDialog)
                        return Cancel(f);
                    // The browser's window is recognised by being a type declared inside
                    // CommonDialog.
                    if (!browsed && f.GetType().DeclaringType == typeof(CommonDialog))
                    {
                        browsed = true;
                        // The OK button is searched for among the window's controls and their
                        // direct children.
                        f.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>()))
                            .OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    }
                    return false;
                }, () => Click(Find<Button>(form, "m_ButtonBrowse")));
                Assert.NotNull(asked);

                // The cancelled question must leave both the configuration and the combo box on
                // the first folder.
                Assert.Equal(settingsFolder, m_config.GetConfigFileDirectory());
                Assert.Equal(settingsFolder, folders.Text);
            }
            finally
            {
                form.Close();
            }
        }

        private static bool Cancel(Form dialog)
        {
            Find<Button>(dialog, "m_buttonCancel").PerformClick();
            return true;
        }
    }
}
