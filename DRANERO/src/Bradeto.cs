/*
 * Turns vehicle measurements into fixed-width ASCII telegrams and sends them through an Integra
 * connection, and matches replies to assembly-data requests. Bradeto is bound to one checkpoint.
 * It maps up to four measurements (FrontLeft through RearRight) into one MQDV telegram, passes
 * assembly-data requests on, and re-raises Plus errors and log lines as its own events. Plus
 * builds each outgoing message from two-letter tags followed by fixed-width fields. It handles two
 * incoming distribution codes: ENEV texts are reported as errors, and EMDV replies complete the
 * single pending AMDV request. A semaphore allows only one such request at a time.
 */
using CalvoMex.Extensions;

using System;
using System.Linq;

namespace DRANERO
{
    /// <summary>
    /// Owns a Plus instance for its whole lifetime and stamps every telegram it sends with the
    /// checkpoint given at construction.
    /// </summary>
    public class Bradeto : IDisposable
    {
        public class ProductionNumber
        {
            int number;
            public ProductionNumber(int number)
            {
                // The upper bound is the largest eight-digit value, so the "D8" string conversion
                // below always yields exactly eight characters.
                if (number < 0 || number > 99999999)
                {
                    throw new ArgumentOutOfRangeException(nameof(number), number, "Must be between 0 and 99999999.");
                }
                this.number = number;
            }
            public static implicit operator int(ProductionNumber that) => that.number;
            public static implicit operator uint(ProductionNumber that) => (uint)that.number;
            /// <summary>
            /// Zero-pads to eight digits, e.g. 42 becomes "00000042". Send uses this form as
            /// IDValue, and RequestAssemblyDataAsync uses it as the production number.
            /// </summary>
            public static implicit operator string(ProductionNumber that) => that.number.ToString("D8");
        }
        public class CheckpointNumber
        {
            readonly int number;
            public CheckpointNumber(int number)
            {
                // Limits the value to six digits, matching the six-character FP field that
                // Plus.Send fills with ToString("D6"). For example, 1234 becomes "001234".
                if (number < 0 || number > 999999)
                {
                    throw new ArgumentOutOfRangeException(nameof(number), number, "Must be between 0 and 999999.");
                }
                this.number = number;
            }
            public static implicit operator int(CheckpointNumber that) => that.number;
            public static implicit operator uint(CheckpointNumber that) => (uint)that.number;
            public static implicit operator string(CheckpointNumber that) => that.number.ToString("D6");
            public override string ToString() => number.ToString("D6");
        }
        readonly CheckpointNumber checkpoint;
        readonly Plus plus;
        public Bradeto(CheckpointNumber checkpoint)
        {
            this.checkpoint =
                checkpoint ??
                throw new ArgumentNullException(nameof(checkpoint));
            // Plus is created here, and the handlers below are subscribed once, so every Plus
            // event reaches this instance's subscribers until Dispose.
            plus = new Plus();
            // One-off messages are raised with IsChange false. Changes to the persistent
            // connection error are raised with IsChange true and the current plus.Error, which can
            // be null once both Integra error slots are empty.
            plus.ErrorOccurred += message => ErrorOccurred?.Invoke(this, new ErrorEventArgs(false, message));
            plus.ErrorChanged += () => ErrorOccurred?.Invoke(this, new ErrorEventArgs(true, plus.Error));
            // Log lines go to ConsoleWriteLine subscribers if there are any; otherwise they go to
            // the console.
            plus.Log += message => { if (ConsoleWriteLine != null) ConsoleWriteLine(message); else Console.WriteLine(message); };
        }
        public event EventHandler<ErrorEventArgs> ErrorOccurred;
        public event Action<object> ConsoleWriteLine;
        public class ErrorEventArgs : EventArgs
        {
            /// <summary>
            /// True when Message reports a new value of the persistent connection or transmission
            /// error. False for a single error report.
            /// </summary>
            public bool IsChange;
            public string Message;
            public ErrorEventArgs(bool isChange, string message)
            {
                IsChange = isChange;
                Message = message;
            }
        }
        public class VehicleResults
        {
            public ProductionNumber ProductionNumber;
            public Measurement FrontLeft;
            public Measurement FrontRight;
            public Measurement RearLeft;
            public Measurement RearRight;
        }
        public class Measurement
        {
            public bool IsPass;
            public DateTime DateTime;
            public double ClosingSpeed;
        }
        /// <summary>
        /// Builds one telegram for the whole vehicle: telegram 1, marked as the last. It gets one
        /// recurring group per non-null measurement. If every measurement is null, the telegram
        /// carries zero groups and AW is written as "00".
        /// </summary>
        public void Send(VehicleResults results)
        {
            var processQualityData = new Plus.ProcessQualityData
            {
                ProductionPoint = checkpoint,
                IDType = Plus.IDType.PNR,
                IDValue = results.ProductionNumber,
                LastTelegram = true,
                TelegramNumber = 1,
                QualityStatementType = Plus.QualityStatementType.SD
            };

            // Template holding the fields every group shares. The user id is eight zero
            // characters.
            var recurringGroup = new Plus.RecurringGroup
            {
                FaultCodeSystem = Plus.FaultCodeSystem.None,
                QualityStatementStatus = Plus.QualityStatementStatus.None,
                UserId = new string('0', 8)
            };
            var processValue = new Plus.ProcessValue { Ident = Plus.ProcessIdent.TA };

            // Pairs each quality identifier with its measurement so that the query below can skip
            // the null entries.
            var measurements = new System.Collections.Generic.Dictionary<Plus.QualityStatementIdent, Measurement>()
            {
                { Plus.QualityStatementIdent.DCE_1L, results.FrontLeft },
                { Plus.QualityStatementIdent.DCE_1R, results.FrontRight },
                { Plus.QualityStatementIdent.DCE_2L, results.RearLeft },
                { Plus.QualityStatementIdent.DCE_2R, results.RearRight }
            };

            processQualityData.RecurringGroups = (
                from pair in measurements
                where pair.Value != null
                select new Plus.RecurringGroup(recurringGroup)
                {
                    // The copy of the template keeps its shared fields. Only the identifier,
                    // verdict, timestamp and process values are set per measurement: IO for a
                    // pass, NIO otherwise.
                    QualityStatementIdent = pair.Key,
                    QualityStatement = pair.Value.IsPass
                        ? Plus.QualityStatement.IO
                        : Plus.QualityStatement.NIO,
                    DateTime = pair.Value.DateTime,
                    ProcessValues = new[]
                    {
                        new Plus.ProcessValue(processValue)
                        {
                            // Two decimals in the invariant culture, so the separator is always a
                            // period. For example, 1.5 becomes "1.50" and 0.456 becomes "0.46".
                            Value = pair.Value.ClosingSpeed.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)
                        }
                    }
                }
            ).ToArray();
            // Plus.Send formats the telegram and hands it to Integra. This method does not wait
            // for any reply.
            plus.Send(processQualityData);
        }

