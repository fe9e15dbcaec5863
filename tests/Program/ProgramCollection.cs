using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Evdador.Podium.Controller;
using Microsoft.Win32;
using Xunit;

namespace Podium.Tests.Program
{
    /// <summary>
    /// The program's controller and its settings are shared by the whole process, so these tests
    /// run one at a time and alone.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection : ICollectionFixture<UserSettingsKeeper>
    {
    }

    /// <summary>
    /// Puts the user's settings that the program's tests change back as they were before them: the
    /// recent-files list, which saving and opening projects add to, and the colour and font
    /// settings files, which closing the main window writes.
    /// </summary>
    public sealed class UserSettingsKeeper : IDisposable
    {
        // Asked of the program itself: the company and product names come from the calling assembly.
        private readonly string m_location = (string)typeof(ApplicationController)
            .GetMethod("GetMruLocation", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        private readonly Dictionary<string, object> m_values;
        private readonly string[] m_files = new[] { "ApplicationColours.config", "ApplicationFonts.config" }
            .Select(name => Path.Combine(System.Windows.Forms.Application.UserAppDataPath, name)).ToArray();
        private readonly byte[][] m_contents;

        public UserSettingsKeeper()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_location))
            {
                if (key != null)
                    m_values = key.GetValueNames().ToDictionary(name => name, name => key.GetValue(name));
            }
            m_contents = m_files.Select(path => File.Exists(path) ? File.ReadAllBytes(path) : null).ToArray();
        }

        public void Dispose()
        {
            for (int i = 0; i < m_files.Length; i++)
            {
                if (m_contents[i] != null)
                    File.WriteAllBytes(m_files[i], m_contents[i]);
                else
                    File.Delete(m_files[i]);
            }

            Registry.CurrentUser.DeleteSubKeyTree(m_location, false);
            if (m_values == null)
                return;

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_location))
            {
                foreach (KeyValuePair<string, object> value in m_values)
                    key.SetValue(value.Key, value.Value);
            }
        }
    }

    /// <summary>
    /// Answers the next visible form of the named toolkit type that the program shows on this
    /// thread, as a user would: a timer looks for it every 50 ms.
    /// </summary>
    internal abstract class FormAnswer : IDisposable
    {
        private readonly Timer m_timer = new Timer();
        private readonly string m_formTypeName;

        protected FormAnswer(string formTypeName)
        {
            m_formTypeName = formTypeName;
            m_timer.Interval = 50;
            m_timer.Tick += Timer_Tick;
            m_timer.Start();
        }

        protected abstract void Answer(Form box);

        private void Timer_Tick(object sender, EventArgs e)
        {
            Form box = System.Windows.Forms.Application.OpenForms.Cast<Form>()
                .FirstOrDefault(form => form.GetType().Name == m_formTypeName && form.Visible);
            if (box == null)
                return;

            m_timer.Stop();
            Answer(box);
        }

        public void Dispose()
        {
            m_timer.Stop();
            m_timer.Dispose();
        }
    }

    /// <summary>
    /// Answers the next message box the program shows on this thread, as a user would.
    /// </summary>
    internal sealed class MessageBoxAnswer : FormAnswer
    {
        private readonly DialogResult m_answer;

        public MessageBoxAnswer(DialogResult answer) : base("MessageBoxForm")
        {
            m_answer = answer;
        }

        /// <summary>
        /// The caption of the box that was answered; null while none has shown.
        /// </summary>
        public string Caption { get; private set; }

        protected override void Answer(Form box)
        {
            Caption = box.Text;
            box.DialogResult = m_answer;
        }
    }
}
