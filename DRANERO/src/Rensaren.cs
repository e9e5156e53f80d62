/*
 * Keeps a TCP link to a PLC peer, either by dialing out or by listening on a port, and exchanges
 * tag values with it as length-prefixed ASCII frames. For each connection, KeepAlive runs three
 * tasks. Reading parses incoming tag writes and Heartbeat emits a periodic sentinel; both post to
 * the events channel. Writing is that channel's single reader: it also receives results from
 * SendResult, updates the tag dictionary and sends tag frames. PpState edges turn into Start or
 * Abandon requests, which callers poll with TryGetRequest after RequestReceived fires. Dispose
 * completes both channels and cancels, which ends every loop.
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

namespace DRANERO
{
	public class Rensaren : IDisposable
	{
		/// <summary>
		/// Written by Reading, Heartbeat, SendResult and the delayed Start in writeStart, and read
		/// only by the Writing loop, so events are handled one at a time in arrival order.
		/// </summary>
		private readonly Channel<object> events;
		/// <summary>
		/// Holds at most one request, and a newer write drops the unread one, so a consumer that
		/// polls late sees only the latest Start or Abandon.
		/// </summary>
		private readonly Channel<Request> requests;
		private readonly CancellationTokenSource cancellation;
		/// <summary>
		/// Only the Writing loop touches this dictionary. The runtime type of each value (string,
		/// double, int, bool) picks its wire encoding in writeTag, so storing a different type for
		/// a tag changes how it is sent.
		/// </summary>
		private readonly Dictionary<Tag, object> tags;
		/// <summary>
		/// Sentinel event that Writing recognises by reference equality, not by type.
		/// </summary>
		private static readonly object heartbeat = new object();

		public event EventHandler<EventArgs> RequestReceived;
		public event Action<object> ConsoleWriteLine;

		private Rensaren()
		{
			this.cancellation = new CancellationTokenSource();
			this.requests = Channel.CreateBounded<Request>(new BoundedChannelOptions(1)
			{
				SingleWriter = true,
				FullMode = BoundedChannelFullMode.DropOldest
			});
			this.events = Channel.CreateUnbounded<object>(new UnboundedChannelOptions()
			{
				SingleReader = true
			});
			// These initial values are also what each new connection sends first, because Writing
			// emits every key on start.
			this.tags = new Dictionary<Tag, object>()
			{
				{ Tag.PlcHeartBeat, false },
				{ Tag.PpHeartBeat, false },
				{ Tag.PpSerialNumber, string.Empty },
				{ Tag.PpPartNumber, string.Empty },
				{ Tag.PpPset, string.Empty },
				{ Tag.PpRequestID, string.Empty },
				{ Tag.PpState, false },
				{ Tag.PlcOverallResult, 0 },
				{ Tag.PlcComplete, false },
				{ Tag.PlcCategory, string.Empty },
				{ Tag.PlcName, string.Empty },
				{ Tag.PlcLSL, 0.0 },
				{ Tag.PlcUSL, 0.0 },
				{ Tag.PlcValue, 0.0 },
				{ Tag.PlcUnit, string.Empty },
				{ Tag.PlcStatus, 0 },
				{ Tag.Error, string.Empty }
			};
		}
		public Rensaren(IPEndPoint endPoint) : this(endPoint.Address, endPoint.Port) { }
		/// <summary>
		/// Client mode: KeepAlive calls this factory again after every dropped connection, and the
		/// factory keeps retrying until a connect succeeds or cancellation is requested.
		/// </summary>
		public Rensaren(IPAddress address, int port) : this()
		{
			Task.Run(() =>
			{
				return KeepAlive(async () =>
				{
					while (true)
					{
						var tcp = new TcpClient();
						try
						{
							var wait = TimeSpan.FromSeconds(30);
							var delay = Task.Delay(wait, this.cancellation.Token);
							var connect = tcp.ConnectAsync(address, port);
							// WhenAny yields whichever task finished first, and the second await
							// rethrows a failed connect or a cancelled delay. If the 30 s delay
							// wins uncancelled, Connected is false, so the socket is closed and a
							// new attempt starts.
							await await Task.WhenAny(connect, delay);
							if (tcp.Connected)
							{
								return tcp;
							}
							this.Log($"Rensaren TCP establishment has exceeded {wait} timeout. Retrying...");
							tcp.Close();
						}
						catch
						{
							tcp.Close();
							throw;
						}
						this.cancellation.Token.ThrowIfCancellationRequested();
					}
				});
			});
		}
		/// <summary>
		/// Server mode: each accepted client is served fully before the next accept, so only one
		/// peer is handled at a time.
		/// </summary>
		public Rensaren(int port) : this()
		{
			Task.Run(async () =>
			{
				while (!this.cancellation.IsCancellationRequested)
				{
					var tcp = TcpListener.Create(port);
					try
					{
						tcp.Start(backlog: 0);
						this.Log($"{nameof(Rensaren)} listening for connections on port {port}...");
						// Execution target will reliably cancel, but compiler can't know that.
						// ReSharper disable once AccessToDisposedClosure
						using (this.cancellation.Token.Register(tcp.Stop))
						{
							// The token registration stops the listener on cancellation, which
							// makes a pending accept throw. The first catch filter turns that
							// throw into a clean exit.
							await KeepAlive(() => tcp.AcceptTcpClientAsync());
						}
					}
					catch (Exception) when (this.cancellation.IsCancellationRequested)
					{
						break;
					}
					catch (Exception ex)
					{
						this.Log($"{nameof(Rensaren)} listening failed: {ex}");
						// A port that cannot be listened on is tried again after a pause, not in a busy loop.
						try
						{
							await Task.Delay(TimeSpan.FromSeconds(5), this.cancellation.Token);
						}
						catch (OperationCanceledException)
						{
							break;
						}
					}
					finally
					{
						// Runs on every path, so a failed listener is released before the 5 s
						// retry pause.
						tcp.Stop();
					}
				}
			}, this.cancellation.Token);
		}

		/// <summary>
		/// Non-blocking: returns false when nothing is pending.
		/// </summary>
		public bool TryGetRequest(out Request request)
		{
			return this.requests.Reader.TryRead(out request);
		}
		/// <summary>
		/// After Dispose has completed the channel, TryWrite returns false and the result is
		/// discarded.
		/// </summary>
		public void SendResult(Result result)
		{
			this.events.Writer.TryWrite(result);
		}

		/// <summary>
		/// Cancelling fires the registered Stop and Close callbacks, which unblock pending socket
		/// calls in the background tasks.
		/// </summary>
		public void Dispose()
		{
			this.requests.Writer.TryComplete();
			this.events.Writer.TryComplete();
			this.cancellation.Cancel();
			this.cancellation.Dispose();
		}

		private async Task KeepAlive(Func<Task<TcpClient>> clientFactory)
		{
			while (!this.cancellation.IsCancellationRequested)
			{
				try
				{
					using (var client = await clientFactory())
					{
						this.Log($"Rensaren established connection: {{ " +
							$"Local = {client.Client.LocalEndPoint}, " +
							$"Remote = {client.Client.RemoteEndPoint} }}");
						// Execution target will reliably cancel, but compiler can't know that.
						// ReSharper disable once AccessToDisposedClosure
						using (this.cancellation.Token.Register(client.Close))
						using (var clientCancellation = CancellationTokenSource.CreateLinkedTokenSource(this.cancellation.Token))
						{
							var stream = client.GetStream();
							var reading = this.Reading(stream, clientCancellation.Token);
							var writing = this.Writing(stream, clientCancellation.Token);
							var heartbeat = this.Heartbeat(clientCancellation.Token);
							// The first of the three tasks to finish ends the connection.
							// Cancelling the linked token and closing the client unblocks the
							// others, since Reading may be stuck inside ReadChar, which does not
							// observe the token. WhenAll then surfaces their exceptions to the
							// catch blocks below.
							await Task.WhenAny(reading, writing, heartbeat);
							clientCancellation.Cancel();
							client.Close();
							await Task.WhenAll(reading, writing, heartbeat);
						}
					}
				}
				catch (OperationCanceledException) when (this.cancellation.IsCancellationRequested)
				{
					break;
				}
				catch (Exception ex) when (!this.cancellation.IsCancellationRequested)
				{
					// Socket and IO failures are logged by message only; anything else gets a full
					// stack trace. The outer loop then asks the factory for a new client.
					this.Log($"Rensaren communication failed: " +
						$"{(ex is SocketException || ex is IOException ? ex.Message : ex.ToString())}");
				}
			}
		}
		/// <summary>
		/// Every 10 s the sentinel is posted, and Writing toggles PlcHeartBeat in response, so the
		/// PLC sees the bit flip while the link is alive.
		/// </summary>
		private Task Heartbeat(CancellationToken cancellationToken)
		{
			return Task.Run(async () =>
			{
				try
				{
					while (!cancellationToken.IsCancellationRequested)
					{
						await this.events.Writer.WriteAsync(heartbeat);
						await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken);
					}
				}
				catch when (cancellationToken.IsCancellationRequested) { }
			});
		}
		/// <summary>
		/// A frame is an Int16 length followed by "Name:value". A negative length means the text
		/// runs up to a '\0' terminator; otherwise exactly that many chars follow. Frames with no
		/// ':' or an unknown tag name leave message null and are skipped.
		/// </summary>
		private Task Reading(NetworkStream stream, CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				try
				{
					using (var reader = new BinaryReader(stream, Encoding.ASCII, leaveOpen: true))
					{
						var stack = new Stack<char>();
						while (!cancellationToken.IsCancellationRequested)
						{
							object message = null;
							// Pushes chars until the terminator arrives. Reverse restores arrival
							// order, and Take drops the terminator. For the bytes 'A','b','\0',
							// the stack enumerates \0,b,A; reversed that is A,b,\0, and taking 2
							// gives "Ab".
							char[] read(char terminator)
							{
								try
								{
									do
									{
										stack.Push(reader.ReadChar());
									} while (stack.Peek() != terminator);
									return stack.Reverse().Take(stack.Count - 1).ToArray();
								}
								finally
								{
									stack.Clear();
								}
							}
							// BinaryReader always reads little-endian, so the peer must send the
							// low byte first.
							var length = reader.ReadInt16();
							if (length < 0)
							{
								var text = new string(read(terminator: '\0'));
								var index = text.IndexOf(':');
								if (index > -1 &&
									Enum.TryParse(text.Substring(0, index), out Tag tag))
								{
									// Skips the colon. For "PpPset:7", the colon sits at index 6,
									// the value starts at 7, and Value is "7".
									index++;
									message = new ForeignTagWrite<string>
									{
										Tag = tag,
										Value = text.Substring(index, text.Length - index)
									};
								}
							}
							else
							{
								var data = reader.ReadChars(length);
								var index = Array.IndexOf(data, ':');
								if (index > -1 &&
									Enum.TryParse(new string(data, 0, index), out Tag tag))
								{
									index++;
									// These two tags carry one raw byte after the colon: 1 means
									// true and any other value means false.
									if (tag == Tag.PpHeartBeat || tag == Tag.PpState)
									{
										message = new ForeignTagWrite<bool>
										{
											Tag = tag,
											Value = (byte)data[index] == 1
										};
									}
									else
									{
										message = new ForeignTagWrite<string>
										{
											Tag = tag,
											Value = new string(data, index, data.Length - index)
										};
									}
								}
							}
							if (message != null)
							{
								this.Log($"{nameof(Rensaren)} received message: ForeignTagWrite {message}");
								this.events.Writer.TryWrite(message);
							}
						}
					}
				}
				catch when (cancellationToken.IsCancellationRequested) { }
			}, this.cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}
		/// <summary>
		/// First sends a snapshot of every tag, then applies events strictly one after another on a
		/// dedicated thread, sending only the tags each event affects.
		/// </summary>
		private Task Writing(NetworkStream stream, CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				try
				{
					using (var writer = new BinaryWriter(stream, Encoding.ASCII, leaveOpen: true))
					{
						void writeTag(Tag tag)
						{
							if (this.tags.TryGetValue(tag, out var value) && value != null)
							{
								var name = Enum.GetName(typeof(Tag), tag);
								switch (value)
								{
									case string text:
										// The count covers name + ':' + text + '\0', hence +2;
										// "PpPset" with text "7" gives 6 + 1 + 2 = 9. Each char is
										// written as a single ASCII byte.
										writer.Write((Int16)(name.Length + text.Length + 2));
										WriteString(name, ':', writer);
										WriteString(text, '\0', writer);
										break;
									case double number:
										// Name plus ':' plus the raw value: 8 bytes for a double,
										// 4 for an int, 1 for a bool, all little-endian.
										writer.Write((Int16)(name.Length + 1 + 8));
										WriteString(name, ':', writer);
										writer.Write(number);
										break;
									case int number:
										writer.Write((Int16)(name.Length + 1 + 4));
										WriteString(name, ':', writer);
										writer.Write(number);
										break;
									case bool state:
										writer.Write((Int16)(name.Length + 1 + 1));
										WriteString(name, ':', writer);
										writer.Write(state);
										break;
								}
							}
						}
						// Sends the eight result tags in a fixed order. PlcComplete is left out so
						// callers can send it last.
						void writeCompletedTags()
						{
							writeTag(Tag.PlcOverallResult);
							writeTag(Tag.PlcCategory);
							writeTag(Tag.PlcName);
							writeTag(Tag.PlcLSL);
							writeTag(Tag.PlcUSL);
							writeTag(Tag.PlcValue);
							writeTag(Tag.PlcUnit);
							writeTag(Tag.PlcStatus);
						}
						// Posts the event after 1 s without stalling this loop. If PpState has
						// dropped by then, the Start case guard fails, no case matches, and the
						// event is ignored.
						void writeStart(object @event)
						{
							Task.Run(async () =>
							{
								await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
								this.events.Writer.TryWrite(@event);
							}, cancellationToken);
						}
						// Initialize tag state.
						foreach (var tag in this.tags.Keys)
						{
							writeTag(tag);
						}
						while (!cancellationToken.IsCancellationRequested)
						{
							// Blocking here is acceptable because the task runs as LongRunning on
							// its own thread. Cancellation surfaces as an exception caught by the
							// outer filter.
							var message = this.events.Reader.ReadAsync(cancellationToken).AsTask().GetAwaiter().GetResult();
							switch (message)
							{
								// Incoming string writes are only stored, not echoed back to the
								// peer.
								case ForeignTagWrite<string> text:
									this.tags[text.Tag] = text.Value;
									break;
								case ForeignTagWrite<int> int32:
									this.tags[int32.Tag] = int32.Value;
									break;
								case ForeignTagWrite<double> fp64:
									this.tags[fp64.Tag] = fp64.Value;
									break;
								case ForeignTagWrite<bool> state:
									// Acts only on a real PpState edge. A repeat of the stored
									// value just falls through to the store below, so duplicate
									// frames cause no extra Start or Abandon.
									if (state.Tag == Tag.PpState &&
										!state.Value.Equals(this.tags[Tag.PpState]))
									{
										if (state.Value)
										{
											// Reflect state change automatically.
											this.tags[Tag.PlcOverallResult] = 0;
											this.tags[Tag.PlcComplete] = false;
											this.tags[Tag.PlcCategory] = string.Empty;
											this.tags[Tag.PlcName] = string.Empty;
											this.tags[Tag.PlcUSL] = 0.0;
											this.tags[Tag.PlcLSL] = 0.0;
											this.tags[Tag.PlcValue] = 0.0;
											this.tags[Tag.PlcUnit] = string.Empty;
											this.tags[Tag.PlcStatus] = 0;
											writeCompletedTags();
											// Need to return immediately for timing purposes. Let this happen in parallel.
											writeStart(new Start()); // Apply a second's delay as buffer for transient changes to PpState: only sure way to prevent receiving duplicate Start messages.
										}
										else
										{
											// If already abandoned, the request channel removes the previous and replaces it with a new abandonment. Effectively, consumers automatically keep up with the latest state in the event of spurious conditions. No backlog.
											this.requests.Writer.TryWrite(new Abandon());
											// Raised on the Writing thread, so handlers that block
											// also delay tag traffic.
											this.RequestReceived?.Invoke(this, EventArgs.Empty);
										}
									}
									this.tags[state.Tag] = state.Value;
									break;
								// VIN and Cycle are read when the delayed Start is handled, so
								// they reflect the serial number and pset current at that moment.
								case Start start when this.tags[Tag.PpState] is bool start_state && start_state:
									start.VIN = $"{this.tags[Tag.PpSerialNumber]}";
									start.Cycle = $"{this.tags[Tag.PpPset]}";
									this.requests.Writer.TryWrite(start);
									this.RequestReceived?.Invoke(this, EventArgs.Empty);
									break;
								case var _ when message == heartbeat:
									// Flips the stored bit on each heartbeat: false, true, false,
									// and so on.
									this.tags[Tag.PlcHeartBeat] = !(bool)this.tags[Tag.PlcHeartBeat];
									writeTag(Tag.PlcHeartBeat);
									break;
								// Accepted only while a cycle is running (PpState true) and not
								// yet reported. OverallResult and Status use 2 for pass, 1 for
								// fail and 0 after a reset or error.
								case Completed completed when this.tags[Tag.PlcComplete] is bool complete && !complete
									&& this.tags[Tag.PpState] is bool state && state:
									this.tags[Tag.PlcOverallResult] = completed.IsPass ? 2 : 1;
									this.tags[Tag.PlcComplete] = false;
									this.tags[Tag.PlcCategory] = string.Empty;
									this.tags[Tag.PlcName] = completed.Type;
									this.tags[Tag.PlcValue] = completed.Value;
									this.tags[Tag.PlcUSL] = completed.UpperTolerance;
									this.tags[Tag.PlcLSL] = completed.LowerTolerance;
									this.tags[Tag.PlcUnit] = completed.Unit;
									this.tags[Tag.PlcStatus] = completed.IsPass ? 2 : 1;
									writeCompletedTags();
									// PlcComplete goes out as false first and becomes true only
									// after the one-second pause. The Sleep blocks this loop, so
									// other events wait meanwhile.
									writeTag(Tag.PlcComplete);
									writeTag(Tag.PpRequestID);
									// Wait for PLC to lower PpState.
									Thread.Sleep(TimeSpan.FromSeconds(1));
									this.tags[Tag.PlcComplete] = true;
									// Storing PpState false locally means that when the PLC lowers
									// PpState afterwards, the stored value already matches, so no
									// Abandon is produced for a finished cycle.
									this.tags[Tag.PpState] = false;
									writeTag(Tag.PpState);
									writeTag(Tag.PlcComplete);
									break;
								// A result outside a running cycle is reported through the Error
								// tag only, and the result tags keep their values.
								case Completed _:
									var exText = "DRANERO successfully completed an extraneous cycle. " +
										"Results ignored; tags not updated.";
									this.Log(exText);
									this.Log(message);
									this.tags[Tag.Error] = exText;
									writeTag(Tag.Error);
									break;
								// The message is always stored and sent. A non-blank message
								// during a running cycle also ends the cycle with result 0 and
								// PlcComplete true.
								case Error error:
									this.tags[Tag.Error] = error.Message;
									writeTag(Tag.Error);
									// Inform PLC of errors during run.
									if (!string.IsNullOrWhiteSpace(error.Message) &&
										this.tags[Tag.PlcComplete] is bool error_complete && !error_complete &&
										this.tags[Tag.PpState] is bool error_state && error_state)
									{
										this.tags[Tag.PlcOverallResult] = 0;
										this.tags[Tag.PlcStatus] = 0;
										this.tags[Tag.PlcComplete] = true;
										this.tags[Tag.PpState] = false;
										writeCompletedTags();
										writeTag(Tag.PpRequestID);
										writeTag(Tag.PpState);
										writeTag(Tag.PlcComplete);
									}
									break;
							}
						}
					}
				}
				catch when (cancellationToken.IsCancellationRequested) { }
			}, this.cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		/// <summary>
		/// Member names travel on the wire as text in both directions, so renaming a member changes
		/// the protocol.
		/// </summary>
		private enum Tag : byte
		{
			PlcHeartBeat,
			PpHeartBeat,
			PpSerialNumber,
			PpPartNumber,
			PpPset,
			PpRequestID,
			PpState,
			PlcOverallResult,
			PlcComplete,
			PlcCategory,
			PlcName,
			PlcLSL,
			PlcUSL,
			PlcValue,
			PlcUnit,
			PlcStatus,
			Error = byte.MaxValue
		}

		/// <summary>
		/// Writes each char and then the terminator, one byte per char under the writer's ASCII
		/// encoding.
		/// </summary>
		private static void WriteString(string value, char terminator, BinaryWriter writer)
		{
			foreach (char ch in value)
			{
				writer.Write(ch);
			}
			writer.Write(terminator);
		}

		/// <summary>
		/// A tag value written by the peer, queued on the events channel for Writing to apply.
		/// </summary>
		private class ForeignTagWrite<T>
		{
			public Tag Tag;
			public T Value;

			public override string ToString()
			{
				return $"{{ " +
					$"{nameof(Tag)}: {this.Tag}, " +
					$"{nameof(Value)}: {Value} }}";
			}
		}

		/// <summary>
		/// Items delivered through TryGetRequest.
		/// </summary>
		public abstract class Request { }
		public class Start : Request
		{
			/// <summary>
			/// Filled from PpSerialNumber and PpPset when the Start is handled.
			/// </summary>
			public string VIN;
			public string Cycle;

			public override string ToString()
			{
				return "{ " +
					$"VIN: {VIN}, " +
					$"Cycle: {Cycle} }}";
			}
		}
		public class Abandon : Request
		{
			public override string ToString()
			{
				return "{ Abandon }";
			}
		}
		/// <summary>
		/// Passed to SendResult and handled by the Error or Completed cases in Writing.
		/// </summary>
		public abstract class Result { }
		public class Error : Result
		{
			public string Message;

			public override string ToString()
			{
				return $"{{ Message: {Message} }}";
			}
		}
		public class Completed : Result
		{
			public string Type;
			public bool IsPass;
			public double Value;
			public double UpperTolerance;
			public double LowerTolerance;
			public string Unit;

			public override string ToString()
			{
				return $"{{ " +
					$"{nameof(this.Type)}: {this.Type}, " +
					$"{nameof(this.IsPass)}: {this.IsPass}, " +
					$"{nameof(this.Value)}: {this.Value}, " +
					$"{nameof(this.UpperTolerance)}: {this.UpperTolerance}, " +
					$"{nameof(this.LowerTolerance)}: {this.LowerTolerance}, " +
					$"{nameof(this.Unit)}: {this.Unit} }}";
			}
		}

		/// <summary>
		/// Sends output to ConsoleWriteLine when a handler is attached, and to the console
		/// otherwise.
		/// </summary>
		private void Log(object value)
		{
			if (this.ConsoleWriteLine == null)
			{
				Console.WriteLine(value);
			}
			else
			{
				this.ConsoleWriteLine.Invoke(value);
			}
		}
	}
}