        /// <summary>
        /// The ProductionNumber argument reaches Plus as its eight-digit string through the
        /// implicit conversion.
        /// </summary>
        public System.Threading.Tasks.Task<Plus.AssemblyData> RequestAssemblyDataAsync(
            ProductionNumber productionNumber,
            string productionPoint,
            TimeSpan timeout)
            => plus.RequestAssemblyDataAsync(productionNumber, productionPoint, timeout);

        #region IDisposable Support
        /// <summary>
        /// Disposing Plus cancels any pending assembly-data request and disposes the Integra
        /// connection.
        /// </summary>
        public void Dispose()
        {
            plus.Dispose();
        }
        #endregion
    }
    /// <summary>
    /// The shared state is the Error value, which follows Integra's connection and transmission
    /// errors, and the pending AMDV request. That request is written by RequestAssemblyDataAsync
    /// and read by the EMDV branch of the user-data handler.
    /// </summary>
    public class Plus : IDisposable
    {
        /// <summary>
        /// MQDV tags outgoing quality telegrams and AMDV tags outgoing assembly-data requests. ENEV
        /// and EMDV are the incoming codes the constructor's handler accepts.
        /// </summary>
        static readonly Integra.DistributionCode mqdv = new Integra.DistributionCode("MQDV");
        static readonly Integra.DistributionCode enev = new Integra.DistributionCode("ENEV");
        static readonly Integra.DistributionCode amdv = new Integra.DistributionCode("AMDV");
        static readonly Integra.DistributionCode emdv = new Integra.DistributionCode("EMDV");
        readonly Integra integra;
        public delegate void ErrorOccurredHandler(string message);
        public event ErrorOccurredHandler ErrorOccurred;
        public delegate void ErrorChangedHandler();
        public event ErrorChangedHandler ErrorChanged;
        string error;
        public string Error
        {
            get { return error; }
            // ErrorChanged fires only when the value actually differs, so repeated identical
            // Integra errors raise no further events.
            private set
            {
                if (error != value)
                {
                    error = value;
                    ErrorChanged?.Invoke();
                }
            }
        }
        public delegate void LogHandler(object message);
        public event LogHandler Log;
        void OnLog(object source, object message)
        {
            // Only messages that originate in Plus get the "PLUS: " prefix. Messages relayed from
            // Integra are passed through unchanged.
            if (source == this)
            {
                message = $"PLUS: {message}";
            }
            if (Log != null) Log(message);
            else Console.WriteLine(message);
        }
        // Serializes AMDV request/response round-trips. One outstanding request at a time.
        readonly System.Threading.SemaphoreSlim amdvGate = new System.Threading.SemaphoreSlim(1, 1);
        // The pending AMDV request (production number + completion source), or null.
        PendingAmdvRequest pendingAmdvRequest;
        public enum QualityStatementType
        {
            SD = 0
        }
        public enum IDType
        {
            PNR = 0
        }
        public enum QualityStatementIdent
        {
            DCE_1L = 0,
            DCE_1R = 1,
            DCE_2L = 2,
            DCE_2R = 3
        }
        public enum QualityStatement
        {
            IO = 0,
            NIO = 1
        }
        public enum FaultCodeSystem
        {
            None = 0
        }
        public enum QualityStatementStatus
        {
            None = 0
        }
        public enum ProcessIdent
        {
            TA = 0
        }
        public Plus()
        {
            // Every incoming user-data message is dispatched on its distribution code. ENEV and
            // EMDV are parsed. Any other code is answered with UnrecognizedDistributionCode.
            integra = new Integra(new Integra.UserDataHandler((code, data) =>
            {
                if (enev.Equals(code))
                {
                    var encoding = System.Text.Encoding.ASCII;
                    try
                    {
                        using (var reader = data.ReadText(encoding))
                        {
                            // Reads each two-letter tag and then its fixed-width field, in order.
                            // Any exception thrown while reading falls through to the catch below.
                            reader.Read("FP");
                            reader.Read(6, out string productionPoint);
                            reader.Read("IT");
                            reader.Read(12, out string idType);
                            reader.Read("IW");
                            reader.Read(48, out string idValue);
                            reader.Read("FC");
                            reader.Read(4, out string faultCode);
                            reader.Read("FM");
                            reader.Read(80, out string faultMessage);
                            string received = $"Received {enev} message: " +
                                "{ Production Point = \"" + productionPoint.Trim() +
                                "\", ID Type = \"" + idType.Trim() +
                                "\", ID Value = \"" + idValue.Trim() +
                                "\", Error Code = \"" + faultCode.Trim() +
                                "\", Error Message = \"" + faultMessage.Trim() + "\" }";
                            ErrorOccurred?.Invoke(received);
                            OnLog(this, received);
                        }
                    }
                    catch (Exception exception)
                    {
                        // The raw text and a hyphen-separated hex dump (for example "46-50") are
                        // both included, so that unprintable bytes still show up in the error.
                        string text = encoding.GetString(data);
                        string description = BitConverter.ToString(data);
                        string error = $"Failed to parse {enev} message \"{text}\" [{description}]: {exception.Message}.";
                        ErrorOccurred?.Invoke(error);
                        OnLog(this, error);
                    }
                    // Ok is returned whether or not parsing succeeded.
                    return Integra.UserDataResponse.Ok;
                }

                if (emdv.Equals(code))
                {
                    var encoding = System.Text.Encoding.ASCII;
                    try
                    {
                        using (var reader = data.ReadText(encoding))
                        {
                            // Header (FP/IT/IW) echoes the request.
                            reader.Read("FP");
                            reader.Read(6, out string productionPoint);
                            reader.Read("IT");
                            reader.Read(12, out string idType);
                            reader.Read("IW");
                            reader.Read(48, out string producedIdValue);

                            // Three more IT/IW pairs follow the header. They are read only to
                            // advance the reader and are discarded.
                            reader.Read("IT");
                            reader.Read(12, out _);
                            reader.Read("IW");
                            reader.Read(48, out _);
                            reader.Read("IT");
                            reader.Read(12, out _);
                            reader.Read("IW");
                            reader.Read(48, out _);

                            // Of these fields, only B0 (the declared TP length) and TP itself are
                            // kept. The others are read past.
                            reader.Read("BM");
                            reader.Read(12, out _);
                            reader.Read("TK");
                            reader.Read(10, out _);
                            reader.Read("B0");
                            reader.Read(2, out string tmuLength);   // header, expected "25"
                            reader.Read("TP");
                            reader.Read(25, out string tmu);
                            reader.Read("DA");
                            reader.Read(10, out _);
                            reader.Read("ZT");
                            reader.Read(8, out _);

                            // A mismatch is only logged. Parsing goes on with the 25 characters
                            // already read.
                            if (tmuLength.Trim() != "25")
                            {
                                OnLog(this, $"{emdv}: B0 length header was \"{tmuLength.Trim()}\", expected \"25\" — TP field may be mis-parsed.");
                            }

                            // TP flag positions (0-based): [0]=V167, [1]=C167, [2]=X167, [3]=soft-close.
                            string modelId = null;
                            bool? softClose = null;
                            if (tmu.Length >= 4)
                            {
                                bool isV167 = tmu[0] == '1';
                                bool isC167 = tmu[1] == '1';
                                bool isX167 = tmu[2] == '1';
                                softClose = tmu[3] == '1';
                                // When several model bits are set, the first one wins in the order
                                // V167, C167, X167. For example, "0110" gives C167 with soft-close
                                // false, and "1001" gives V167 with soft-close true.
                                modelId = isV167 ? "V167" : isC167 ? "C167" : isX167 ? "X167" : null;
                                if (modelId == null)
                                {
                                    OnLog(this, $"{emdv}: none of the known model bits (V167/C167/X167) were set in TP=\"{tmu}\" — model is unrecognized, NOT the same as soft-close.");
                                }
                            }
                            else
                            {
                                OnLog(this, $"{emdv}: TP field shorter than expected 4 flag chars: \"{tmu}\".");
                            }

                            // AssemblyData is built even when modelId or softClose is null, so the
                            // caller still receives the raw TP text.
                            var assemblyData = new AssemblyData(modelId, softClose, tmu);
                            // Reading the field once into a local variable keeps the checks below
                            // working even if the requester clears it in the meantime.
                            var pending = pendingAmdvRequest;
                            if (pending == null)
                            {
                                OnLog(this, $"{emdv}: received response but no AMDV request is currently pending — ignoring.");
                            }
                            else if (!string.Equals(producedIdValue.Trim(), pending.ProductionNumber, StringComparison.Ordinal))
                            {
                                OnLog(this, $"{emdv}: echoed production number \"{producedIdValue.Trim()}\" does not match pending request \"{pending.ProductionNumber}\" — ignoring (stray/late response).");
                            }
                            else
                            {
                                // TrySet tolerates a task that has already timed out or been
                                // cancelled. The requester's continuation may run on this thread,
                                // because the completion source was created without options.
                                pending.Tcs.TrySetResult(assemblyData);
                            }

                            string received = $"Received {emdv} message. ModelId={modelId ?? "null"}, SoftClose={softClose?.ToString() ?? "null"}, TP=\"{tmu}\".";
                            OnLog(this, received);
                        }
                    }
                    catch (Exception exception)
                    {
                        string error = $"Failed to parse {emdv} message: {exception.Message}.";
                        // A parse failure faults whatever request is pending, even when the
                        // unreadable message was not its reply.
                        pendingAmdvRequest?.Tcs.TrySetException(exception);
                        ErrorOccurred?.Invoke(error);
                        OnLog(this, error);
                    }
                    return Integra.UserDataResponse.Ok;
                }
                
                return Integra.UserDataResponse.UnrecognizedDistributionCode;
            }), 5002);
            // Connection and transmission errors feed the persistent Error value, with the
            // transmission error taking precedence. Every other kind is forwarded once as an
            // ErrorOccurred message.
            integra.ErrorChanged += (kind, message) => {
                if (kind == Integra.ErrorKind.Connection || kind == Integra.ErrorKind.Transmission)
                {
                    Error = integra[Integra.ErrorKind.Transmission] ?? integra[Integra.ErrorKind.Connection];
                }
                else
                {
                    ErrorOccurred?.Invoke(message);
                }
            };
            integra.Log += (message) => {
                OnLog(integra, message);
            };
        }
        /// <summary>
        /// Copying the struct copies its fields. The copy constructor also clones the group array,
        /// but the groups' inner ProcessValues arrays are still shared with the source.
        /// </summary>
        public struct ProcessQualityData
        {
            public uint ProductionPoint;
            public IDType IDType;
            public string IDValue;
            public bool LastTelegram;
            public uint TelegramNumber;
            public QualityStatementType QualityStatementType;
            public RecurringGroup[] RecurringGroups;
            public ProcessQualityData(in ProcessQualityData that)
            {
                this = that;
                RecurringGroups = (RecurringGroup[])RecurringGroups?.Clone();
            }
        }
        public struct RecurringGroup
        {
            public QualityStatementIdent QualityStatementIdent;
            public QualityStatement QualityStatement;
            public FaultCodeSystem FaultCodeSystem;
            public QualityStatementStatus QualityStatementStatus;
            public string UserId;
            public DateTime DateTime;
            public ProcessValue[] ProcessValues;
            /// <summary>
            /// Cloning the ProcessValues array is enough for a full copy, because its elements are
            /// structs holding only an enum and an immutable string.
            /// </summary>
            public RecurringGroup(in RecurringGroup that)
            {
                this = that;
                ProcessValues = (ProcessValue[])ProcessValues?.Clone();
            }
        }
        public struct ProcessValue
        {
            public ProcessIdent Ident;
            public string Value;
            public ProcessValue(in ProcessValue that)
            {
                this = that;
            }
        }

        /// <summary>
        /// Every group and its ProcessValues must be non-null, because the capacity calculation and
        /// both loops dereference them.
        /// </summary>
        public void Send(ProcessQualityData data)
        {
            // Capacity is the sum of tag and field widths: 95 for the header, 78 per group and 18
            // per process value. For example, four groups with one value each need 95 + 312 + 72 =
            // 479 characters.
            int capacity = 95 + 78 * data.RecurringGroups.Length + 18 * data.RecurringGroups.Sum(group => group.ProcessValues.Length);
            var encoding = System.Text.Encoding.ASCII;
            // The maximum capacity of 2000 makes Append throw ArgumentOutOfRangeException if a
            // telegram grows beyond that.
            var builder = new System.Text.StringBuilder(capacity, 2000);
            builder.Append("ISR");
            builder.Append(mqdv.GetText());
            builder.Append("FP"); builder.Append(data.ProductionPoint.ToString("D6"));
            builder.Append("IT"); builder.AppendLeftJustify(data.IDType.ToString(), 12);
            builder.Append("IW"); builder.AppendLeftJustify(data.IDValue, 48);
            // TL carries "J " for the last telegram and "N " otherwise. The trailing space fills
            // the two-character field.
            builder.Append("TL"); builder.Append(data.LastTelegram ? "J " : "N ");
            builder.Append("TN"); builder.Append(data.TelegramNumber.ToString("D2"));
            builder.Append("AA"); builder.AppendLeftJustify(data.QualityStatementType.ToString(), 2);
            builder.Append("AW"); builder.Append(data.RecurringGroups.Length.ToString("D2"));
            foreach (var group in data.RecurringGroups)
            {
                builder.Append("QI"); builder.AppendLeftJustify(group.QualityStatementIdent.ToString(), 24);
                builder.Append("QA"); builder.AppendLeftJustify(group.QualityStatement.ToString(), 4);
                builder.Append("FE"); builder.Append(((int)group.FaultCodeSystem).ToString("D4"));
                builder.Append("QS"); builder.Append(((int)group.QualityStatementStatus).ToString("D2"));
                builder.Append("US"); builder.AppendLeftJustify(group.UserId, 8);
                // Date and time are formatted in the invariant culture, so the field widths stay
                // at 10 and 8 characters in any locale.
                builder.Append("DA"); builder.Append(group.DateTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                builder.Append("ZT"); builder.Append(group.DateTime.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                builder.Append("AP"); builder.Append(group.ProcessValues.Length.ToString("D2"));
                foreach (var value in group.ProcessValues)
                {
                    builder.Append("PI"); builder.AppendLeftJustify(value.Ident.ToString(), 2);
                    builder.Append("PW"); builder.AppendLeftJustify(value.Value, 12);
                }
            }
            // The three prefix letters are passed as separate characters. The body starts at index
            // 7, after the prefix and the distribution-code text, which assumes GetText appended
            // four characters.
            integra.Send(builder[0], builder[1], builder[2], mqdv, encoding.GetBytes(builder.ToString(7, builder.Length - 7)));
        }

        /// <summary>
        /// Parsed assembly data from a PLUS AMDV response.
        /// </summary>
        public readonly struct AssemblyData
        {
            public readonly string ModelId;
            public readonly bool? SoftClose;
            /// <summary>
            /// Keeps the full TP text so that callers can read flags beyond the four interpreted
            /// here.
            /// </summary>
            public readonly string RawTmu;

            public AssemblyData(string modelId, bool? softClose, string rawTmu)
            {
                ModelId = modelId;
                SoftClose = softClose;
                RawTmu = rawTmu;
            }
        }

        /// <summary>
        /// Pairs the trimmed production number that a reply must echo with the completion source
        /// that the reply resolves.
        /// </summary>
        sealed class PendingAmdvRequest
        {
            public string ProductionNumber { get; }
            public System.Threading.Tasks.TaskCompletionSource<AssemblyData> Tcs { get; }

            public PendingAmdvRequest(string productionNumber, System.Threading.Tasks.TaskCompletionSource<AssemblyData> tcs)
            {
                ProductionNumber = productionNumber;
                Tcs = tcs;
            }
        }

        /// <summary>
        /// Queries PLUS for assembly data via AMDV. Serialized: at most one
        /// outstanding request.
        /// </summary>
        public async System.Threading.Tasks.Task<AssemblyData> RequestAssemblyDataAsync(
            string productionNumber,
            string productionPoint,
            TimeSpan timeout)
        {
            // The gate is held until the reply, a timeout or a failure, so a second caller waits
            // here and never overwrites pendingAmdvRequest.
            await amdvGate.WaitAsync();
            try
            {
                var tcs = new System.Threading.Tasks.TaskCompletionSource<AssemblyData>();
                string requested = (productionNumber ?? string.Empty).Trim();
                // The request is registered before sending, so a reply that arrives right after
                // Send already finds it.
                pendingAmdvRequest = new PendingAmdvRequest(requested, tcs);

                var encoding = System.Text.Encoding.ASCII;
                var builder = new System.Text.StringBuilder();
                // Shorter points are zero-padded on the left, e.g. "42" becomes "000042". PadLeft
                // never shortens, so anything over six characters is rejected below.
                string padded = (productionPoint ?? string.Empty).PadLeft(6, '0');
                if (padded.Length != 6)
                {
                    throw new ArgumentException(
                        $"productionPoint must be at most 6 characters, got \"{padded}\" ({padded.Length}).",
                        nameof(productionPoint));
                }
                builder.Append($"FP{padded}");
                builder.Append("IT"); builder.AppendLeftJustify("PNR", 12);
                // The IW field is sent untrimmed, while the match against the reply uses the
                // trimmed value stored above.
                builder.Append("IW"); builder.AppendLeftJustify(productionNumber, 48);
                builder.Append("DA" + DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                builder.Append("ZT" + DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                // Sent with the letters N, S and R as the prefix, unlike the ISR prefix used for
                // MQDV telegrams.
                integra.Send('N', 'S', 'R', amdv, encoding.GetBytes(builder.ToString()));

                // When the timeout elapses, the registration faults the task with TimeoutException
                // unless a reply, parse error or cancellation has already completed it.
                using (var cts = new System.Threading.CancellationTokenSource(timeout))
                using (var registration = cts.Token.Register(() =>
                    tcs.TrySetException(new TimeoutException("Timed out waiting for EMDV response."))))
                {
                    try
                    {
                        // Whatever the task ends with is surfaced to the caller: AssemblyData, a
                        // TimeoutException, a parse exception, or cancellation on Dispose.
                        return await tcs.Task;
                    }
                    finally
                    {
                        // Clear the pending request only if it is still ours.
                        if (ReferenceEquals(pendingAmdvRequest?.Tcs, tcs))
                        {
                            // The reference check keeps this from clearing a newer request that
                            // another caller may have registered.
                            pendingAmdvRequest = null;
                        }
                    }
                }
            }
            finally
            {
                // Released in the outer finally so that the next queued request can proceed even
                // after an exception.
                amdvGate.Release();
            }
        }

        #region IDisposable Support
        public void Dispose()
        {
            // Cancelling makes a caller awaiting RequestAssemblyDataAsync receive a cancellation
            // instead of waiting for the timeout.
            pendingAmdvRequest?.Tcs.TrySetCanceled();
            pendingAmdvRequest = null;
            // Integra is disposed last, after the pending request has been cleared.
            integra.Dispose();
        }
        #endregion
    }
}
