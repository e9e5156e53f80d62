using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace CalvoMex.Net
{
    /// <summary>
    /// Creates and encapsulates the functionality of a <see cref="TcpListener"/> or <see cref="TcpClient"/> including connection acceptance and automatic retries.
    /// </summary>
    public class TcpHelper : IDisposable
    {
        /// <summary>
        /// Represents the method that handles the established connection.
        /// </summary>
        /// <param name="endpoint">The endpoint that represents the connected remote host.</param>
        /// <param name="stream">The stream used to send and receive information from the remote host.</param>
        /// <returns>A task that ends when the communications between remote host and local host have ended.</returns>
        public delegate Task ConnectionHandler(EndPoint endpoint, NetworkStream stream, CancellationToken cancellation);

        /// <summary>
        /// Represents the method that handles a failure event.
        /// </summary>
        /// <param name="exception">The exception that caused the event to be raised.</param>
        public delegate void FailureHandler(Exception exception);

        /// <summary>
        /// Represents the method that handles a listen event.
        /// </summary>
        /// <param name="port">The port being listened to.</param>
        public delegate void ListeningHandler(int port);

        /// <summary>
        /// Represents the method that handles a retry event.
        /// </summary>
        /// <param name="timeout">The amount of time to wait before continuing with a retry.</param>
        public delegate void RetryingHandler(TimeSpan timeout);

        /// <summary>
        /// Occurs when a fatal error occurs while listening for a connection to accept.
        /// </summary>
        public event FailureHandler ListeningFailed;

        /// <summary>
        /// Occurs when a connection fails.
        /// </summary>
        public event FailureHandler ConnectionFailed;

        /// <summary>
        /// Occurs when a connection is retrying.
        /// </summary>
        public event RetryingHandler Retrying;

        /// <summary>
        /// Occurs when a listener is listening.
        /// </summary>
        public event ListeningHandler Listening;

        private readonly CancellationTokenSource cancellation;
        private readonly ConnectionHandler handler;
        private TimeSpan retryDelay = TimeSpan.Zero;

        private TcpHelper(ConnectionHandler handler)
        {
            this.handler = handler ?? throw new ArgumentNullException(nameof(handler));
            cancellation = new CancellationTokenSource();
        }

        /// <summary>
        /// Initializes a <see cref="TcpHelper"/> that will establish a remote connection.
        /// </summary>
        /// <param name="handler">The method that handles an established connection to a remote host.</param>
        /// <param name="endPoint">The target to establish a connection to.</param>
        public TcpHelper(ConnectionHandler handler, IPEndPoint endPoint)
            : this(handler, endPoint.Address, endPoint.Port)
        {
        }

        /// <summary>
        /// Initializes a <see cref="TcpHelper"/> that will establish a remote connection.
        /// </summary>
        /// <param name="handler">The method that handles an established connection to a remote host.</param>
        /// <param name="address">The remote address to connect to.</param>
        /// <param name="port">The remote port to connect to.</param>
        public TcpHelper(ConnectionHandler handler, IPAddress address, int port)
            : this(handler)
        {
            retryDelay = TimeSpan.FromSeconds(5);

            // When a connection to a remote host fails:
            //  1. ConnectionFailed will be raised
            //  2. Retrying will be raised after a delay
            //  3. Steps 1 and 2 will repeat until the connection is successful
            Task.Run(() => KeepAlive(async () =>
            {
                while (true)
                {
                    var client = new TcpClient();
                    try
                    {
                        var delay = TimeSpan.FromSeconds(30);
                        var timeout = Task.Delay(delay, cancellation.Token);
                        var connect = client.ConnectAsync(address, port);
                        await await Task.WhenAny(connect, timeout);
                        if (client.Connected)
                            return client;
                        else
                            Retrying?.Invoke(delay);

                        client.Close();
                    }
                    catch
                    {
                        client.Close();
                        throw;
                    }
                    cancellation.Token.ThrowIfCancellationRequested();
                }
            }));
        }

        /// <summary>
        /// Initializes a <see cref="TcpHelper"/> that will listen for remote connections.
        /// </summary>
        /// <param name="handler">The method that handles an established connection to a remote host.</param>
        /// <param name="port">The port to listen on.</param>
        public TcpHelper(ConnectionHandler handler, int port)
            : this(handler)
        {
            Task.Run(async () =>
            {
                // Creates a listener and raises ListenFailed when an exception is thrown.
                while (!cancellation.IsCancellationRequested)
                {
                    var listener = TcpListener.Create(port);
                    try
                    {
                        listener.Start();
                        Listening?.Invoke(port);
                        using (cancellation.Token.Register(listener.Stop))
                            await KeepAlive(listener.AcceptTcpClientAsync);
                    }
                    catch (Exception) when (cancellation.IsCancellationRequested)
                    {
                        break;
                    }
                    catch (Exception exception)
                    {
                        ListeningFailed?.Invoke(exception);
                        // A port that cannot be listened on is tried again after a pause, not in a busy loop.
                        try
                        {
                            await Task.Delay(TimeSpan.FromSeconds(5), cancellation.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }
                    }
                    finally
                    {
                        listener.Stop();
                    }
                }
            }, cancellation.Token);
        }

        /// <summary>
        /// Releases all the resources used by the current instance of the <see cref="TcpHelper"/> class.
        /// </summary>
        public void Dispose()
        {
            cancellation.Cancel();
            cancellation.Dispose();
        }

        private async Task KeepAlive(Func<Task<TcpClient>> clientFactory)
        {
            // This is the common handler that listens for connections, handles them, and sets up the retry system.
            while (!cancellation.IsCancellationRequested)
            {
                try
                {
                    using (var client = await clientFactory())
                    using (cancellation.Token.Register(client.Close))
                    {
                        var networkStream = client.GetStream();
                        await handler.Invoke(client.Client.RemoteEndPoint, networkStream, cancellation.Token);
                    }
                }
                catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception exception) when (!cancellation.IsCancellationRequested)
                {
                    ConnectionFailed?.Invoke(exception);
                }

                if (retryDelay > TimeSpan.Zero)
                    try
                    {
                        await Task.Delay(retryDelay, cancellation.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
            }
        }
    }
}
