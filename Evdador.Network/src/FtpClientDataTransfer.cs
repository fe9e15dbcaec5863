/*
 * Holds the state of one data-connection transfer: a socket, a 1024-byte receive buffer with an
 * offset, and a growing memory stream that collects the received bytes. Chunks are appended
 * through FillByteBucket, read back through Data, and dropped by Reset.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace Evdador.Network
{
    public class FtpClientDataTransfer
    {
        private const int initialBufferSize = 1024;

        private byte[] m_buffer;
        private MemoryStream m_bufferStream;
        private Socket m_socket;
        private int m_offset;

        public byte[] Buffer { get { return m_buffer; } set { m_buffer = value; } }
        public int BufferSize { get { return m_buffer.Length; } }
        public Socket Socket { get { return m_socket; } set { m_socket = value; } }
        public int Offset { get { return m_offset; } set { m_offset = value; } }
        public MemoryStream Data { get { return m_bufferStream; } }

        public FtpClientDataTransfer()
        {
            m_buffer = new byte[initialBufferSize];
            // Create a memory stream in which to run the asynchronous operations...
            m_bufferStream = new MemoryStream(initialBufferSize);
        }

        ~FtpClientDataTransfer()
        {
            m_bufferStream.Close();
        }

        public void FillByteBucket(byte[] data)
        {
            FillByteBucket(data, data.Length);
        }

        /// <summary>
        /// Appends only the first size bytes, so a partly filled receive buffer can be passed in
        /// whole.
        /// </summary>
        public void FillByteBucket(byte[] data, int size)
        {
            m_bufferStream.Write(data, 0, size);
        }

        /// <summary>
        /// Data returns the new stream afterwards; a reference taken before Reset still points at
        /// the closed one.
        /// </summary>
        public void Reset()
        {
            m_bufferStream.Close();
            m_bufferStream = new MemoryStream(initialBufferSize);
        }
    }
}
