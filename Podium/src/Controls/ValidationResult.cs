/*
 * Value type for a validation outcome; success is not stored but is worked out from the failure
 * reason.
 */
using System;
using System.Diagnostics;

namespace Evdador.Podium.Controls
{
    internal struct ValidationResult
    {
        #region Private Instance Fields

        private string m_validationFailedReason;
        #endregion

        #region Public Instance Properties

        public bool ValidationSuccessful
        {
            // Null or empty text counts as success, so a default ValidationResult is successful
            // and any non-empty reason marks failure.
            [DebuggerStepThrough]
            get { return String.IsNullOrEmpty(ValidationFailedReason); }
        }

        public string ValidationFailedReason
        {
            [DebuggerStepThrough]
            get { return m_validationFailedReason; }
            [DebuggerStepThrough]
            set { m_validationFailedReason = value; }
        }

        #endregion
    }
}
