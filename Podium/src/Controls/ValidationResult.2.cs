/*
 * A value type recording why validation failed; success means there is no reason text. A default
 * instance has a null reason and so reports success, as does an empty string.
 */
using System;
using System.Diagnostics;

namespace Evdador.Podium.Controls
{
    struct ValidationResult
    {
        private string m_validationFailedReason;
        public string ValidationFailedReason
        {
            [DebuggerStepThrough]
            get { return m_validationFailedReason; }
            [DebuggerStepThrough]
            set { m_validationFailedReason = value; }
        }

        public bool ValidationSuccessful
        {
            [DebuggerStepThrough]
            get { return String.IsNullOrEmpty(ValidationFailedReason); }
        }
    }
}
