/*
 * Decides whether a server reply is one the last command sent can receive (the command-reply
 * sequences of RFC 959, with SIZE from RFC 3659). FtpClientCore drops a reply this rejects, so a
 * stray or late reply cannot be taken as the answer to the command now outstanding.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Network
{
    /// <summary>
    /// Checks server replies against the command they answer.
    /// </summary>
    public class FtpResponseValidator
    {
        private static readonly FtpResponseValidator m_instance = new FtpResponseValidator();

        /// <summary>
        /// Valid replies of each command word; a command not listed here accepts any reply.
        /// </summary>
        private readonly Dictionary<string, int[]> m_validResponses;

        /// <summary>
        /// The one validator the client uses.
        /// </summary>
        public static FtpResponseValidator Instance
        {
            get { return m_instance; }
        }

        private FtpResponseValidator()
        {
            int[] transfer = new int[] { 110, 125, 150, 226, 250, 425, 426, 450, 451, 452, 500, 501, 502, 530, 532, 550, 551, 552, 553 };

            m_validResponses = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
            m_validResponses.Add(FtpCommand.Username, new int[] { 230, 331, 332, 500, 501, 530 });
            m_validResponses.Add(FtpCommand.Password, new int[] { 202, 230, 332, 500, 501, 503, 530 });
            m_validResponses.Add(FtpCommand.ChangeWorkingDirectory, new int[] { 250, 500, 501, 502, 530, 550 });
            m_validResponses.Add(FtpCommand.ChangeDirectoryUp, new int[] { 200, 250, 500, 501, 502, 530, 550 });
            m_validResponses.Add(FtpCommand.PrintWorkingDirectory, new int[] { 257, 500, 501, 502, 550 });
            m_validResponses.Add(FtpCommand.MakeDirectory, new int[] { 257, 500, 501, 502, 530, 550 });
            m_validResponses.Add(FtpCommand.RemoveDirectory, new int[] { 250, 500, 501, 502, 530, 550 });
            m_validResponses.Add(FtpCommand.DeleteFile, new int[] { 250, 450, 500, 501, 502, 530, 550 });
            m_validResponses.Add(FtpCommand.Type, new int[] { 200, 500, 501, 504, 530 });
            m_validResponses.Add(FtpCommand.Passive, new int[] { 227, 500, 501, 502, 530 });
            m_validResponses.Add(FtpCommand.Size, new int[] { 213, 500, 501, 502, 504, 530, 550 });
            m_validResponses.Add(FtpCommand.Quit, new int[] { 221, 500 });
            m_validResponses.Add(FtpCommand.List, transfer);
            m_validResponses.Add(FtpCommand.Store, transfer);
            m_validResponses.Add(FtpCommand.Append, transfer);
        }

        /// <summary>
        /// Returns true when the reply can answer the command line last sent. A 421 (service
        /// closing) can come at any time and is always valid.
        /// </summary>
        /// <param name="lastCommand">The command line last sent, e.g. "MKD photos".</param>
        /// <param name="response">The reply code received.</param>
        public bool CheckValid(string lastCommand, FtpServerResponses response)
        {
            if (response == FtpServerResponses.ServiceUnavailable)
                return true;

            if (string.IsNullOrEmpty(lastCommand))
                return true;

            string command = lastCommand.TrimStart(' ');
            int index = command.IndexOf(' ');
            if (index != -1)
                command = command.Substring(0, index);

            int[] valid;
            if (!m_validResponses.TryGetValue(command, out valid))
                return true;

            return Array.IndexOf(valid, (int)response) != -1;
        }
    }
}
