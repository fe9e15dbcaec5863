/*
 * Round toolbar text box that follows the application's colour scheme.
 */
namespace Evdador.Podium.Controls
{
  using System.Windows.Forms;

  using Evdador.Design;
  using Evdador.Exceptions.Controls;
  using Evdador.Forms;



  /// <summary>
  /// Summary description for ToolStripRoundTextBox.
  /// </summary>
  internal class ToolStripRoundTextBox : Evdador.Forms.ToolStripTextBox, IGroupBoxToolStripControl
  {
    public ToolStripRoundTextBox() 
		{
      // Subscribes to the ApplicationColours singleton's change event, so colour updates reach
      // this box while it exists.
      ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);
		}


    #region Application Colours
    private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
    {
      this.OnApplicationColoursChanged(e);
    }

    /// <summary>
    /// Each flag in the event args runs its own hook, so one event can trigger several updates.
    /// </summary>
    protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
    {
      if (e.ApplicationChanged)
      {
        this.OnUpdateApplicationColours();
      }
      if (e.BorderChanged)
      {
        this.OnUpdateBorderColours();
      }
      if (e.ToolStripChanged)
      {
        this.OnUpdateToolStripColours();
      }
    }

    /// <summary>
    /// Left empty here; subclasses can override it.
    /// </summary>
    protected virtual void OnUpdateApplicationColours()
    {
      // LabelColor is handled by the GroubBox when it is locked or unlocked
    }

    protected virtual void OnUpdateBorderColours()
    {
      // Only border changes alter this control, which takes its border colour from the current
      // application colours.
      this.BorderColor = ApplicationColours.Instance.BorderNormal;
    }

    protected virtual void OnUpdateToolStripColours()
    {
      // Not Needed
    }

  

    #endregion
  }
}
