/*
 * Declares what a group box that can be minimised offers: minimise and restore with events around
 * the change, cut, copy and paste with flags saying whether each is possible, and validation.
 */
namespace Evdador.Podium.Controls
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;

	interface IGroupBox
	{
        event EventHandler MinimiseClick;
        event PreMinimiseChangedEventHandler PreMinimiseChanged;
        event PostMinimiseChangedEventHandler PostMinimiseChanged;

		void Minimise();
		void Restore();

		/// <summary>
		/// Browsable(false) keeps these state properties out of the designer's Properties window.
		/// </summary>
		[Browsable(false)]
        bool Minimised
        {
	        get;
	        set;
        }

		[Browsable(false)]
		bool Focused
		{
			get;
		}

        [Browsable(false)]
		bool CanCut
		{
			get;
		}

        [Browsable(false)]
		bool CanCopy
		{
			get;
		}

        [Browsable(false)]
		bool CanPaste
		{
			get;
		}

		void Cut();

		void Copy();

		void Paste();

		ValidationResult Validate();
	}
}
