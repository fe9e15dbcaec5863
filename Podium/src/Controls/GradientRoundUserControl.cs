/*
 * Keeps a gradient-filled control in step with the shared application colour scheme. The
 * constructor subscribes to the ApplicationColours singleton, and each change notification is
 * routed through OnApplicationColoursChanged to overridable update methods, one per colour area.
 */
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
  class GradientRoundUserControl : GradientUserControl
  {
    #region Constructor

    public GradientRoundUserControl()
    {
      ApplicationColours.Instance.ApplicationColoursChanged += ApplicationColours_ApplicationColoursChanged;
    }

    #endregion

    #region Event Handlers

    private void ApplicationColours_ApplicationColoursChanged( object sender, ApplicationColoursChangedEventArgs e )
    {
      OnApplicationColoursChanged( e );
    }

    #endregion

    #region Protected Methods

    protected virtual void OnApplicationColoursChanged( ApplicationColoursChangedEventArgs e )
    {
      // The flags are tested independently, so one notification can trigger any combination of the
      // three updates, always in this order.
      if ( e.ApplicationChanged )
      {
        OnUpdateApplicationColours();
      }

      if ( e.BorderChanged )
      {
        OnUpdateBorderColours();
      }

      if ( e.ToolStripChanged )
      {
        OnUpdateToolStripColours();
      }
    }

    protected virtual void OnUpdateApplicationColours()
    {
    }

    protected virtual void OnUpdateBorderColours()
    {
      // An alpha of 128 draws the border at about half opacity over the normal border colour.
      BorderColor = System.Drawing.Color.FromArgb( 128, ApplicationColours.Instance.BorderNormal );
    }

    protected virtual void OnUpdateToolStripColours()
    {
      BackColor = ApplicationColours.Instance.ToolStripLight;
      BackColor2 = ApplicationColours.Instance.ToolStripNormal;
    }

    #endregion
  }
}
