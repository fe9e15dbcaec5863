/*
 * Defines a base for controllers that raise five user-interface events: refresh, data
 * synchronisation, interface synchronisation, disable and enable. Each public trigger method
 * builds its event arguments and calls a protected virtual On method, which raises the matching
 * event if any handler is attached. Subclasses override these On methods to raise their own event
 * first and then pass the same call on to a child controller, so one call can cascade down a chain
 * of controllers.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Podium.Controller
{
	internal abstract class BaseController
	{
		public event EventHandler RefreshUserInterface;
		public event EventHandler SynchroniseData;
		public event EventHandler SynchroniseUserInterface;
		
		/// <summary>
		/// Unlike the three plain EventHandler events, disable and enable use their own argument
		/// types; disable's arguments carry a reason and a list of controls to leave alone.
		/// </summary>
		public event DisableUserInterfaceEventHandler DisableUserInterface;
		public event EnableUserInterfaceEventHandler EnableUserInterface;      

        public void RefreshUI(){OnRefreshUserInterface( EventArgs.Empty );}

		protected virtual void OnRefreshUserInterface( EventArgs e )
		{
            // The null check skips raising when no handler is attached, because invoking an event
            // with no subscribers would throw.
            if(RefreshUserInterface != null)
            {
                RefreshUserInterface(this , e);
            }
		}	

        public void SyncData(){OnSynchroniseData( EventArgs.Empty );}

		protected virtual void OnSynchroniseData( EventArgs e )
		{
            if (SynchroniseData != null)
            {
                SynchroniseData(this, e);
            }
		}

        public void SyncUserInterface(){OnSynchroniseUserInterface( EventArgs.Empty );}

		protected virtual void OnSynchroniseUserInterface( EventArgs e )
		{
            if(SynchroniseUserInterface != null)
            {
                SynchroniseUserInterface(this , e);
            }
		}

        public void DisableUI(string reason) { DisableUI(reason, null); }
        /// <summary>
        /// Writes trace lines at Info level around the call. The names in ignore are only written
        /// when the trace switch is at Verbose. A null ignore list is allowed and is passed into
        /// the event arguments unchanged, so handlers must allow for it.
        /// </summary>
        public void DisableUI(string reason, List<string> ignore)
        {
            Diagnostics.Trace.WriteLine(" --- Disabling User Interface --- ", System.Diagnostics.TraceLevel.Info);
            if (Diagnostics.Trace.Switch.Level == System.Diagnostics.TraceLevel.Verbose)
            {
                Diagnostics.Trace.WriteLine("Ignoring the following controls:", System.Diagnostics.TraceLevel.Verbose);

                if (ignore != null)
                {
                    foreach (string ignoreControl in ignore)
                    {
                        Diagnostics.Trace.WriteLine(ignoreControl, System.Diagnostics.TraceLevel.Verbose);
                    }
                }
            }

            OnDisableUserInterface(new DisableUserInterfaceEventArgs(reason , ignore));
            Diagnostics.Trace.WriteLine(" --- Done --- ", System.Diagnostics.TraceLevel.Info);
        }

        protected virtual void OnDisableUserInterface(DisableUserInterfaceEventArgs e)
        {
            if (DisableUserInterface != null)
            {
                DisableUserInterface(this, e);
            }
        }

        public void EnableUI()
        {
            Diagnostics.Trace.WriteLine(" --- Enabling User Interface --- ", System.Diagnostics.TraceLevel.Info);
            OnEnableUserInterface(new EnableUserInterfaceEventArgs());
            Diagnostics.Trace.WriteLine(" --- Done --- ", System.Diagnostics.TraceLevel.Info);
        }

        protected virtual void OnEnableUserInterface(EnableUserInterfaceEventArgs e)
        {
            if (EnableUserInterface != null)
            {
                EnableUserInterface(this, e);
            }
        }
	}

}
