using System.Windows.Forms;
using Evdador.Podium.Config.Interface;
using Xunit;

namespace Podium.Tests.Network
{
    // In the server's collection only so that it never shows a form while the folder browser test does.
    [Collection("FTP server")]
    public class OptionsDialogTests
    {
        [Fact]
        public void OpensWithItsLayoutAndReturnsTheChosenOption()
        {
            using (OptionsDialog dialog = new OptionsDialog("First line", "Second line"))
            {
                Button current = (Button)dialog.Controls.Find("m_buttonCurrentOptions", false)[0];
                Button newOptions = (Button)dialog.Controls.Find("m_buttonNewOptions", false)[0];
                Label label2 = (Label)dialog.Controls.Find("m_label2", false)[0];
                Timer click = new Timer();
                click.Interval = 50;
                click.Tick += (s, e) => { click.Stop(); current.PerformClick(); };
                dialog.Shown += (s, e) => click.Start();

                Assert.Equal(DialogResult.No, dialog.ShowDialog());
                Assert.Equal("Second line", label2.Text);
                // The buttons stand side by side, as the form's resources place them.
                Assert.True(newOptions.Right <= current.Left);
                click.Dispose();
            }
        }
    }
}
