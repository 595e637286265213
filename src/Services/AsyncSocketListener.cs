/*
 * Runs a TCP server that answers one JSON request per connection. StartListening binds the port
 * read from the registry and loops, keeping one asynchronous accept pending and waiting on allDone
 * until AcceptCallback signals. Each accepted socket gets its own StateObject. ReadCallback keeps
 * receiving into it until the text contains "<EOF>", then parses the bytes as one JSON object and
 * dispatches on its CMD value: PUSH stores a header and its items in LocalDB, and PULL_BM returns
 * barcode master rows selected with IsUse "Y". Send writes the reply, and SendCallback then shuts
 * the connection down.
 */
using BarcodeServer.Helper;
using BarcodeServer.Models;
using BarcodeServer.Models.Request;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BarcodeServer.Services
{
    public class AsyncSocketListener
    {
        // Thread signal.  
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Created once on first use of the class and never reassigned, so after Close the same
        /// disposed socket stays in place.
        /// </summary>
        static Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        /// <summary>
        /// Port must be a string value under HKCU\Software\BarcodeServer, because the cast fails
        /// for other value kinds. If the key is missing, GetValue returns null, which
        /// Convert.ToInt32 turns into 0. A failure here happens during type initialization.
        /// </summary>
        static IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, Convert.ToInt32((string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Port", "11000")));

        public AsyncSocketListener()
        {

        }

        public static void StartListening()
        {
            // Bind the socket to the local endpoint and listen for incoming connections.  
            try
            {
                // A second call while the socket is bound only logs a message and returns.
                if (!listener.IsBound)
                {
                    listener.Bind(localEndPoint);
                    listener.Listen(Int32.MaxValue);

                    // The loop never exits on its own, so the calling thread stays blocked here.
                    // It ends only on an exception, for example BeginAccept failing after Close
                    // has disposed the socket, which the empty catch below absorbs.
                    while (true)
                    {
                        // Set the event to nonsignaled state.  
                        allDone.Reset();

                        // Start an asynchronous socket to listen for connections.  
                        listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);

                        // Wait until a connection is made before continuing.  
                        allDone.WaitOne();
                    }
                }
                else
                {
                    Console.WriteLine("이미 바인딩 되었습니다.");
                }

            }
            catch (SocketException e)
            {
                // Binding or listening failed, for example because the port is in use.
                MessageBox.Show("Port " + localEndPoint.Port + ": " + e.Message, "BarcodeServer");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// After this, a pending accept completes into AcceptCallback, which returns on
        /// ObjectDisposedException. The next BeginAccept then throws, which ends StartListening.
        /// </summary>
        public static void Close()
        {
            if(listener != null)
            {
                listener.Close();
                listener.Dispose();
            }
        }

        /// <summary>
        /// Setting allDone first lets the accept loop post the next accept while this client is
        /// still being served.
        /// </summary>
        public static void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.  
            allDone.Set();

            // Get the socket that handles the client request.  
            Socket listener = (Socket)ar.AsyncState;
            Socket handler;
            try
            {
                handler = listener.EndAccept(ar);
            }
            catch (ObjectDisposedException)
            {
                // Close() closed the listener while this accept was pending.
                return;
            }

            // Create the state object.  
            StateObject state = new StateObject();
            // Each connection has its own StateObject, so clients never share a buffer or
            // accumulated text.
            state.workSocket = handler;
            // This starts the first read. ReadCallback posts any further reads on the same state
            // until the marker arrives.
            handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                new AsyncCallback(ReadCallback), state);
        }

        public static void ReadCallback(IAsyncResult ar)
        {
            string content = String.Empty;

            // Retrieve the state object and the handler socket  
            // from the asynchronous state object.  
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;

            // Read data from the client socket.
            int bytesRead;
            try
            {
                bytesRead = handler.EndReceive(ar);
            }
            catch (SocketException)
            {
                // The client reset or dropped the connection.
                handler.Close();
                return;
            }
            // A read of zero bytes ends the connection without a reply, even if part of a request
            // is already buffered.
            if (bytesRead > 0)
            {
                try
                {
                    // There  might be more data, so store the data received so far.  
                    state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, bytesRead));
                    // The text form is used only to look for the marker. Decoding each chunk
                    // separately can garble a multibyte UTF-8 character that is split between two
                    // reads, so the raw bytes are kept as well.
                    content = state.sb.ToString();
                    

                    using (MemoryStream input = new MemoryStream())
                    {
                        // The next BeginReceive overwrites the shared receive buffer, so this
                        // chunk's bytes are copied into a new array.
                        input.Write(state.buffer, 0, bytesRead);
                        state.listBuffer.Add(input.ToArray());
                    }

                    // The marker is searched for in all text received so far, so it is found even
                    // when split across reads. The whole buffer, marker included, is then parsed
                    // as one JSON object, so the marker must lie inside that object, as in the
                    // "EOF" entry the replies carry.
                    if (content.IndexOf("<EOF>", StringComparison.Ordinal) > -1)
                    {
                        // Joins the chunks in arrival order: chunks of 3 and 2 bytes give one
                        // 5-byte array, which is decoded once.
                        var receivedData = state.listBuffer.SelectMany(innerArray => innerArray).ToArray();

                        // Values are read as strings, so HEADER and ITEM carry JSON text of their
                        // own, which is parsed a second time below.
                        Dictionary<string, string> packetData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(receivedData));
                        // If CMD is missing or names any other command, nothing is sent and no
                        // further read is posted for this socket.
                        if (packetData.ContainsKey("CMD"))
                        {
                            string cmd = packetData["CMD"].ToString();

                            if (cmd == "PUSH")
                            {
                                bool result = false;
                                string userName = "";

                                // UDID, HEADER and ITEM are required, and a missing one throws
                                // KeyNotFoundException, which becomes an ERROR- reply. USER_NAME
                                // is optional and defaults to an empty string.
                                string udid = packetData["UDID"].ToString();
                                string strHeader = packetData["HEADER"].ToString();
                                string strItem = packetData["ITEM"].ToString();
                                if (packetData.ContainsKey("USER_NAME"))
                                {
                                    userName = packetData["USER_NAME"].ToString();
                                }

                                BarcodeHeaderModel barcodeHeader = JsonConvert.DeserializeObject<BarcodeHeaderModel>(strHeader);
                                // A JSON null for ITEM gives a null list. Once the invoice row is
                                // written, the foreach below then throws into the ERROR- reply.
                                List<BarcodeItemsModel> barcodeItem = JsonConvert.DeserializeObject<List<BarcodeItemsModel>>(strItem);

                                InvoiceModel invoice = new InvoiceModel();
                                invoice.InvoiceTitle = barcodeHeader.Title;
                                // Only a null HeaderDate is replaced by today's date as
                                // yyyy-MM-dd. An empty string is kept as it is.
                                invoice.InvoiceDate = barcodeHeader.HeaderDate == null ? DateTime.Now.ToString("yyyy-MM-dd") : barcodeHeader.HeaderDate;
                                invoice.MobileUdid = udid;
                                invoice.MobileHeaderId = barcodeHeader.ID;
                                invoice.UserName = userName;
                                // A header without CreateDate deserializes to DateTime.MinValue,
                                // which formats as "0001-01-01 00:00:00". The prefix check catches
                                // that case and uses the current time instead.
                                invoice.CreateDate = barcodeHeader.CreateDate.ToString("yyyy-MM-dd HH:mm:ss").StartsWith("0001-01-01") ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : barcodeHeader.CreateDate.ToString("yyyy-MM-dd HH:mm:ss");
                                invoice.IsInspection = barcodeHeader.IsInspection;

                                invoice.Team = barcodeHeader.Team;
                                invoice.IsUse = barcodeHeader.IsUse;

                                // Matching on device UDID plus that device's header ID means a
                                // repeated PUSH of the same header updates its row instead of
                                // adding a second one.
                                int invoiceId = LocalDB.Instance.InvoiceIdSearch(udid, invoice.MobileHeaderId);
                                if (invoiceId > 0)
                                {
                                    invoice.InvoiceId = invoiceId;
                                    LocalDB.Instance.InvoiceUpdate(invoice);
                                }
                                else
                                {
                                    // If the insert returns zero or less, the items are skipped
                                    // and result stays false, so the reply is FAIL.
                                    invoiceId = LocalDB.Instance.InvoiceInsert(invoice);
                                }

                                if (invoiceId > 0)
                                {
                                    List<InvoiceItemModel> invoiceItemList = new List<InvoiceItemModel>();
                                    foreach (BarcodeItemsModel item in barcodeItem)
                                    {
                                        // ScanQty takes OrderQty, ModifyDate takes the item's
                                        // ScanDate, and CreateDate is the time of this push for
                                        // every item.
                                        invoiceItemList.Add(new InvoiceItemModel()
                                        {
                                            InvoiceId = invoiceId,
                                            ItemId = item.Barcode,
                                            ItemNm = item.BarcodeName,
                                            OrderQty = item.OrderQty,
                                            ScanQty = item.OrderQty,
                                            InstructQty = item.InstructQty,
                                            Location = item.Location,
                                            ExpiryDate = item.ExpiryDate,
                                            Comment = item.Comment,
                                            CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                            ModifyDate = item.ScanDate,
                                            ScanDate = item.ScanDate
                                        });
                                    }
                                    // Deleting before inserting makes each PUSH replace the
                                    // invoice's whole item list, so items dropped on the device
                                    // are dropped here too.
                                    LocalDB.Instance.InvoiceItemDelete(invoiceId);
                                    result = LocalDB.Instance.InvoiceItemInsert(invoiceId, invoiceItemList);
                                }

                                string response = JsonConvert.SerializeObject(new Dictionary<string, string>()
                            {
                                { "CMD", "RESPONSE" },
                                { "RESULT", result ? "SUCCESS" : "FAIL" },
                                { "EOF", "<EOF>" }
                            });


                                // Send closes the connection after replying, so a connection
                                // carries one request and at most one reply.
                                Send(handler, response);
                            }
                            else if (cmd == "PULL_BM")
                            {
                                List<BarcodeModel> barcodeList = new List<BarcodeModel>();
                                BarcodeMasterGetReq param = new BarcodeMasterGetReq()
                                {
                                    Barcode = "",
                                    BarcodeName = "",
                                    Category = "",
                                    Location = "",
                                    IsUse = "Y"
                                };

                                // If the table is null, no reply is sent and no further read is
                                // posted.
                                DataTable reqDt = LocalDB.Instance.BarcodeMasterSelect(param, "");
                                if (reqDt != null)
                                {
                                    foreach (DataRow row in reqDt.Rows)
                                    {
                                        // DBNull.ToString() gives "", so a null ID or AlterQty
                                        // makes Convert.ToInt32 throw FormatException and turns
                                        // the whole pull into an ERROR- reply. ServerID repeats
                                        // ID.
                                        barcodeList.Add(new BarcodeModel()
                                        {
                                            ID = Convert.ToInt32(row["ID"].ToString()),
                                            Barcode = row["Barcode"].ToString(),
                                            BarcodeName = row["BarcodeName"].ToString(),
                                            Category = row["Category"].ToString(),
                                            Location = row["Location"].ToString(),
                                            Comment = row["Comment"].ToString(),
                                            AlterBarcode = row["AlterBarcode"].ToString(),
                                            AlterQty = Convert.ToInt32(row["AlterQty"].ToString()),
                                            AddInfo = row["AddInfo"].ToString(),
                                            IsUse = row["IsUse"].ToString(),
                                            Team = row["Team"].ToString(),
                                            ServerID = Convert.ToInt32(row["ID"].ToString())
                                        });
                                    }


                                    string strBarcodeMaster = JsonConvert.SerializeObject(barcodeList);

                                    // packetData is reused for the reply, and the barcode list
                                    // goes into it as one string of JSON text.
                                    packetData = new Dictionary<string, string>()
                                {
                                    { "CMD", "PULL_BM_RESULT" },
                                    { "BARCODE_MASTER", strBarcodeMaster },
                                    { "EOF", "<EOF>" }
                                };

                                    string response = JsonConvert.SerializeObject(packetData);

                                    Send(handler, response);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No marker yet, so another receive is posted on the same state and its
                        // chunk is appended.
                        handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
                        
                    }

                }
                catch (Exception e)
                {
                    // Any exception while parsing or storing reaches the client as RESULT "ERROR-"
                    // plus the exception message. SendCallback then closes the socket.
                    string response = JsonConvert.SerializeObject(new Dictionary<string, string>()
                        {
                            { "CMD", "RESPONSE" },
                            { "RESULT", "ERROR-" + e.Message },
                            { "EOF", "<EOF>" }
                        });


                    Send(handler, response);
                }
            }
            else
            {
                // The client closed the connection.
                handler.Close();
            }
        }

        /// <summary>
        /// The handler socket is passed as the async state so that SendCallback can finish the send
        /// and close it.
        /// </summary>
        private static void Send(Socket handler, String data)
        {
            // Convert the string data to byte data using UTF-8 encoding.  
            byte[] byteData = Encoding.UTF8.GetBytes(data);

            // Begin sending the data to the remote device.  
            handler.BeginSend(byteData, 0, byteData.Length, 0,
                new AsyncCallback(SendCallback), handler);
        }

        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.  
                Socket handler = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.  
                int bytesSent = handler.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to client.", bytesSent);

                // Shutting down both directions right after the reply ends the connection, so each
                // request needs a new connection.
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();

            }
            catch (Exception e)
            {
                // A failure to finish the send or close the socket is only written to the console.
                Console.WriteLine(e.ToString());
            }
        }
    }
}
