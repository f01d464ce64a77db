using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Threading;
using UnityEngine;

namespace Assets.WebServices
{
    /// <summary>
    /// T is the message type that incoming JSON is parsed into before it reaches the subscribers.
    /// </summary>
    public class WebSocketService<T>
    {
        private bool isConnected = false;
        public static string webSocketUrl = "ws://learning.example/ws";
        private ClientWebSocket wsClient { get; set; }
        private Thread receiver { get; set; }

        private Action<string> onReceiveCallback;

        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;

        protected List<(Func<T, bool> functionToValidate, Action<T> functionForCallback)> Subscribers;

        // Each send starts when the one before has ended (at once if none is pending), as a
        // WebSocket takes one send at a time.
        private Task lastSend = Task.CompletedTask;

        public WebSocketService()
        {
            // This client is replaced on every Connect, so the one made here is only a
            // placeholder.
            wsClient = new ClientWebSocket();
            isConnected = false;
            Subscribers = new List<(Func<T, bool> functionToValidate, Action<T> functionForCallback)>();
        }

        /// <summary>
        /// Sends message(String) over WebSocket to the open connection.
        /// </summary>
        /// <param name="message">message string</param>
        public bool SendMessage(string message)
        {
            // SendAsync is not awaited, so the caller gets true before the message is sent, and a
            // failed send is not reported; sends queue up behind each other in order.
            if(isConnected == false)
            {
                return false;
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(message);
            ArraySegment<byte> arraySegment = new ArraySegment<byte>(bytes);
            var client = wsClient; var token = cancellationToken;
            lastSend = lastSend.ContinueWith(_ => client.SendAsync(arraySegment, WebSocketMessageType.Text, true, token), TaskContinuationOptions.ExecuteSynchronously).Unwrap();
            return true;
        }

        /// <summary>
        /// Connects to the WebSocket server with the given URL.
        /// </summary>
        /// <param name="url">Connection URL (ws://website.com/api/OpenWebSocket)</param>
        /// <param name="receiveMessageCallback">Callback that gets called when a message is received via the web socket (optional).</param>
        public async Task<bool> Connect(string url, Action<string> receiveMessageCallback = null)
        {
            Debug.Log($"WebSocket: Trying to connect to: {url}. IsConnected: {this.isConnected}");

            // A second Connect while connected is refused instead of opening another socket.
            if (isConnected == true)
            {
                return false;
            }

            wsClient = new ClientWebSocket();
            // The student name travels as a UserName handshake header, so a student must be loaded
            // before connecting.
            wsClient.Options.SetRequestHeader("UserName", GameController.storage.student.Name);

            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
            try
            {
                //fails right away if server doesnt support websocket, takes a moment in the beginning
                await wsClient.ConnectAsync(new Uri(url), cancellationToken);
                // If the handshake ends without reaching Open, or a Disconnect called it off meanwhile,
                // the token is cancelled and no receive thread is started.
                if (wsClient.State != WebSocketState.Open || cancellationToken.IsCancellationRequested)
                {
                    isConnected = false;

                    cancellationTokenSource.Cancel();
                    cancellationTokenSource.Dispose();
                    wsClient.Dispose();

                    return false;
                }

                isConnected = true;
                // Without a custom callback, messages are parsed as T and passed to the matching
                // subscribers.
                this.onReceiveCallback = receiveMessageCallback ?? HandleIncomingMessage;

                //start new Thread with waiting on response from the connection
                receiver = new Thread(ReceiveMessage);
                // Receiving runs off the Unity main thread, so callbacks must not touch Unity
                // objects directly.
                receiver.Start();

                return true; //successfully connected to the server
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                cancellationTokenSource.Dispose();
                wsClient.Dispose();
                return false; //Couldnt connect
            }
        }

        /// <summary>
        /// Closes the connection with the WebSocket server.
        /// </summary>
        public async Task Disconnect()
        {
            if(isConnected == false)
            {
                // A connect still under way is called off, so that it does not connect after all.
                if (wsClient.State == WebSocketState.Connecting)
                {
                    cancellationTokenSource.Cancel();
                }
                return;
            }

            // The flag is cleared first so the receive loop stops after its current message.
            isConnected = false;
            // This socket and its token are kept, as a Connect during the close replaces the fields.
            var client = this.wsClient; var source = this.cancellationTokenSource;
            try
            {
                //sent the closing message
                await client.CloseAsync(WebSocketCloseStatus.NormalClosure, "Ois guade", source.Token);
            }
            finally
            {
                //dispose, also when the close fails on a socket the server already closed
                source.Cancel();
                // The token is cancelled only after CloseAsync, because cancelling first would abort
                // the close handshake.
                source.Dispose();
                client.Dispose();
            }
        }

        /// <summary>
        /// Waits to receive a message from the server
        /// </summary>
        private async void ReceiveMessage()
        {
            // The loop keeps to its own socket and ends when that one closes, even if a new
            // Connect has set isConnected again.
            var client = wsClient;
            while(isConnected == true && client.State == WebSocketState.Open)
            {
                string finalMessage = "";
                WebSocketReceiveResult result;
                var messageBytes = new System.IO.MemoryStream();

                do
                {
                    // A message larger than 8192 bytes arrives in several frames whose bytes are
                    // appended until EndOfMessage and decoded together, so a multi-byte UTF-8
                    // character split between frames stays whole.
                    byte[] temporaryBuffer = new byte[8192];
                    ArraySegment<byte> arraySegment = new ArraySegment<byte>(temporaryBuffer);
                    try
                    {
                        result = await client.ReceiveAsync(arraySegment, this.cancellationToken);
                    }
                    catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
                    {
                        // The connection dropped (or the receive was cancelled): it ends as a close.
                        result = new WebSocketReceiveResult(0, WebSocketMessageType.Close, true);
                    }
                    messageBytes.Write(temporaryBuffer, 0, result.Count);
                } while (result.EndOfMessage == false);
                finalMessage = System.Text.Encoding.UTF8.GetString(messageBytes.ToArray());

                // The callback runs on the receive thread once per complete message; a close is
                // none, and the loop then ends as the socket is no longer open.
                if (result.MessageType != WebSocketMessageType.Close)
                {
                    onReceiveCallback(finalMessage);
                }
            }
            // Closed or dropped by the server, unless Disconnect or a new Connect took over: this
            // socket no longer counts as connected, and is released.
            if (client == wsClient && isConnected == true)
            {
                isConnected = false;
                client.Dispose();
            }
        }

        /// <summary>
        /// Subscribes a new callback to the received messages of this websocket.
        /// </summary>
        /// <param name="functionToValidate">Function that checks if the callback should be called</param>
        /// <param name="functionForCallback">Callback that should be called if the <paramref name="functionToValidate"/> is true</param>
        /// <return></return>
        public (Func<T, bool> functionToValidate, Action<T> functionForCallback) Subscribe(Func<T, bool> functionToValidate, Action<T> functionForCallback)
        {
            var newItem = (functionToValidate, functionForCallback);
            // Duplicates are allowed; the returned tuple is the handle to pass to Unsubscribe.
            lock (Subscribers) Subscribers.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Unsubscribes a callback from this websocket.
        /// </summary>
        /// <param name="tuple"></param>
        public void Unsubscribe((Func<T, bool> functionToValidate, Action<T> functionForCallback) tuple)
        {
            // Removal matches by tuple equality, so the same delegates added twice need two calls
            // to remove.
            lock (Subscribers) Subscribers.Remove(tuple);
        }

        /// <summary>
        /// Handles incoming messages from the server
        /// </summary>
        /// <param name="message"></param>
        public void HandleIncomingMessage(string message)
        {
            var messageObj = JsonUtility.FromJson<T>(message);
            // A snapshot is iterated so callbacks can subscribe or unsubscribe while a message is
            // being dispatched; it is taken under the lock, as messages come on the receive thread.
            List<(Func<T, bool> functionToValidate, Action<T> functionForCallback)> snapshot;
            lock (Subscribers) snapshot = Subscribers.ToList();
            foreach (var tuple in snapshot)
            {   
                if (tuple.functionToValidate(messageObj)) {
                    tuple.functionForCallback(messageObj);
                }
            }
        }

        public bool Connected()
        {
            return isConnected;
        }
    }
}
