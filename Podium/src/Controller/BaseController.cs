/*
 * Gives every controller a common set of notifications that views subscribe to: refresh, data
 * sync, interface sync, disable and enable. Each public method wraps its notification in event
 * arguments and calls a protected virtual On method. That method raises the event only when
 * something is subscribed. Derived controllers override the On methods to pass the same call on to
 * their child controllers after the base raise.
 */
using System;
using System.Collections.Generic;
using Evdador.Podium;
using Evdador.Podium.Data;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Diagnostics;

namespace Evdador.Podium.Controller
{
  abstract class BaseController
  {
    #region Events

    public event EventHandler RefreshUserInterface;
    public event EventHandler SynchroniseData;
    public event EventHandler SynchroniseUserInterface;
    public event DisableUserInterfaceEventHandler DisableUserInterface;
    public event EnableUserInterfaceEventHandler EnableUserInterface;

    #endregion

    #region Public Methods

    public void RefreshUI()
    {
      OnRefreshUserInterface(EventArgs.Empty);
    }

    public void SyncData()
    {
      OnSynchroniseData(EventArgs.Empty);
    }

    public void SyncUserInterface()
    {
      OnSynchroniseUserInterface(EventArgs.Empty);
    }

    public void DisableUI( string reason )
    {
      DisableUI( reason, null );
    }

    /// <summary>
    /// A null ignore list is accepted: it is only enumerated when non-null, and it is handed to the
    /// event arguments as given.
    /// </summary>
    public void DisableUI( string reason, List<string> ignore )
    {
      Evdador.Diagnostics.Trace.WriteLine( " --- Disabling User Interface --- ", System.Diagnostics.TraceLevel.Info );

      // The ignored control names are traced only when the switch is at Verbose; at lower levels
      // both the header and the names are skipped.
      if ( Evdador.Diagnostics.Trace.Switch.Level == System.Diagnostics.TraceLevel.Verbose )
      {
        Evdador.Diagnostics.Trace.WriteLine("Ignoring the following controls:", System.Diagnostics.TraceLevel.Verbose);

        if ( ignore != null )
        {
          foreach ( string ignoreName in ignore )
          {
            Evdador.Diagnostics.Trace.WriteLine( ignoreName, System.Diagnostics.TraceLevel.Verbose );
          }
        }
      }

      OnDisableUserInterface( new DisableUserInterfaceEventArgs( reason, ignore ) );

      Evdador.Diagnostics.Trace.WriteLine( " --- Done: user interface disabled --- ", System.Diagnostics.TraceLevel.Info );
    }

    public void EnableUI()
    {
      Evdador.Diagnostics.Trace.WriteLine( " --- Enabling User Interface --- ", System.Diagnostics.TraceLevel.Info );

      OnEnableUserInterface( new EnableUserInterfaceEventArgs() );

      Evdador.Diagnostics.Trace.WriteLine( " --- Done: user interface enabled --- ", System.Diagnostics.TraceLevel.Info );
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// The null check keeps a raise with no subscribers from throwing. PodcastController's
    /// overrides call this first, so this controller's own listeners run before the request is
    /// passed on.
    /// </summary>
    protected virtual void OnRefreshUserInterface(EventArgs e)
    {
      if ( RefreshUserInterface != null )
      {
        RefreshUserInterface( this, e );
      }
    }

    protected virtual void OnSynchroniseData( EventArgs e )
    {
      if ( SynchroniseData != null )
      {
        SynchroniseData( this, e );
      }
    }

    protected virtual void OnSynchroniseUserInterface( EventArgs e )
    {
      if ( SynchroniseUserInterface != null )
      {
        SynchroniseUserInterface( this, e );
      }
    }

    protected virtual void OnDisableUserInterface( DisableUserInterfaceEventArgs e )
    {
      if ( DisableUserInterface != null )
      {
        DisableUserInterface( this, e );
      }
    }

    protected virtual void OnEnableUserInterface( EnableUserInterfaceEventArgs e )
    {
      if ( EnableUserInterface != null )
      {
        EnableUserInterface( this, e );
      }
    }

    #endregion
  }
}
