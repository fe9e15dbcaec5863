using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Podium.Tests.Program
{
    /// <summary>
    /// The program's controller and its settings are shared by the whole process, so these tests
    /// run one at a time and alone.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection
    {
    }

    /// <summary>
    /// Answers the next message box the program shows on this thread, as a user would.
    /// </summary>
    internal sealed class MessageBoxAnswer : IDisposable
    {
        private readonly Timer m_timer = new Timer();
        private readonly DialogResult m_answer;

        public MessageBoxAnswer(DialogResult answer)
        {
            m_answer = answer;
            m_timer.Interval = 50;
            m_timer.Tick += Timer_Tick;
            m_timer.Start();
        }

        /// <summary>
        /// The caption of the box that was answered; null while none has shown.
        /// </summary>
        public string Caption { get; private set; }

        private void Timer_Tick(object sender, EventArgs e)
        {
            Form box = System.Windows.Forms.Application.OpenForms.Cast<Form>()
                .FirstOrDefault(form => form.GetType().Name == "MessageBoxForm");
            if (box != null)
            {
                m_timer.Stop();
                Caption = box.Text;
                box.DialogResult = m_answer;
            }
        }

        public void Dispose()
        {
            m_timer.Stop();
            m_timer.Dispose();
        }
    }
}
