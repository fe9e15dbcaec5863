/*
 * Carries how long a timeout ran before it expired; FtpClient logs Period as the number of seconds
 * it waited for a send response.
 */
namespace Evdador.Network
{
	/// <summary>
	/// Summary description for TimeoutEventArgs.
	/// </summary>
    public class TimeoutEventArgs
    {
        private int m_period;

        public int Period
        {
            get
            {
                return m_period;
            }
        }

        public TimeoutEventArgs(int timeoutPeriod)
        {
            m_period = timeoutPeriod;
        }
    }
}
