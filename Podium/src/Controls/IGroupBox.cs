/*
 * Contract for a collapsible group panel that can be minimised through Minimise, Restore or the
 * Minimised setter, offers cut, copy and paste next to CanCut, CanCopy and CanPaste, and validates
 * its contents. TabIndex, ContainsFocus and Focused match Control members of the same names, so a
 * Control subclass meets them without extra code.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// implements<br/>
    /// 1 minimise and restore the ProjectGroup<br/>
    /// 2 generate a MinimiseClick Event<br/>
    /// 3 generates PreMinimiseChanged and PostMinimiseChanged events<br/>
    /// 4 cut, copy and paste<br/>
    /// 5 validation of the contents
    /// </summary>
    internal interface IGroupBox
    {
        #region Public Instance Events

        event EventHandler MinimiseClick;

        /// <summary>
        /// Its args carry a Cancel flag, so a handler can refuse the change before it happens.
        /// </summary>
        event PreMinimiseChangedEventHandler PreMinimiseChanged;

        /// <summary>
        /// Its args carry only the resulting state and have nothing to cancel.
        /// </summary>
        event PostMinimiseChangedEventHandler PostMinimiseChanged;

        #endregion

        #region Public Instance Properties

        [Browsable(false)]
        int TabIndex
        {
            get;
            set;
        }

        [Browsable(false)]
        bool ContainsFocus
        {
            get;
        }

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

        #endregion

        #region Public Instance Methods

        void Minimise();

        void Restore();

        void SelectFirstControl();

        void Cut();

        void Copy();

        void Paste();

        /// <summary>
        /// Success means the result has a null or empty ValidationFailedReason.
        /// </summary>
        ValidationResult Validate();

        #endregion
    }
}
