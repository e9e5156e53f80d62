/*
 * Implements one end of a telegram link over TCP. It either connects out to a given address or
 * listens on a port, and for each connection it runs a reading thread and a writing thread that
 * exchange telegrams and acknowledgements, each a 16-byte header followed by a zero byte, with
 * user data between them for telegrams. The reading thread parses input and passes application
 * telegrams to the user-supplied handler. It also queues acknowledgements and replies on the
 * outgoing channel, and it forwards received acknowledgements on the incoming channel, where the
 * writing thread waits for the one matching each telegram it sent. Both threads share the transmit
 * and receive block counters, which synchronization telegrams reset to zero. Errors are kept per
 * kind and reported through events, and any protocol failure or missed acknowledgement ends the
 * connection handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using CalvoMex;
using CalvoMex.Collections;
using CalvoMex.Extensions;
using CalvoMex.Net;

using FixedLength = CalvoMex.Collections.FixedLength;
using Character = System.Char;
using Integer = System.Int32;
using SmallInteger = System.Int16;
using Text = System.String;

namespace DRANERO
{
    public class Integra : IDisposable
    {
        /// <summary>
        /// Distribution codes the class uses itself: SYNS and SYNR are sent to synchronize block
        /// counters, and UEBW is the idle telegram of the connecting side. TSTR is built from a
        /// string where it is needed.
        /// </summary>
        static readonly Integra.DistributionCode SYNS = new Integra.DistributionCode((byte)'S', (byte)'Y', (byte)'N', (byte)'S');
        static readonly Integra.DistributionCode SYNR = new Integra.DistributionCode((byte)'S', (byte)'Y', (byte)'N', (byte)'R');
        static readonly Integra.DistributionCode UEBW = new Integra.DistributionCode((byte)'U', (byte)'E', (byte)'B', (byte)'W');

        /// <summary>
        /// Default TCP port for both the listening and the connecting constructor.
        /// </summary>
        public const Integer PORT = 5002;
        /// <summary>
        /// Every header has this size: a 4-digit block counter, a 5-digit length, the information,
        /// source and objective bytes, and a 4-byte distribution code. Acknowledgements are also
        /// exactly this long, and a zero byte follows both.
        /// </summary>
        const Integer HEADER_LENGTH = 16;

        /// <summary>
        /// Receives a null message when an error kind is cleared, and the new text when it is set
        /// or changed. Event errors are raised directly from ConnectionHandler and are not stored.
        /// </summary>
        public delegate void ErrorChangedHandler(Integra.ErrorKind kind, Text message);
        public enum ErrorKind { Event, Transmission, Connection }
        public event Integra.ErrorChangedHandler ErrorChanged;

        /// <summary>
        /// Receives every log line with its prefix already added. When nobody subscribes, OnLog
        /// writes to the console instead.
        /// </summary>
        public delegate void LogHandler(Object message);
        public event Integra.LogHandler Log;

        /// <summary>
        /// Raised on the reading thread with the ASCII text of a TSTR telegram whose information
        /// byte is 'A', that is, the echo of a test string.
        /// </summary>
        public delegate void TestStringEchoedHandler(Text echo);
        public event Integra.TestStringEchoedHandler TestStringEchoed;

        /// <summary>
        /// Holds the current error text per kind. A kind that is missing from the dictionary means
        /// that kind has no error, and only the indexer setter changes the dictionary.
        /// </summary>
        readonly Dictionary<Integra.ErrorKind, Text> errors;
        /// <summary>
        /// Reads back the stored error text, returning null for a kind that has none.
        /// </summary>
        public Text this[Integra.ErrorKind kind]
        {
            get
            {
                return errors.ContainsKey(kind) ? errors[kind] : null;
            }
            // Null removes the kind and reports the clearing only if there was an entry. A
            // non-null text is stored and reported only when it differs from the stored one, so
            // setting the same error again raises no second event.
            private set
            {
                if (value == null)
                {
                    if (errors.Remove(kind))
                    {
                        ErrorChanged?.Invoke(kind, null);
                        OnLog(Text.Format("{0} cleared.", kind));
                    }
                }
                else if (!errors.ContainsKey(kind) || errors[kind] != value)
                {
                    errors[kind] = value;
                    ErrorChanged?.Invoke(kind, value);
                    OnLog(Text.Format("{0}: {1}", kind, value));
                }
            }
        }

        /// <summary>
        /// Adds the prefix and passes the message to the Log subscribers, or to Console.WriteLine
        /// when there are none. The message object is turned into text by string formatting, so an
        /// exception passed here prints with its stack trace.
        /// </summary>
        private void OnLog(Object message)
        {
            message = Text.Format("INTEGRA: {0}", message);
            (this.Log ?? Console.WriteLine).Invoke(message);
        }

        /// <summary>
        /// True when the instance was built with an address, so this side connects out. It then
        /// opens each connection with a SYNR and sends UEBW when idle; false means this side
        /// listens.
        /// </summary>
        readonly Boolean isActive;
        readonly TcpHelper tcp;
        /// <summary>
        /// Outgoing holds telegrams and acknowledgements waiting to be written. It is fed by Send,
        /// SendTestString and the reading thread, and read only by the writing thread.
        /// </summary>
        readonly Channel<Object> outgoing;
        /// <summary>
        /// Carries acknowledgements from the reading thread to the writing thread, which waits on
        /// it after writing each telegram.
        /// </summary>
        readonly Channel<Integra.Acknowledgement> incoming;

        /// <summary>
        /// Called on the reading thread for each in-sequence telegram whose distribution code is
        /// not one of the four handled inside the class. Its answer decides whether the
        /// acknowledgement reports success or DistributionCodeUnknown.
        /// </summary>
        public delegate UserDataResponse UserDataHandler(Text distributionCode, Byte[] userData);
        public enum UserDataResponse { UnrecognizedDistributionCode, Ok }
        readonly Integra.UserDataHandler handler;

        /// <summary>
        /// tx is the counter given to the next telegram sent, and rx is the counter of the last
        /// telegram received. Both are shared by the reading and writing threads and are reset to
        /// Sync at the start of each connection.
        /// </summary>
        BlockCounter tx;
        BlockCounter rx;

        /// <summary>
        /// Builds the listening side, which waits on the port for the partner to connect.
        /// </summary>
        public Integra(Integra.UserDataHandler handler, Integer port = Integra.PORT) : this(handler, null, port)
        {
        }

        /// <summary>
        /// A non-null address makes this the active side, which connects out; otherwise it listens.
        /// TcpHelper calls ConnectionHandler for each established connection. Listening and
        /// connection failures are stored as the Connection error, so the same failure message
        /// repeated raises ErrorChanged only once.
        /// </summary>
        public Integra(Integra.UserDataHandler handler, IPAddress address, Integer _port = Integra.PORT)
        {
            void ConnectionFailureHandler(Exception e) => this[Integra.ErrorKind.Connection] = e.Message;
            this.errors = new Dictionary<ErrorKind, Text>(2);
            this.handler = handler ?? throw new ArgumentNullException(nameof(handler));
            if (this.isActive = address != null)
                this.tcp = new TcpHelper(this.ConnectionHandler, address, _port);
            else
                this.tcp = new TcpHelper(this.ConnectionHandler, _port);
            this.tcp.ListeningFailed += ConnectionFailureHandler;
            this.tcp.ConnectionFailed += ConnectionFailureHandler;
            this.tcp.Listening += delegate (int port) { this.OnLog(Text.Format("Listening on port {0} for connections...", port)); };
            this.tcp.Retrying += delegate (TimeSpan timeout) { this.OnLog(Text.Format("Could not connect within {0}; retrying...", timeout)); };
            {
                // Several threads write here but only the writing thread reads. Continuations of a
                // waiting reader are not run inline on the thread that writes.
                var options = new UnboundedChannelOptions();
                options.AllowSynchronousContinuations = false;
                options.SingleReader = true;
                options.SingleWriter = false;
                this.outgoing = Channel.CreateUnbounded<Object>(options);
            }
            {
                // Only the reading thread writes acknowledgements here, and only the writing
                // thread reads them.
                var options = new UnboundedChannelOptions();
                options.AllowSynchronousContinuations = false;
                options.SingleReader = true;
                options.SingleWriter = true;
                this.incoming = Channel.CreateUnbounded<Integra.Acknowledgement>(options);
            }
        }

        /// <summary>
        /// Runs one connection. It clears the Connection error, resets both block counters and then
        /// runs the reading and writing loops until either of them ends or fails.
        /// </summary>
        async Task ConnectionHandler(EndPoint endpoint, NetworkStream stream, CancellationToken token)
        {
            this[Integra.ErrorKind.Connection] = null;
            // The two drain loops that follow discard anything left from an earlier connection. A
            // telegram that was queued or awaiting acknowledgement before a reconnect is therefore
            // not sent, and stale acknowledgements cannot match new telegrams.
            OnLog(this.isActive ? Text.Format("Connected to {0}!", endpoint) : Text.Format("Accepted connection from {0}!", endpoint));
            while (this.outgoing.Reader.TryRead(out Object telegram)) ;
            while (this.incoming.Reader.TryRead(out Integra.Acknowledgement acknowledgement)) ;
            this.tx = Integra.BlockCounter.Sync;
            this.rx = Integra.BlockCounter.Sync;
            // The linked source lets a failure in one loop stop the other, while still following
            // cancellation from TcpHelper.
            using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                Task reading = this.Reading(stream, cancellation.Token);
                Task writing = this.Writing(stream, cancellation.Token);
                try
                {
                    // The inner await yields whichever loop finished first, and the outer await
                    // rethrows that loop's exception, so the catch clauses run as soon as either
                    // loop fails. The later awaits collect a normal finish of both loops.
                    await await Task.WhenAny(reading, writing);
                    await reading;
                    await writing;
                }
                catch (Integra.ErrorStateException)
                {
                    // ErrorStateException is thrown only after the writing loop has stored a
                    // Transmission error, so here the other loop is just stopped and nothing is
                    // reported a second time.
                    cancellation.Cancel();
                }
                catch (Exception exception)
                {
                    // Other failures are reported as an Event error unless the outer token was
                    // cancelled. Expected protocol and stream errors are logged by message only,
                    // and anything else is logged in full. The 30-second acknowledgement timeout
                    // arrives here as a TimeoutException.
                    cancellation.Cancel();
                    if (!token.IsCancellationRequested)
                    {
                        this.ErrorChanged?.Invoke(Integra.ErrorKind.Event, exception.Message);
                        if (exception is Integra.ExpectedException || exception is IOException || exception is ObjectDisposedException)
                            this.OnLog("An error occurred: " + exception.Message);
                        else
                            this.OnLog(exception);
                    }
                }
            }
            this.OnLog(Text.Format("Closing connection to {0}...", endpoint));
            // A connection that ends without outer cancellation is recorded as a Connection error.
            // The next connection's handler clears it when it starts.
            if (!token.IsCancellationRequested)
                this[Integra.ErrorKind.Connection] = Text.Format("Disconnected from {0}.", endpoint);
        }

        /// <summary>
        /// Queues a telegram or acknowledgement for the writing thread and blocks until the channel
        /// accepts it. On this unbounded channel that happens at once, but after Dispose has
        /// completed the writer the write throws ChannelClosedException.
        /// </summary>
        void OnOutgoing(Object telegram, CancellationToken token)
        {
            this.outgoing.Writer.WriteAsync(telegram, token).Preserve().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Logs an acknowledgement read from the stream and forwards it to the writing thread,
        /// which matches it by block counter against the telegram it is waiting on.
        /// </summary>
        void OnIncoming(Integra.Acknowledgement acknowledgement, CancellationToken token)
        {
            this.OnLog(Text.Format("Received acknowledgement \"{0}\".", acknowledgement));
            this.incoming.Writer.WriteAsync(acknowledgement, token).Preserve().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Starts the blocking read loop on its own long-running thread. Each pass reads a 16-byte
        /// header and then branches. Acknowledgements go to the incoming channel, and headers that
        /// are not telegrams get an UnknownTelegram reply and a resync. For telegrams, the user
        /// data and terminating zero are read, the block counter is checked and an acknowledgement
        /// is queued.
        /// </summary>
        Task Reading(NetworkStream stream, CancellationToken token)
        {
            void Reading (Object               _token)
            {
                var ASCII  =   Encoding.ASCII;
                // offset counts header bytes already in the buffer. It is non-zero only when an
                // unknown telegram left bytes after its zero byte.
                var bytes  = new Byte[HEADER_LENGTH];
                var offset =  0;
                // Read is repeated until count bytes have come; only the end of the stream leaves
                // a shortfall, which the callers treat as fatal.
                int ReadFully(Byte[] buffer, int start, int count)
                {
                    int total = 0, part;
                    while (total < count && (part = stream.Read(buffer, start + total, count - total)) > 0)
                        total += part;
                    return total;
                }
                // The token is checked only between headers, since Stream.Read takes no token.
                while (!token.IsCancellationRequested)
                {
                    var count = HEADER_LENGTH - offset;
                    this.OnLog(Text.Format("Attempting to read {0} byte(s) from stream...", count));
                    var read = ReadFully(bytes, offset, count);
                    if (read > 0)
                        this.OnLog(Text.Format("Read {0} byte(s) from stream.", read));
                    offset += read;
                    this.OnLog(Text.Format("Have read {0} of {1} byte(s) from stream.", offset, HEADER_LENGTH));
                    // A short header means the stream ended. The partial bytes are shown as text
                    // and hex, and the connection is dropped.
                    if (offset < HEADER_LENGTH)
                    {
                        var text = ASCII.GetString(bytes, 0, offset);
                        var hex = BitConverter.ToString(bytes, 0, offset);
                        throw new Integra.ExpectedException(Text.Format("Could only read {0} byte(s) of full header length ({1}): \"{2}\" [{3}].", offset, HEADER_LENGTH, text, hex));
                    }
                    offset = 0;
                    // An acknowledgement starts with 'Q' followed by '0' or '1', whereas a
                    // telegram starts with the four digits of its block counter.
                    var isAcknowledgement = (bytes[0] == (Byte)'Q') && ((bytes[1] == (Byte)'0') || (bytes[1] == (Byte)'1'));
                    if (isAcknowledgement)
                    {
                        // An acknowledgement is exactly 16 bytes plus a zero byte. Any other byte
                        // there, or the end of the stream (-1), ends the connection.
                        var final = stream.ReadByte();
                        if (final != 0)
                        {
                            var text = ASCII.GetString(bytes);
                            var hex = BitConverter.ToString(bytes);
                            throw new Integra.ExpectedException(Text.Format("Could not read null byte at end of acknowledgement: \"{0}\" [{1}]", text, hex));
                        }
                        // Fields by position: byte 1 is '0' for success, bytes 2 to 4 hold the
                        // fault code, 5 to 8 the block counter or "____", 9 to 11 the information,
                        // source and objective, and 12 to 15 the distribution code. A non-numeric
                        // fault code or counter throws out of the loop.
                        var acknowledgement = new Integra.Acknowledgement();
                        acknowledgement.IsOk = bytes[1] == (Byte)'0';
                        acknowledgement.FaultCode = new Integra.FaultCode(ASCII.GetString(bytes, 2, 3));
                        acknowledgement.BlockCounter = new Integra.BlockCounter(ASCII.GetString(bytes, 5, 4));
                        acknowledgement.Information = bytes[9];
                        acknowledgement.Source = bytes[10];
                        acknowledgement.Objective = bytes[11];
                        acknowledgement.DistributionCode = new Integra.DistributionCode(bytes, 12);
                        this.OnIncoming(acknowledgement, token);
                    }
                    else if (!SmallInteger.TryParse(ASCII.GetString(bytes, 0, 4), out var block_counter))
                    {
                        this.OnLog("Received unknown telegram. Acknowledging...");
                        // The reply carries the placeholder counter, because there is no counter
                        // to echo, and copies header bytes 0 to 6 into the echo fields.
                        this.OnOutgoing(new Integra.Acknowledgement()
                        {
                            IsOk = false,
                            FaultCode = Integra.FaultCode.UnknownTelegram,
                            BlockCounter = Integra.BlockCounter.Placeholder,
                            Information = bytes[0],
                            Source = bytes[1],
                            Objective = bytes[2],
                            DistributionCode = new Integra.DistributionCode(bytes, 3),
                        }, token);
                        // To find the next telegram, the code looks for the zero byte that ended
                        // this one. If the header has none, bytes are skipped up to the next zero
                        // or the end of the stream. If it has one, the bytes after it move to the
                        // front and begin the next header. Example: a zero at index 10 gives
                        // offset 5, so bytes 11 to 15 become 0 to 4 and the next pass reads the
                        // other 11.
                        var null_index = Array.IndexOf(bytes, (Byte)0);
                        if (null_index < 0)
                            while (stream.ReadByte() > 0) ;
                        else
                        {
                            offset = bytes.Length - null_index - 1;
                            Array.Copy(bytes, null_index + 1, bytes, 0, offset);
                        }
                    }
                    else
                    {
                        var information = bytes[ 9];
                        var source      = bytes[10];
                        var objective   = bytes[11];
                        var distribution_code = ASCII.GetString(bytes, 12, 4);
                        // Bytes 4 to 8 hold the total length, which includes the header but not
                        // the zero byte, so "00020" means 4 bytes of user data. A value that is
                        // not a number, or is under 16, is answered with TelegramLengthMismatch
                        // and ends the connection.
                        if (!Integer.TryParse(ASCII.GetString(bytes, 4, 5), out var length) || length < HEADER_LENGTH)
                        {
                            this.OnOutgoing(new Integra.Acknowledgement()
                            {
                                IsOk = false,
                                FaultCode = Integra.FaultCode.TelegramLengthMismatch,
                                BlockCounter = new Integra.BlockCounter(block_counter),
                                Information = information,
                                Source = source,
                                Objective = objective,
                                DistributionCode = new Integra.DistributionCode(bytes,12),
                            }, token);
                            var text = ASCII.GetString(bytes);
                            var hex = BitConverter.ToString(bytes);
                            throw new Integra.ExpectedException(Text.Format("Could not parse telegram length: \"{0}\" [{1}].", text, hex));
                        }
                        var user_data = new Byte[length - HEADER_LENGTH];
                        // The user data may arrive in several parts.
                        if (user_data.Length != (offset = ReadFully(user_data, 0, user_data.Length)))
                        {
                            var text = ASCII.GetString(user_data, 0, offset);
                            var hex = BitConverter.ToString(user_data, 0, offset);
                            throw new Integra.ExpectedException(Text.Format("Could not read full user data length ({0}). Read {1} bytes: \"{2}\" [{3}].", user_data.Length, offset, text, hex));
                        }
                        offset = 0;
                        // The zero byte must come right after the declared length. A different
                        // byte means the length was wrong and is answered with
                        // TelegramLengthMismatch, while the end of the stream (-1) gets no reply.
                        // Either way the connection ends.
                        var final = stream.ReadByte();
                        if (final != 0)
                        {
                            var text = ASCII.GetString(bytes) + ASCII.GetString(user_data);
                            var hex = BitConverter.ToString(bytes) + "-" + BitConverter.ToString(user_data);
                            if (final > 0)
                                this.OnOutgoing(new Integra.Acknowledgement()
                                {
                                    IsOk = false,
                                    FaultCode = Integra.FaultCode.TelegramLengthMismatch,
                                    BlockCounter = new Integra.BlockCounter(block_counter),
                                    Information = information,
                                    Source = source,
                                    Objective = objective,
                                    DistributionCode = new Integra.DistributionCode(bytes,12),
                                }, token);
                            throw new Integra.ExpectedException(Text.Format("Could not read null byte at end of telegram: \"{0}\" [{1}].", text, hex));
                        }
                        this.OnLog(Text.Format("Received telegram \"{0}{1}\".", ASCII.GetString(bytes), ASCII.GetString(user_data)));
                        // Synchronization telegrams (SYNR with 'I', SYNS with 'N' or 'A') reset rx
                        // to Sync and must carry counter 0000 themselves. Every other telegram
                        // advances rx first, so after a sync the next telegram must carry 0001.
                        switch (distribution_code)
                        {
                            case "SYNR"  when information == (Byte)'I':
                                {
                                    this.OnLog("Received synchronization request; resetting reception block counter.");
                                    this.rx = Integra.BlockCounter.Sync;
                                    // Jumping past the increment makes the sync telegram's own
                                    // counter compare against 0.
                                    goto reset;
                                }

                            case "SYNS" when information == (Byte)'N':
                                {
                                    this.OnLog("Received synchronization telegram; resetting reception block counter.");
                                    this.rx = Integra.BlockCounter.Sync;
                                    goto reset;
                                }

                            case "SYNS" when information == (Byte)'A':
                                {
                                    this.OnLog("Received synchronization response; resetting reception block counter.");
                                    this.rx = Integra.BlockCounter.Sync;
                                    goto reset;
                                }
                        }
                        // Example: with rx at 0041, the telegram must carry 0042. From 9999 the
                        // count wraps to 0001.
                        this.rx++;
                        reset:
                        if (block_counter != this.rx)
                        {
                            this.OnLog("Received telegram with incorrect block counter. Acknowledging...");
                            this.OnOutgoing(new Integra.Acknowledgement()
                            {
                                IsOk = false,
                                FaultCode = Integra.FaultCode.BlockCounterIncorrect,
                                BlockCounter = new Integra.BlockCounter(block_counter),
                                Information = information,
                                Source = source,
                                Objective = objective,
                                DistributionCode = new Integra.DistributionCode(distribution_code),
                            }, token);
                        }
                        else
                        {
                            Integra.UserDataResponse response;
                            // These four distribution codes are handled inside the class and
                            // acknowledged as OK without calling the handler. Every other code
                            // goes to the handler on this thread, so a slow handler delays
                            // reading.
                            if (distribution_code == "SYNR" || distribution_code == "SYNS" || distribution_code == "TSTR" || distribution_code == "UEBW")
                                response = Integra.UserDataResponse.Ok;
                            else
                            {
                                this.OnLog(Text.Format("Received {0} telegram; invoking handler...", distribution_code));
                                response = this.handler(distribution_code, user_data);
                            }
                            // The acknowledgement echoes the telegram's counter, routing bytes and
                            // distribution code.
                            var acknowledgement = new Integra.Acknowledgement()
                            {
                                BlockCounter = new Integra.BlockCounter(block_counter),
                                Information = information,
                                Source = source,
                                Objective = objective,
                                DistributionCode = new Integra.DistributionCode(bytes, 12),
                            };
                            // Only the two defined responses are accepted. Any other value cast
                            // into the enum throws and ends the connection.
                            switch (response)
                            {
                                case Integra.UserDataResponse.UnrecognizedDistributionCode:
                                    acknowledgement.IsOk = false;
                                    acknowledgement.FaultCode = Integra.FaultCode.DistributionCodeUnknown;
                                    break;

                                case Integra.UserDataResponse.Ok:
                                    acknowledgement.IsOk = true;
                                    acknowledgement.FaultCode = Integra.FaultCode.Ok;
                                    break;

                                default:
                                    throw new NotImplementedException(Text.Format("{0}", response));
                            }
                            // The acknowledgement is queued before any reply telegram, so the
                            // writing thread sends it first.
                            this.OnOutgoing(acknowledgement, token);
                            switch (distribution_code)
                            {
                                // A TSTR request ('N') is echoed back as a response ('A') with the
                                // same user data. The length is recomputed from that data, and
                                // fixed source and objective bytes are used.
                                case "TSTR" when information == (Byte)'N':
                                    this.OnLog("Received test string request; echoing back message...");
                                    this.OnOutgoing(new Integra.Telegram()
                                    {
                                        Length = new Integra.Length(HEADER_LENGTH + user_data.Length),
                                        Information= (Byte)'A',
                                        Source    = (Byte)'Q',
                                        Objective = (Byte)'Z',
                                        DistributionCode = new Integra.DistributionCode("TSTR"),
                                        UserData = user_data,
                                    }, token);
                                    break;

                                case "TSTR" when information == (Byte)'A':
                                    this.OnLog("Received test string response; raising event.");
                                    this.TestStringEchoed?.Invoke(ASCII.GetString(user_data));
                                    break;

                                // UEBW needs nothing beyond the OK acknowledgement already queued.
                                case "UEBW":
                                    this.OnLog("Received cyclical monitoring message.");
                                    break;
                            }
                        }
                    }
                }
            }
            return Task.Factory.StartNew(Reading, token, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Starts the blocking write loop on its own long-running thread. Each pass picks the next
        /// item: a SYNR on the connecting side's first pass, otherwise the queue head, or UEBW
        /// after a minute of idleness on the connecting side. The item is written and, for a
        /// telegram, the loop waits for its acknowledgement. Queued items are removed only once
        /// handled, so the queue head is the item in progress.
        /// </summary>
        Task Writing(Stream stream, CancellationToken token)
        {
            void Writing(object _token)
            {
                // The connecting side starts every connection with a SYNR before anything from the
                // queue.
                var asSync = this.isActive;
                var bytes = new Byte[HEADER_LENGTH];
                var ASCII = Encoding.ASCII;
                while (!token.IsCancellationRequested)
                {
                    Object telegram;
                    if (asSync)
                    {
                        telegram = new Integra.Telegram()
                        {
                            BlockCounter = Integra.BlockCounter.Sync,
                            Length = new Integra.Length(HEADER_LENGTH + 4),
                            Information = (Byte)'I',
                            Source = (Byte)'R',
                            Objective = (Byte)'S',
                            DistributionCode = Integra.SYNR,
                            UserData = ASCII.GetBytes("0000"),
                        };
                        // Cleared so that the SYNR is sent only on the first pass of this
                        // connection.
                        asSync = false;
                    }
                    else
                    {
                        this.OnLog("Waiting for next telegram to transmit...");
                        using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(token))
                        {
                            // Only the connecting side gives up waiting, after one minute, and
                            // sends UEBW instead. The listening side waits until something is
                            // queued.
                            if (this.isActive)
                                cancellation.CancelAfter(TimeSpan.FromMinutes(1));
                            try
                            {
                                // The item is peeked, not read, so it stays at the head of the
                                // queue until it has been handled.
                                this.outgoing.Reader.WaitToReadAsync(cancellation.Token).Preserve().GetAwaiter().GetResult();
                                this.outgoing.Reader.TryPeek(out telegram);
                            }
                            catch (OperationCanceledException) when (!token.IsCancellationRequested)
                            {
                                this.OnLog("No telegram to transmit within timeout period; sending cyclical monitoring telegram.");
                                // The UEBW goes through the same path as any telegram. If tx is
                                // still Sync, a SYNR is sent in its place.
                                telegram = new Integra.Telegram()
                                {
                                    BlockCounter = new BlockCounter(this.tx),
                                    Length = new Integra.Length(HEADER_LENGTH + 4),
                                    Information = (Byte)'I',
                                    Source = (Byte)'R',
                                    Objective = (Byte)'S',
                                    DistributionCode = Integra.UEBW,
                                    UserData = ASCII.GetBytes("0000"),
                                };
                            }
                        }
                    }
                    // Dequeue is also entered after an acknowledgement to SYNR or SYNS with a
                    // generated sync telegram, and, on the listening side, after a
                    // BlockCounterIncorrect reply with the current item.
                    Dequeue:
                    switch (telegram)
                    {
                        case Integra.Telegram telegram_:
                            // UnacknowledgedAttempts counts writes of this telegram that no
                            // acknowledgement has matched yet. At three or more, a Transmission
                            // error is recorded but sending goes on.
                            if (telegram_.UnacknowledgedAttempts >= 3)
                                this[Integra.ErrorKind.Transmission] = Text.Format("Telegram was not acknowledged after {0} attempts.", telegram_.UnacknowledgedAttempts);
                            switch (telegram_.DistributionCode.ToString())
                            {
                                // Sending a synchronization telegram resets tx so it goes out as
                                // 0000. If it is the queued item, it comes off the queue now, and
                                // telegram is set to null so the removal after its acknowledgement
                                // does not take a second item.
                                case "SYNS":
                                case "SYNR":
                                    this.OnLog("Transmitting synchronization telegram. Resetting transmission block counter.");
                                    this.tx = Integra.BlockCounter.Sync;
                                    if (this.outgoing.Reader.TryPeek(out telegram))
                                    {
                                        if (ReferenceEquals(telegram_, telegram))
                                        {
                                            this.outgoing.Reader.TryRead(out telegram);
                                            telegram = null;
                                        }
                                    }
                                    break;

                                default:
                                    // Any other telegram needs a synchronized counter first. While
                                    // tx is Sync, a SYNR (connecting side) or a SYNS 'N'
                                    // (listening side) is sent in its place. The queued telegram
                                    // stays at the head for the next pass, by which time tx is
                                    // 0001.
                                    if (this.tx == Integra.BlockCounter.Sync)
                                    {
                                        this.OnLog("Need to transmit telegram but transmission block counter is reset...");
                                        telegram_ = this.isActive ? new Integra.Telegram()
                                        {
                                            BlockCounter = Integra.BlockCounter.Sync,
                                            Length = new Integra.Length(HEADER_LENGTH + 4),
                                            Information = (Byte)'I',
                                            Source = (Byte)'R',
                                            Objective = (Byte)'S',
                                            DistributionCode = Integra.SYNR,
                                            UserData = ASCII.GetBytes("0000"),
                                        } : new Integra.Telegram()
                                        {
                                            BlockCounter = Integra.BlockCounter.Sync,
                                            Length = new Integra.Length(HEADER_LENGTH + 4),
                                            Information = (Byte)'N',
                                            Source = (Byte)'S',
                                            Objective = (Byte)'R',
                                            DistributionCode = Integra.SYNS,
                                            UserData = ASCII.GetBytes("0000"),
                                        };
                                    }
                                    break;
                            }
                            // Counts backpressure retries for this telegram. It restarts at zero
                            // whenever Dequeue is entered again.
                            var too_many_telegrams_retries = 0;
                            // The counter is stamped from tx at send time, replacing whatever the
                            // telegram held, and the header is built in the shared buffer. For
                            // example, counter 42 and length 21 give "004200021", followed by the
                            // routing bytes and the distribution code.
                            telegram_.BlockCounter = new Integra.BlockCounter(this.tx);
                            ASCII.GetBytes(telegram_.BlockCounter.ToString("D4"), 0, 4, bytes, 0);
                            ASCII.GetBytes(telegram_.Length.ToString("D5"), 0, 5, bytes, 4);
                            bytes[ 9] = telegram_.Information;
                            bytes[10] = telegram_.Source;
                            bytes[11] = telegram_.Objective;
                            telegram_.DistributionCode.Write(bytes, 12);
                            // Backpressure retries jump back to Send and write the same header and
                            // user data again without rebuilding them.
                            Send:
                            this.OnLog(Text.Format("Transmitting telegram \"{0}{1}\"...", ASCII.GetString(bytes), ASCII.GetString(telegram_.UserData)));
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Write(telegram_.UserData, 0, telegram_.UserData.Length);
                            stream.WriteByte(0);
                            telegram_.UnacknowledgedAttempts++;
                            // A single 30-second budget covers the whole wait, including
                            // acknowledgements skipped for carrying another counter. When it runs
                            // out, a TimeoutException ends the connection.
                            using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(token))
                            {
                                cancellation.CancelAfter(TimeSpan.FromSeconds(30));
                                Acknowledgement:
                                Integra.Acknowledgement acknowledgement;
                                try
                                {
                                    this.OnLog("Waiting for telegram acknowlegement...");
                                    acknowledgement = this.incoming.Reader.ReadAsync(cancellation.Token).Preserve().GetAwaiter().GetResult();
                                }
                                catch (OperationCanceledException exception) when (!token.IsCancellationRequested)
                                {
                                    throw new TimeoutException("Telegram didn't receive acknowledgement before timeout; restarting connection for retry.", exception);
                                }
                                // Acknowledgements for other counters, such as late ones for
                                // earlier telegrams, are dropped and the wait goes on.
                                if (acknowledgement.BlockCounter != telegram_.BlockCounter)
                                {
                                    this.OnLog(Text.Format("Ignoring acknowledgement to telegram with block counter {0}.", acknowledgement.BlockCounter));
                                    goto Acknowledgement;
                                }
                                
                                // Any matching reply, good or bad, cancels the count for this
                                // write.
                                telegram_.UnacknowledgedAttempts--;
                                // On success, tx advances and wraps from 9999 to 1. The queue head
                                // is removed only if it is the telegram just sent, and not a
                                // generated sync or substitute telegram.
                                if (acknowledgement.IsOk)
                                {
                                    this.OnLog("Received acknowledgement to transmitted telegram. Incrementing transmission block counter.");
                                    this.tx++;
                                    if (ReferenceEquals(telegram, telegram_))
                                        this.outgoing.Reader.TryRead(out var _);
                                    break;
                                }
                                else
                                {
                                    // On the connecting side, a BlockCounterIncorrect reply stores
                                    // an error and stops the connection. On the listening side it
                                    // resets tx and goes back through Dequeue, so a SYNS goes out
                                    // before the item is tried again.
                                    if (acknowledgement.FaultCode == Integra.FaultCode.BlockCounterIncorrect)
                                    {
                                        if (this.isActive)
                                        {
                                            this[Integra.ErrorKind.Transmission] = "Block counter incorrect.";
                                            throw new ErrorStateException();
                                        }
                                        else
                                        {
                                            this.OnLog("Transmitted telegram apparently had incorrect block counter. Resetting transmission block counter and retrying...");
                                            this.tx = Integra.BlockCounter.Sync;
                                            goto Dequeue;
                                        }
                                    }
                                    else if (acknowledgement.FaultCode == Integra.FaultCode.NoFreeReceiveBuffer || acknowledgement.FaultCode == Integra.FaultCode.TooManyTelegramsInInputQueue)
                                    {
                                        if (too_many_telegrams_retries < 3)
                                        {
                                            too_many_telegrams_retries++;
                                            var seconds = TimeSpan.FromSeconds(1);
                                            this.OnLog(Text.Format("Communication partner applying backpressure. Sleeping for {0} before retrying...", seconds));
                                            Thread.Sleep(seconds);
                                            goto Send;
                                        }
                                        if (acknowledgement.FaultCode == Integra.FaultCode.NoFreeReceiveBuffer)
                                        {
                                            this[Integra.ErrorKind.Transmission] = "No free receive buffer available";
                                            throw new ErrorStateException();
                                        }
                                        else if (acknowledgement.FaultCode == Integra.FaultCode.TooManyTelegramsInInputQueue)
                                        {
                                            this[Integra.ErrorKind.Transmission] = "Too many telegrams in the input queue.";
                                            throw new ErrorStateException();
                                        }
                                    }
                                    // Every other fault code is recorded as a Transmission error,
                                    // with the acknowledgement shown as text and hex, and stops
                                    // the connection through ErrorStateException.
                                    var text = acknowledgement.GetText();
                                    var hex = acknowledgement.GetHex();
                                    if (acknowledgement.FaultCode == Integra.FaultCode.DistributionCodeUnknown)
                                    {
                                        this[Integra.ErrorKind.Transmission] = Text.Format("Unknown distribution code: \"{0}\" [{1}].", text, hex);
                                        throw new ErrorStateException();
                                    }
                                    else if (acknowledgement.FaultCode == Integra.FaultCode.TelegramLengthMismatch)
                                    {
                                        this[Integra.ErrorKind.Transmission] = Text.Format("Telegram length mismatch: \"{0}\" [{1}].", text, hex);
                                        throw new ErrorStateException();
                                    }
                                    this[Integra.ErrorKind.Transmission] = Text.Format("Unknown fault code: \"{0}\" [{1}].", text, hex);
                                    throw new ErrorStateException();
                                }
                            }
                        // An acknowledgement is written as 16 bytes plus a zero byte and taken off
                        // the queue at once, because acknowledgements get no reply.
                        case Integra.Acknowledgement acknowledgement:
                            this.OnLog(Text.Format("Transmitting acknowledgement: \"{0}\"...", acknowledgement));
                            stream.Write(acknowledgement.GetBytes(),0,HEADER_LENGTH);
                            stream.WriteByte(0);
                            this.outgoing.Reader.TryRead(out var _);
                            // Acknowledging a SYNR is followed at once by a SYNS 'N' with source
                            // and objective swapped, and acknowledging a SYNS 'N' by a SYNS 'A'.
                            // Both go through Dequeue without passing the queue, so no queued item
                            // comes between them and the acknowledgement.
                            switch (acknowledgement.DistributionCode.ToString())
                            {
                                case "SYNR":
                                    this.OnLog("Sent synchronization request acknowledgement. So, immediately handling synchronization telegram transmission.");
                                    telegram = new Integra.Telegram()
                                    {
                                        BlockCounter = Integra.BlockCounter.Sync,
                                        Length = new Integra.Length(HEADER_LENGTH + 4),
                                        Information = (Byte)'N',
                                        Source  = acknowledgement.Objective,
                                        Objective = acknowledgement.Source,
                                        DistributionCode = Integra.SYNS,
                                        UserData = ASCII.GetBytes("0000"),
                                    };
                                    goto Dequeue;

                                case "SYNS" when acknowledgement.Information == (Byte)'N':
                                    this.OnLog("Sent synchronization acknowledgement. So, immediately handling synchronization confirmation telegram transmission.");
                                    telegram = new Integra.Telegram()
                                    {
                                        BlockCounter = Integra.BlockCounter.Sync,
                                        Length = new Integra.Length(HEADER_LENGTH + 4),
                                        Information = (Byte)'A',
                                        Source  = acknowledgement.Objective,
                                        Objective = acknowledgement.Source,
                                        DistributionCode = Integra.SYNS,
                                        UserData = ASCII.GetBytes("0000"),
                                    };
                                    goto Dequeue;
                            }
                            break;
                    }
                    // Reaching this point means the item was handled, so any Transmission error is
                    // cleared.
                    this[Integra.ErrorKind.Transmission] = null;
                }
            }
            return Task.Factory.StartNew(Writing, token, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Disposes the TCP helper and completes both channels. Send and SendTestString throw
        /// afterwards, because the outgoing writer is completed.
        /// </summary>
        public void Dispose()
        {
            this.tcp.Dispose();
            this.outgoing.Writer.TryComplete();
            this.incoming.Writer.TryComplete();
        }

        /// <summary>
        /// Queues an application telegram. Its block counter is assigned only when the writing
        /// thread sends it. The length covers the header plus the user data, so more than 99983
        /// bytes of user data makes the Length constructor throw. The characters are cast to single
        /// bytes.
        /// </summary>
        public void Send(Character information, Character source, Character objective, Integra.DistributionCode distributionCode, Byte[] userData)
        {
            this.OnOutgoing(new Integra.Telegram()
            {
                Length = new Integra.Length(HEADER_LENGTH + userData.Length),
                Information = (Byte)information,
                Source = (Byte)source,
                Objective = (Byte)objective,
                DistributionCode = distributionCode,
                UserData = userData,
            }, CancellationToken.None);
        }

        /// <summary>
        /// Queues a TSTR request ('N'). When the partner's TSTR response ('A') arrives, the reading
        /// thread raises TestStringEchoed. The length is taken from the character count of the
        /// text.
        /// </summary>
        public void SendTestString(Character source, Character objective, Text text)
        {
            this.OnOutgoing(new Integra.Telegram()
            {
                Length = new Integra.Length(HEADER_LENGTH + text.Length),
                Information = (Byte)'N',
                Source = (Byte)source,
                Objective = (Byte)objective,
                DistributionCode = new Integra.DistributionCode("TSTR"),
                UserData = Encoding.ASCII.GetBytes(text),
            }, CancellationToken.None);
        }

        /// <summary>
        /// Holds a telegram's four-digit sequence number: 0 (Sync) right after synchronization, 1
        /// to 9999 for counted telegrams, and -1 (Placeholder) for an acknowledgement with no
        /// counter to echo. No equality operator is defined, so comparisons go through the implicit
        /// Int16 conversion.
        /// </summary>
        struct BlockCounter
        {
            SmallInteger counter;

            /// <summary>
            /// Rejects values outside 0 to 9999, so Placeholder can be made only through its
            /// property.
            /// </summary>
            public BlockCounter(SmallInteger counter)
            {
                if (counter < 0 || counter > 9999)
                    throw new ArgumentOutOfRangeException(nameof(counter), counter, "Must be between 0 and 9999.");
                this.counter = counter;
            }

            public BlockCounter(Text counter)
            {
                // "____" maps to Placeholder. Any other text must parse to a number from 0 to
                // 9999, or Parse or the range check throws.
                this = counter == "____" ? BlockCounter.Placeholder : new BlockCounter(SmallInteger.Parse(counter));
            }

            /// <summary>
            /// Sync is the default value, counter 0.
            /// </summary>
            public static Integra.BlockCounter Sync
            {
                get
                {
                    return default;
                }
            }

            public static Integra.BlockCounter Placeholder
            {
                get
                {
                    return new Integra.BlockCounter() { counter = -1 };
                }
            }

            /// <summary>
            /// 9999 wraps to 1, and Sync (0) becomes 1.
            /// </summary>
            public static Integra.BlockCounter operator ++(Integra.BlockCounter that) => new Integra.BlockCounter() { counter = (SmallInteger)(that.counter >= 9999 ? 1 : that.counter + 1) };

            public static implicit operator SmallInteger(Integra.BlockCounter that) => that.counter;

            /// <summary>
            /// Placeholder prints as "____", and any other value prints zero-padded, so 42 gives
            /// "0042".
            /// </summary>
            public override Text ToString() => this == Integra.BlockCounter.Placeholder ? "____" : this.ToString("D4");

            public Text ToString(Text format) => this.counter.ToString(format);
        }

        /// <summary>
        /// Holds the five-digit total telegram length, header included, from 0 to 99999. It prints
        /// zero-padded, so 21 gives "00021".
        /// </summary>
        struct Length
        {
            const Integer DIGITS = 5;
            const Integer MAX = 99999;
            const Text FORMAT = "D5";

            readonly Integer length;

            public Length(Integer length)
            {
                if (length < 0 || length > MAX)
                    throw new ArgumentOutOfRangeException(nameof(length), length, Text.Format("Must be between 0 and {0}.", MAX));
                this.length = length;
            }

            public static implicit operator Integer(Integra.Length that) => that.length;

            public static implicit operator Text(Integra.Length that) => that.ToString();

            /// <summary>
            /// Writes the five digits through the string conversion, which uses the D5 format.
            /// </summary>
            public void Write(Byte[] bytes, Integer index, Encoding encoding) => encoding.GetBytes((Text)this, 0, DIGITS, bytes, index);

            public Text ToString(Text format) => this.length.ToString(format);

            public override Text ToString() => this.ToString(FORMAT);
        }

        /// <summary>
        /// Holds the three-digit fault code of an acknowledgement, 0 for success. Comparisons go
        /// through the implicit Int16 conversion, and ToString("D3") pads the value, so
        /// BlockCounterIncorrect writes "302" and Ok writes "000".
        /// </summary>
        readonly struct FaultCode
        {
            readonly SmallInteger code;

            public static readonly Integra.FaultCode Ok = new Integra.FaultCode((SmallInteger)0);
            public static readonly Integra.FaultCode UnknownTelegram = new Integra.FaultCode((SmallInteger)301);
            public static readonly Integra.FaultCode BlockCounterIncorrect = new Integra.FaultCode((SmallInteger)302);
            public static readonly Integra.FaultCode DistributionCodeUnknown = new Integra.FaultCode((SmallInteger)303);
            public static readonly Integra.FaultCode TelegramLengthMismatch = new Integra.FaultCode((SmallInteger)308);
            public static readonly Integra.FaultCode NoFreeReceiveBuffer = new Integra.FaultCode((SmallInteger)311);
            public static readonly Integra.FaultCode TooManyTelegramsInInputQueue = new Integra.FaultCode((SmallInteger)313);

            public Boolean IsNotFault => this.code == 0;
            public Boolean IsStandard => (this.code >= 301) && (this.code <= 320);
            public Boolean IsTandemSpecific => (this.code > 321) && (this.code <= 350);
            public Boolean IsBilateral => (this.code > 351) && (this.code <= 399);

            public FaultCode(SmallInteger code)
            {
                if (code < 0 || code > 999)
                    throw new ArgumentOutOfRangeException(nameof(code), code, "Must be between 0 and 999.");
                this.code = code;
            }

            /// <summary>
            /// Parses the three ASCII digits from an acknowledgement. Text that is not numeric
            /// throws FormatException.
            /// </summary>
            public FaultCode(Text code) : this(SmallInteger.Parse(code)) { }

            public static implicit operator SmallInteger(Integra.FaultCode that) => that.code;

            public Text ToString(Text format) => this.code.ToString(format);
        }

        /// <summary>
        /// A mutable telegram held in the outgoing queue. The writing thread stamps BlockCounter
        /// when sending and updates UnacknowledgedAttempts. Instances are compared by reference to
        /// decide whether the queue head is the one just sent.
        /// </summary>
        class Telegram
        {
            public Integra.BlockCounter BlockCounter;
            public Integra.Length Length;
            public Byte Information;
            public Byte Source;
            public Byte Objective;
            public Integra.DistributionCode DistributionCode;
            public Byte[] UserData;
            public Integer UnacknowledgedAttempts;
        }

        /// <summary>
        /// Holds an acknowledgement parsed from the stream or built for sending. The code that
        /// builds one sets IsOk and FaultCode together.
        /// </summary>
        class Acknowledgement
        {
            public Boolean IsOk;
            public Integra.FaultCode FaultCode;
            public Integra.BlockCounter BlockCounter;
            public Byte Information;
            public Byte Source;
            public Byte Objective;
            public Integra.DistributionCode DistributionCode;

            /// <summary>
            /// Encodes the 16 acknowledgement bytes without the trailing zero, which the writing
            /// thread adds. For example, a success for counter 42 starts "Q00000042".
            /// </summary>
            public Byte[] GetBytes()
            {
                var telegram = new Byte[HEADER_LENGTH];
                var ASCII = Encoding.ASCII;
                telegram[0] = (Byte)'Q';
                telegram[1] = this.IsOk ? (Byte)'0' : (Byte)'1';
                ASCII.GetBytes(this.FaultCode.ToString("D3"), 0, 3, telegram, 2);
                ASCII.GetBytes(this.BlockCounter == Integra.BlockCounter.Placeholder ? "____" : this.BlockCounter.ToString("D4"), 0, 4, telegram, 5);
                telegram[ 9] = this.Information;
                telegram[10] = this.Source;
                telegram[11] = this.Objective;
                telegram[12] = this.DistributionCode.Byte1;
                telegram[13] = this.DistributionCode.Byte2;
                telegram[14] = this.DistributionCode.Byte3;
                telegram[15] = this.DistributionCode.Byte4;
                return telegram;
            }

            public Text GetText() => Encoding.ASCII.GetString(this.GetBytes());

            public Text GetHex() => BitConverter.ToString(this.GetBytes());

            public override Text ToString() => this.GetText();
        }
        
        /// <summary>
        /// Holds a telegram's four-byte distribution code. Each byte must be a letter or digit as
        /// char.IsLetterOrDigit judges it after widening to a char. Invalid input throws
        /// ArgumentOutOfRangeException, which ends the connection when it happens in the reading
        /// loop.
        /// </summary>
        public class DistributionCode
        {
            FixedLength.Four<Byte> code;

            public Byte Byte1 => this.code.Tuple.Item1;
            public Byte Byte2 => this.code.Tuple.Item2;
            public Byte Byte3 => this.code.Tuple.Item3;
            public Byte Byte4 => this.code.Tuple.Item4;

            public DistributionCode(Byte item1, Byte item2, Byte item3, Byte item4)
            {
                if (!Character.IsLetterOrDigit((Character)item1))
                    throw new ArgumentOutOfRangeException(nameof(item1), item1, "Must be alphanumeric.");
                if (!Character.IsLetterOrDigit((Character)item2))
                    throw new ArgumentOutOfRangeException(nameof(item2), item2, "Must be alphanumeric.");
                if (!Character.IsLetterOrDigit((Character)item3))
                    throw new ArgumentOutOfRangeException(nameof(item3), item3, "Must be alphanumeric.");
                if (!Character.IsLetterOrDigit((Character)item4))
                    throw new ArgumentOutOfRangeException(nameof(item4), item4, "Must be alphanumeric.");
                this.code = (FixedLength.Four<Byte>)(item1, item2, item3, item4);
            }

            public DistributionCode(Character  item1, Character  item2, Character  item3, Character  item4) : this((Byte)item1, (Byte)item2, (Byte)item3, (Byte)item4) { }

            /// <summary>
            /// The string and array forms take four items starting at index, and shorter input
            /// throws IndexOutOfRangeException.
            /// </summary>
            public DistributionCode(Text        code, Integer index) : this(code[index], code[index + 1], code[index + 2], code[index + 3]) { }

            public DistributionCode(Text        code) : this(code, 0) { }

            public DistributionCode(Byte[]     bytes, Integer index) : this(bytes[index], bytes[index + 1], bytes[index + 2], bytes[index + 3]) { }

            public DistributionCode(Byte[]     bytes) : this(bytes, 0) { }

            /// <summary>
            /// Checks that the lengths match and compares each byte with the character at the same
            /// position.
            /// </summary>
            public Boolean Equals(Text other) => this.code.Count() == other.Length && this.code.Select((byte c, Integer i) => c == other[i]).All(Func.Id);

            public void Write(Byte[] bytes, Integer index) => this.code.CopyTo(bytes, index);

            public Byte[] GetBytes()
            {
                var bytes = new Byte[4];
                this.Write(bytes, 0);
                return bytes;
            }

            public Text GetHex() => BitConverter.ToString(this.GetBytes());

            public Text GetText() => Encoding.ASCII.GetString(this.GetBytes());

            public override string ToString() => this.GetText();
        }

        /// <summary>
        /// Thrown once a Transmission error has already been stored, so ConnectionHandler stops the
        /// connection without reporting it again.
        /// </summary>
        class ErrorStateException : Exception
        {
            public override Text Message => "An error state occurred; execution cannot continue normally.";
        }

        /// <summary>
        /// Marks protocol errors found while reading. ConnectionHandler logs only their message,
        /// without a stack trace.
        /// </summary>
        class ExpectedException : Exception
        {
            public ExpectedException(Text message) : base(message) { }
        }
    }
}
