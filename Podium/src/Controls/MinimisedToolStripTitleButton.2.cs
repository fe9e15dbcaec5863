/*
 * Title button for a minimised tool strip that draws on a transparent background and follows the
 * shared ApplicationColours instance. The constructor subscribes to its change event and Dispose
 * unsubscribes. Each event goes through OnApplicationColoursChanged, which calls one virtual
 * update per changed flag, so subclasses can override just the area they need. Text colours are
 * not set in the constructor, so they keep the base values until a border change arrives.
 */
using System.Drawing;
using Evdador.Forms;

namespace Evdador.Podium.Controls {
    internal class MinimisedToolStripTitleButton : TextButton {
        #region Constructors

        public MinimisedToolStripTitleButton() {
            // The handler is subscribed to the shared ApplicationColours instance until this
            // button is disposed.
            ApplicationColours.Instance.ApplicationColoursChanged += ApplicationColours_ApplicationColoursChanged;

            BorderColor = Color.Transparent;
            BackColor = Color.Transparent;

            HoverBackColor = Color.Transparent;
            PressedBackColor = Color.Transparent;
        }

        protected override void Dispose( bool disposing ) {
            // Unsubscribe only on explicit disposal, since the singleton's event otherwise keeps
            // holding this button.
            if ( disposing ) {
                ApplicationColours.Instance.ApplicationColoursChanged -= ApplicationColours_ApplicationColoursChanged;
            }

            base.Dispose( disposing );
        }

        #endregion

        #region Application colour methods

        private void ApplicationColours_ApplicationColoursChanged( object sender, ApplicationColoursChangedEventArgs e ) {
            OnApplicationColoursChanged( e );
        }

        protected virtual void OnApplicationColoursChanged( ApplicationColoursChangedEventArgs e ) {
            // The flags are checked independently, so one event can run several updates, with
            // border before tool strip.
            if ( e.ApplicationChanged ) {
                OnUpdateApplicationColours();
            }

            if ( e.BorderChanged ) {
                OnUpdateBorderColours();
            }

            if ( e.ToolStripChanged ) {
                OnUpdateToolStripColours();
            }
        }

        protected virtual void OnUpdateApplicationColours() {}

        /// <summary>
        /// Border changes set both text and shadow colours for every state, while tool strip
        /// changes set only the shadows.
        /// </summary>
        protected virtual void OnUpdateBorderColours() {
            ForeColor = ApplicationColours.Instance.TextColour;
            HoverForeColor = ApplicationColours.Instance.TextColour;
            PressedForeColor = ApplicationColours.Instance.TextColour;

            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowColour;
        }

        protected virtual void OnUpdateToolStripColours() {
            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowColour;
        }

        #endregion
    }
}
