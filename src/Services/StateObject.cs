/*
 * Per-connection state for asynchronous socket reads: the socket, a fixed 8192-byte receive
 * buffer, a text accumulator and a list of received byte chunks.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace BarcodeServer.Services
{
    // State object for reading client data asynchronously  
    public class StateObject
    {
        // Client  socket.  
        public Socket workSocket = null;
        // Size of receive buffer.  
        public const int BufferSize = 8192;
        // Receive buffer.  
        public byte[] buffer = new byte[BufferSize];
        // Received data string.  
        public StringBuilder sb = new StringBuilder();

        public List<byte[]> listBuffer = new List<byte[]>();
    }
}
