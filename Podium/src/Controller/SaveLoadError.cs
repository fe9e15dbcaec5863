/*
 * Pairs the message text and caption of a save or load failure; both are fixed at construction and
 * exposed read-only.
 */
namespace Evdador.Podium.Controller
{
    internal class SaveLoadError
    {
        private string m_errorMessage;

        private string m_errorCaption;

        public SaveLoadError(string errorMessage, string errorCaption)
        {
            m_errorMessage = errorMessage; 
    
            m_errorCaption = errorCaption; 

            
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
        }

        public string ErrorCaption
        {
            get { return m_errorCaption; }
        }
    }
}
