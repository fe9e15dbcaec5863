/*
 * A tool strip text box that follows the application's colour scheme. Its constructor subscribes
 * to the shared ApplicationColours change event, and each change is split by its flags into
 * separate application, border and tool strip hooks. Only the border hook does work by default,
 * applying the normal border colour; the other two are empty for subclasses.
 */
namespace Evdador.Podium.Controls
{
    using System.Windows.Forms;

    using Evdador.Forms;

    /// <summary>
    /// This control implements a rounded tool strip text box.
    /// </summary>
    class ToolStripRoundTextBox : Evdador.Forms.ToolStripTextBox, IGroupBoxToolStripControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ToolStripRoundTextBox()
        {
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
        }

        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            OnApplicationColoursChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The flags are independent, so one change can run several hooks, always in the order
        /// application, border, tool strip.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            if (e.ApplicationChanged == true)
            {
                this.OnUpdateApplicationColours();
            }
            if (e.BorderChanged == true)
            {
                this.OnUpdateBorderColours();
            }
            if (e.ToolStripChanged == true)
            {
                this.OnUpdateToolStripColours();
            }
        }

        /// <summary>
        /// Allow derivations to update application colours.
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {
        }

        /// <summary>
        /// Allow derivations to update border colours.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            this.BorderColor = ApplicationColours.Instance.BorderNormal;
        }

        /// <summary>
        /// Allow derivations to update tool strip colours.
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {
        }
    }
}
