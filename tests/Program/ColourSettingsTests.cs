/*
 * Checks that the shared ApplicationColours instance writes its three colours to the user settings
 * file and reads them back. The instance's colours and the file's bytes are captured first and put
 * back in finally, so later tests using the same instance and file see no change.
 */
using System.Drawing;
using System.IO;
using Evdador.Podium;
using Xunit;

namespace Podium.Tests.Program
{
    /// <summary>
    /// The colour options the main window keeps in the user settings.
    /// </summary>
    [Collection("Program")]
    public class ColourSettingsTests
    {
        [Fact]
        public void ChosenColoursAreSavedAndReadBack()
        {
            ApplicationColours colours = ApplicationColours.Instance;
            string settings = Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "ApplicationColours.config");
            // A null here records that no file existed, which the finally block turns into a
            // delete.
            byte[] previous = File.Exists(settings) ? File.ReadAllBytes(settings) : null;
            Color application = colours.ApplicationNormal;
            Color toolStrip = colours.ToolStripNormal;
            Color border = colours.BorderNormal;
            try
            {
                colours.SetApplicationColours(Color.FromArgb(200, 40, 40), Color.FromArgb(40, 160, 40), Color.FromArgb(40, 40, 200));
                // The test compares against what the instance reports after setting, so it does
                // not assume the setter keeps the arguments unchanged.
                Color savedApplication = colours.ApplicationNormal;
                Color savedToolStrip = colours.ToolStripNormal;
                Color savedBorder = colours.BorderNormal;
                colours.SaveToUserSettings();

                // Greys overwrite the values in memory, so only a real load can bring the saved
                // colours back.
                colours.SetApplicationColours(Color.FromArgb(90, 90, 90), Color.FromArgb(120, 120, 120), Color.FromArgb(150, 150, 150));
                colours.LoadFromUserSettings();

                // ToArgb compares the colour values alone, whereas Color equality would also
                // compare names.
                Assert.Equal(savedApplication.ToArgb(), colours.ApplicationNormal.ToArgb());
                Assert.Equal(savedToolStrip.ToArgb(), colours.ToolStripNormal.ToArgb());
                Assert.Equal(savedBorder.ToArgb(), colours.BorderNormal.ToArgb());
            }
            finally
            {
                colours.SetApplicationColours(application, toolStrip, border);
                if (previous != null)
                {
                    File.WriteAllBytes(settings, previous);
                }
                else if (File.Exists(settings))
                {
                    File.Delete(settings);
                }
            }
        }
    }
}
