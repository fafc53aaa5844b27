/*
 * Accepts TCP connections on the given address and port and reads each one as ASCII text until the
 * accumulated text contains "<EOF>", then passes the whole text, marker included, to
 * Form_start.stcb. StartListening blocks its thread in a loop that starts one asynchronous accept
 * and waits on the shared event Form_start.allDone. AcceptCallback sets that event so the loop can
 * post the next accept, and it gives each connection its own StateObject. ReadCallback re-arms
 * itself on that connection until the marker arrives or the peer closes. StopListener raises the
 * stop flag, closes the socket and releases the wait.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
// - - - - - - - - - - - - - - - 
namespace CV_CALL
{
    // Nasłuch połączeń od centrali: każdy tekst zakończony <EOF> trafia do Form_start.stcb.
    public class AsynchronousSocketListener
    {
        private IPAddress adres;
        private int port;
        /// <summary>
        /// Stays null until StartListening runs, which is why StopListener checks it before
        /// closing.
        /// </summary>
        private Socket listener = null;
        /// <summary>
        /// Tells the catch in StartListening whether an exception comes from StopListener closing
        /// the socket or from a real failure.
        /// </summary>
        private bool stop = false;

        public AsynchronousSocketListener(IPAddress ip, int port)
        {
            this.adres = ip;
            this.port = port;
        }

        // Pętla przyjmowania połączeń, uruchamiana w wątku z Form_start.start_listen; każde
        // uruchomienie wiąże gniazdo od nowa, StopListener kończy pętlę.
        public void StartListening()
        {
            // Cleared on every start, so the loop can be started again after an earlier
            // StopListener.
            stop = false;
            try
            {
                listener = new Socket(adres.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                listener.Bind(new IPEndPoint(adres, port));
                listener.Listen(100);
                while (!stop)
                {
                    // Reset before each accept so that the WaitOne below returns only after this
                    // accept completes or StopListener sets the event.
                    Form_start.allDone.Reset();
                    listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);
                    Form_start.allDone.WaitOne();
                }
            }
            catch (Exception e)
            {
                // Closing the socket in StopListener makes Bind or BeginAccept throw; with stop
                // already true, that shutdown is not reported.
                if (!stop) Form_start.stcb("Błąd nasłuchu: " + e.Message);
            }
        }

        public void StopListener()
        {
            stop = true;
            if (listener != null) listener.Close();
            // Wakes a loop that is parked in WaitOne so it re-checks stop and exits.
            Form_start.allDone.Set();
        }

        private void AcceptCallback(IAsyncResult ar)
        {
            // Set before EndAccept, so the listening loop posts the next accept while this
            // connection is still being set up.
            Form_start.allDone.Set();
            try
            {
                StateObject state = new StateObject();
                state.workSocket = ((Socket)ar.AsyncState).EndAccept(ar);
                state.workSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
            }
            catch { }   //gniazdo zamknięte przez StopListener
        }

        private void ReadCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;
            try
            {
                int bytesRead = handler.EndReceive(ar);
                if (bytesRead > 0)
                {
                    // Each chunk is decoded on its own and appended, so the text grows across
                    // several receives.
                    state.sb.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));
                    string content = state.sb.ToString();
                    // The marker is searched in the whole accumulated text, so a "<EOF>" split
                    // between two chunks is still found.
                    if (!content.Contains("<EOF>"))
                    {
                        handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
                        return;
                    }
                    Form_start.stcb(content);
                }
                // Zero bytes means the peer closed without sending the marker; the partial text is
                // dropped and the socket closed.
                handler.Close();
            }
            catch
            {
                handler.Close();
            }
        }
    }
}
