/*
 * Listens for MFTV messages through an Integra instance built for the given address and port,
 * reads their fixed-width ASCII fields, answers each with an EFTV message and passes the vehicle
 * to VehicleReported. Parse and callback failures are raised through ErrorOccurred with IsChange
 * false and logged, while Integra's own error changes arrive with IsChange true. Log text goes to
 * ConsoleWriteLine subscribers, or to the console when there are none.
 */
using System;
using System.Net;
using System.Text;
using CalvoMex.Extensions;

namespace DRANERO
{
	public class ControlStation : IDisposable
	{
		public class ErrorEventArgs : EventArgs
		{
			public bool IsChange;

			public string Message;

			public ErrorEventArgs(bool isChange, string message)
			{
				this.IsChange = isChange;
				this.Message = message;
			}
		}

		private readonly Integra integra;
		private readonly Bradeto.CheckpointNumber checkpoint;

		public event EventHandler<ErrorEventArgs> ErrorOccurred;

		public Action<string, DateTime, string> VehicleReported;

		public event Action<object> ConsoleWriteLine;

		private void OnLog(object message)
		{
			// Copying the delegate to a local means an unsubscribe between the null check and the
			// call cannot leave it null.
			var handler = this.ConsoleWriteLine;

			if (handler != null)
			{
				handler(message);
				return;
			}

			Console.WriteLine(message);
		}

		public ControlStation(Bradeto.CheckpointNumber checkpoint, IPAddress address, int port)
		{
			if (checkpoint == null)
				throw new ArgumentNullException(nameof(checkpoint));

			this.checkpoint = checkpoint;

			// Every MFTV message is acknowledged with Ok, even when parsing fails; any other
			// distribution code is rejected.
			integra = new Integra((code, data) =>
			{
				if (mftv.Equals(code))
				{
					string idType = null;
					string buildNumber = null;
					string reportedCheckpoint = null;
					var configuredCheckpoint = (string)this.checkpoint;
					// Stays as the fallback timestamp when the message's date and time cannot be
					// parsed.
					DateTime dateTime = DateTime.Now;

					try
					{
						var encoding = Encoding.ASCII;

						using (var reader = data.ReadText(encoding))
						{
							// Fields follow their tags at fixed widths: six characters of
							// checkpoint, twelve of id type, forty-eight of build number, ten of
							// date and eight of time.
							reader.Read("FP");
							reader.Read(6, out reportedCheckpoint);
							reportedCheckpoint = reportedCheckpoint.Trim();
							reader.Read("IT");
							reader.Read(12, out idType);
							idType = idType.Trim();
							reader.Read("IW");
							reader.Read(48, out buildNumber);
							buildNumber = buildNumber.Trim();
							reader.Read("DA");
							reader.Read(10, out string date);
							reader.Read("ZT");
							reader.Read(8, out string time);

							if (DateTime.TryParse($"{date.Trim()} {time.Trim()}", out var parsed))
							{
								dateTime = parsed;
							}
						}

						// A mismatch is only logged; the reply and the callback both use the
						// configured checkpoint.
						if (reportedCheckpoint != configuredCheckpoint)
						{
							OnLog($"MFTV production point \"{reportedCheckpoint}\" differs from configured \"{configuredCheckpoint}\"; using configured value.");
						}

						OnLog($"Received MFTV: vehicle {buildNumber} reported at {dateTime}.");
					}
					catch (Exception ex)
					{
						var message = $"Failed to parse MFTV message: {ex.Message}.";
						ErrorOccurred?.Invoke(this, new ErrorEventArgs(isChange: false, message: message));
						OnLog(message);
					}

					// Sent even after a parse failure, in which case any field not yet read is
					// still null and goes out as empty text.
					SendEftv(idType, buildNumber, dateTime);

					try
					{
						// Null only when parsing stopped before the build number was read, so no
						// vehicle is reported then.
						if (buildNumber != null)
						{
							VehicleReported?.Invoke(buildNumber, dateTime, configuredCheckpoint);
						}
					}
					catch (Exception ex)
					{
						var message = $"VehicleReported handler threw an exception: {ex.Message}.";
						ErrorOccurred?.Invoke(this, new ErrorEventArgs(isChange: false, message: message));
						OnLog(message);
					}

					return Integra.UserDataResponse.Ok;
				}
				else
				{
					return Integra.UserDataResponse.UnrecognizedDistributionCode;
				}
			}, address, port);

			integra.Log += message =>
			{
				OnLog(message);
			};

			integra.ErrorChanged += (kind, message) =>
			{
				ErrorOccurred?.Invoke(this, new ErrorEventArgs(isChange: true, message: message));
			};
		}

		private static readonly Integra.DistributionCode mftv = new Integra.DistributionCode("MFTV");
		private static readonly Integra.DistributionCode eftv = new Integra.DistributionCode("EFTV");

		private void SendEftv(string idType, string buildNumber, DateTime dateTime)
		{
			var encoding = Encoding.ASCII;
			var builder = new StringBuilder();
			builder.Append("FP");
			// The checkpoint's integer value is zero-padded to six digits, so 42 becomes "000042",
			// matching the width read from MFTV.
			builder.Append(((int)checkpoint).ToString("D6"));
			builder.Append("IT");
			builder.AppendLeftJustify(idType ?? "", 12);
			builder.Append("IW");
			builder.AppendLeftJustify(buildNumber ?? "", 48);
			builder.Append("DA");
			// Invariant culture keeps the date at ten characters and the time at eight, the same
			// widths MFTV parsing expects.
			builder.Append(dateTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
			builder.Append("ZT");
			builder.Append(dateTime.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

			integra.Send('A', 'R', 'S', eftv, encoding.GetBytes(builder.ToString()));
			OnLog($"Sent EFTV confirmation for vehicle {buildNumber}.");
		}

		public void Dispose()
		{
			integra.Dispose();
		}
	}
}
