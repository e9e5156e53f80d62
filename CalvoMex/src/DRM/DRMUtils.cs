/*
 * Persists and reads licensing state. That state is a random device id, a software license pairing
 * a key id with key data, and tracing information, each encrypted with EzKey.Encrypt under the
 * vendor code and written to a file marked read-only, hidden and system. The device id, software
 * license and tracing files each have their own lock on EzKey, and hardware key memory reads and
 * writes share EzKey.HardwareKeyLock. A missing device id file is replaced by a fresh random id,
 * and a missing, empty or unparsable tracing file by a default TracingInformation. Most failures
 * are logged and returned as null or false, but device id file failures show a dialog and exit the
 * process.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using Aladdin.HASP;
using CalvoMex.Debugging;
using CalvoMex.Extensions;
using CalvoMex.UI.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvoMex.DRM
{
	/// <summary>
	/// Carries the feature id lists from before and after a license change; the constructor stores
	/// the given list references as they are.
	/// </summary>
	public class LicenseChangedEventArgs : EventArgs
	{
		public List<int> OldFeatures;
		public List<int> NewFeatures;

		public LicenseChangedEventArgs(List<int> oldFeatures, List<int> newFeatures)
		{
			OldFeatures = oldFeatures;
			NewFeatures = newFeatures;
		}
	}

	/// <summary>
	/// Serialized to JSON by EncryptSoftwareLicense and read back by ReadSoftwareLicenseFile;
	/// GetKeyDataFromKey returns Data only when KeyId equals the device id.
	/// </summary>
	public class SoftwareLicense
	{
		public int KeyId;
		public string Data;

		public SoftwareLicense() { }
		public SoftwareLicense(int _keyId) : this()
		{
			this.KeyId = _keyId;
		}
		/// <summary>
		/// The _deviceId argument is stored in KeyId.
		/// </summary>
		public SoftwareLicense(int _deviceId, string _data) : this(_deviceId)
		{
			Data = _data;
		}
		public SoftwareLicense(SoftwareLicense _anotherSoftwareLicense) : this(_anotherSoftwareLicense.KeyId, _anotherSoftwareLicense.Data) { }
		/// <summary>
		/// Data holds the text form of the V2CData, not the object.
		/// </summary>
		public SoftwareLicense(int _deviceId, V2CData _V2CData) : this(_deviceId, _V2CData.ToString())
		{

		}
	}

	public class DRM_Utils
	{
		#region Encryption Stuff
		/// <summary>
		/// Wraps the key id and the text of the key data into a SoftwareLicense, then
		/// JSON-serializes and encrypts it.
		/// </summary>
		public static string GetEncryptedSoftwareLicense(int _keyId, EzKeyData data)
		{
			SoftwareLicense percentileLevel = new SoftwareLicense() { KeyId = _keyId, Data = data.ToString() };
			return EncryptSoftwareLicense(percentileLevel);
		}

		public static string EncryptKeyData(EzKeyData _keyData)
		{
			return GetEncryptedString(_keyData.ToString());
		}

		public static string EncryptSoftwareLicense(SoftwareLicense _license)
		{
			return GetEncryptedString(JsonConvert.SerializeObject(_license));
		}

		public static string EncryptTracingInfo(TracingInformation _tmpTracingInfo)
		{
			return GetEncryptedString(JsonConvert.SerializeObject(_tmpTracingInfo));
		}

		/// <summary>
		/// Every encryption in this class goes through here, so all files and exports share the
		/// vendor code as key.
		/// </summary>
		public static string GetEncryptedString(string _notEncryptedString)
		{
			return EzKey.Encrypt(_notEncryptedString, EzKey.EzVendorcode);
		}

		public static bool ExportKeyDataToFile(EzKeyData _keyData)
		{
			// UTC year followed by zero-padded month, day, hour and minute; for example month 3,
			// day 7, 9:05 gives YYYY0307_0905, which makes exports on different minutes get
			// distinct default names.
			string text = DateTime.UtcNow.Year.ToString() + DateTime.UtcNow.Month.ToString("00") + DateTime.UtcNow.Day.ToString("00") + "_" + DateTime.UtcNow.Hour.ToString("00") + DateTime.UtcNow.Minute.ToString("00");
			string savePath = CalvoMex.Properties.Settings.Default.UserSavePath;
			try
			{
				// Falls back to the C2V path when the remembered folder is gone or checking it
				// throws.
				if (!Directory.Exists(savePath))
				{
					savePath = CalvoMex.Data.Settings.CalvoMexC2VPath;
				}
			}
			catch (Exception)
			{
				savePath = CalvoMex.Data.Settings.CalvoMexC2VPath;
			}
			SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				InitialDirectory = savePath,
				FileName = "EZLID_" + _keyData.KeyId_string() + "_" + text + ".v2c",
				Filter = "(*.v2c)|*.v2c"
			};
			bool flag = false;
			string text2;
			try
			{
				if (saveFileDialog.ShowDialog().GetValueOrDefault())
				{
					// Unlike the software license file, the export is the EzKeyHeader prefix plus
					// the key data text, encrypted, with no JSON wrapper.
					text2 = GetEncryptedString(EzKey.EzKeyHeader + _keyData.ToString());
					File.WriteAllText(saveFileDialog.FileName, text2);
					EZMDialogView.Show("Saving license succesful.", "License Burner", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
					flag = true;
				}
				else
				{
					flag = false;
				}
			}
			catch
			{
				EZMDialogView.Show("An error occured while trying to save license.", "License Burner", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
				flag = false;
			}
			// Runs after both save and cancel; the dialog file's directory becomes the next
			// starting folder whenever it differs from savePath, and a folder that does not exist
			// on a later call falls back to the C2V path.
			text2 = Path.GetDirectoryName(saveFileDialog.FileName);
			if (savePath != text2)
			{
				CalvoMex.Properties.Settings.Default.UserSavePath = text2;
				CalvoMex.Properties.Settings.Default.Save();
			}
			return flag;
		}

		public static bool WriteSoftwareLicense(int _keyId, EzKeyData data)
		{
			return WriteSoftwareLicense(GetEncryptedSoftwareLicense(_keyId, data));
		}

		public static bool WriteSoftwareLicense(SoftwareLicense _license)
		{
			return WriteSoftwareLicense(EncryptSoftwareLicense(_license));
		}

		public static bool WriteSoftwareLicense(string _encryptedLicense)
		{
			bool flag;
			lock (EzKey.SoftwareLicenseFileLock)
			{
				// Taking SoftwareLicenseFileLock keeps this write from interleaving with
				// ReadSoftwareLicenseFile.
				flag = WriteAndHideFile(EzKey.License_Directory(), CalvoMex.Data.Settings.SoftwareLicenseFilename, _encryptedLicense, "Unable to save encrypted Software License");
			}
			return flag;
		}

		/// <summary>
		/// Returns true only when the content is written and the attributes are set; any failure is
		/// logged and returns false, using _errorMessage as prefix when it is non-empty and a
		/// message naming _filename otherwise.
		/// </summary>
		public static bool WriteAndHideFile(string _path, string _filename, string _content, string _errorMessage = "")
		{
			string text = Path.Combine(_path, _filename);
			bool result;
			try
			{
				try
				{
					// Clearing the attributes first is needed because an earlier write left the
					// file read-only, and WriteAllText cannot overwrite a read-only file.
					if (File.Exists(text))
					{
						File.SetAttributes(text, FileAttributes.Normal);
					}
					File.WriteAllText(text, _content);
				}
				catch (IOException)
				{
					// One retry after an IOException such as a sharing conflict; if it throws
					// again, the exception goes to the outer handler.
					File.WriteAllText(text, _content);
				}
				catch (Exception ex)
				{
					// Other errors are rethrown with only their message, so the log loses the
					// original exception type and stack.
					throw new Exception(ex.Message);
				}
				FileAttributes fileAttributes = FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System;
				File.SetAttributes(text, fileAttributes);
				result = true;
			}
			catch (Exception ex)
			{
				string text2;
				if (_errorMessage != "")
				{
					text2 = _errorMessage + ": " + ex;
				}
				else
				{
					text2 = "Couldn't write to " + _filename + " file: " + ex;
				}
				Logger.Log(text2, LogType.Error, null);
				result = false;
			}
			return result;
		}

		public static bool WriteTracingFile(TracingInformation _tracingInfo)
		{
			return WriteTracingFile(EncryptTracingInfo(_tracingInfo));
		}

		public static bool WriteTracingFile(string _content)
		{
			bool flag;
			lock (EzKey.TracingInfoFileLock)
			{
				flag = WriteAndHideFile(CalvoMex.Data.Settings.CalvoMexC2VPath, CalvoMex.Data.Settings.TracingInfoFilename, _content, "Unable to save encrypted Tracing Info");
			}
			return flag;
		}

		/// <summary>
		/// _hasp is by ref because, when the session has logged out, the caller's Hasp is replaced
		/// with a new one; the reference keeps the new Hasp even if its login fails. Returns null
		/// on any status other than StatusOk.
		/// </summary>
		public static string ReadHaspMemory(ref Hasp _hasp)
		{
			HaspFile haspFile;
			int num = 0;
			HaspStatus haspStatus;
			byte[] array;
			lock (EzKey.HardwareKeyLock)
			{
				haspFile = _hasp.GetFile(HaspFileId.ReadWrite);
				haspStatus = haspFile.FileSize(ref num);
				if (haspStatus == HaspStatus.AlreadyLoggedOut)
				{
					_hasp.Logout();
					_hasp = new Hasp();
					haspStatus = _hasp.Login(EzKey.EzVendorcode);
					if (haspStatus == HaspStatus.StatusOk)
					{
						haspFile = _hasp.GetFile(HaspFileId.ReadWrite);
						haspStatus = haspFile.FileSize(ref num);
					}
				}
				if (haspStatus != HaspStatus.StatusOk)
				{
					return null;
				}
				// Reads the whole ReadWrite file, sized by FileSize.
				array = new byte[num];
				haspStatus = haspFile.Read(array, 0, num);
			}
			string result;
			if (haspStatus == HaspStatus.StatusOk)
			{
				// new char[1] holds a single NUL character, so this strips the zero padding that
				// WriteHaspMemory adds.
				result = System.Text.Encoding.ASCII.GetString(array).Trim(new char[1]);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Always starts a new login with the vendor code; since _hasp is passed by value, the
		/// caller's Hasp is logged out and not replaced.
		/// </summary>
		public static HaspStatus WriteHaspMemory(Hasp _hasp, string _buf)
		{
			HaspStatus result;
			lock (EzKey.HardwareKeyLock)
			{
				if (_hasp != null)
				{
					_hasp.Logout();
				}
				_hasp = new Hasp();
				HaspStatus haspStatus = _hasp.Login(EzKey.EzVendorcode);
				if (haspStatus != HaspStatus.StatusOk)
				{
					result = haspStatus;
				}
				else
				{
					HaspFile haspFile = _hasp.GetFile(HaspFileId.ReadWrite);
					int num = 0;

					haspFile.FileSize(ref num);
					byte[] array = Encoding.ASCII.GetBytes(_buf);
					// The buffer is sized to the whole key file: a 5-character string in a 16-byte
					// file gets 11 trailing zero bytes, and text longer than the file is cut off.
					Array.Resize(ref array, num);
					result = haspFile.Write(array, 0, num);
				}
			}
			return result;
		}

		public static int CreateDeviceIdFile()
		{
			// Random.Next gives a non-negative id below int.MaxValue.
			int num = new Random().Next();
			if (WriteDeviceIdFile(num, "Unable to create Device Id file"))
			{
				return num;
			}
			Logger.Log("Unable to create a Device ID file", LogType.Error, null);
			// Dispatcher.Invoke runs on the UI thread and waits for it, and Environment.Exit ends
			// the process there, so the return of 0 is only reached if the exit does not happen.
			Application.Current.Dispatcher.Invoke(delegate
			{
				EZMDialogView.Show("Unable to create temporary file", "File write error", MessageBoxButton.OK, MessageBoxImage.Hand);
				Environment.Exit(0);
			});
			return 0;
		}

		public static bool WriteDeviceIdFile(int _deviceId, string _errorMessage)
		{
			bool flag;
			// DeviceIdFileLock is also held by ReadDeviceIdFile when it calls CreateDeviceIdFile;
			// C# locks are re-entrant on the same thread, so that nested call does not deadlock.
			lock (EzKey.DeviceIdFileLock)
			{
				string text = Path.Combine(EzKey.ID_Directory(), CalvoMex.Data.Settings.DeviceIdFilename);
				string text2 = EzKey.Encrypt(_deviceId.ToString(), EzKey.EzVendorcode);
				flag = WriteAndHideFile(EzKey.ID_Directory(), CalvoMex.Data.Settings.DeviceIdFilename, text2, _errorMessage);
			}
			return flag;
		}

		/// <summary>
		/// Sets LoggedIn after a successful read, EmptyKey with a newly created id when the file is
		/// missing, and BadData after showing an error and exiting the process on any other
		/// failure.
		/// </summary>
		public static void ReadDeviceIdFile(out EzKey.LoginStatusType _loginStatus, out int deviceId)
		{
			string text = Path.Combine(EzKey.ID_Directory(), CalvoMex.Data.Settings.DeviceIdFilename);
			string text2;
			deviceId = 0;

			lock (EzKey.DeviceIdFileLock)
			{
				try
				{
					try
					{
						text2 = File.ReadAllText(text);
					}
					catch (FileNotFoundException ex)
					{
						// Rethrown with the path so the FileNotFoundException handler below
						// creates a new id.
						throw new FileNotFoundException(ex.Message, text);
					}
					catch (IOException)
					{
						// Other IO errors get one retry; a missing directory is an IOException but
						// not a FileNotFoundException, so after the retry it ends in the general
						// handler instead of creating an id.
						text2 = File.ReadAllText(text);
					}
					catch (Exception ex)
					{
						throw new Exception(ex.Message);
					}
					string[] array = EzKey.DecryptAndSplit(text2, EzKey.EzVendorcode, CalvoMex.Data.Settings.StringSeparator);
					// The first field is the device id; a file that does not decrypt or a field
					// that does not parse leaves deviceId at 0.
					int.TryParse(array?[0], out deviceId);
					if (array != null && array.Length > 1)
					{
						int.TryParse(array[1], out int num);
					}
					_loginStatus = EzKey.LoginStatusType.LoggedIn;
					return;
				}
				catch (FileNotFoundException ex2)
				{
					_loginStatus = EzKey.LoginStatusType.EmptyKey;
					deviceId = CreateDeviceIdFile();
					Console.WriteLine(ex2.ToString());
					return;
				}
				catch (Exception ex3)
				{
					Logger.Log("Unable to read a Device ID file", LogType.Error, null);
					Application.Current.Dispatcher.Invoke(delegate
					{
						EZMDialogView.Show("Unable to read a temporary file", "File read error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
						Environment.Exit(0);
					});
					_loginStatus = EzKey.LoginStatusType.BadData;
					deviceId = 0;
				}
			}
		}



		/// <summary>
		/// Returns the license data only when the license was made for this device id; a null
		/// license or a different KeyId is logged and gives null.
		/// </summary>
		public static string GetKeyDataFromKey(int _deviceId, SoftwareLicense _softwareLicense)
		{
			string result;
			if (_softwareLicense == null)
			{
				Logger.Log("SoftwareLicense file is empty", LogType.Error, null);
				result = null;
			}
			else if (_softwareLicense.KeyId == _deviceId)
			{
				result = _softwareLicense.Data;
			}
			else
			{
				Logger.Log("DeviceID file doesn't fit SoftwareLicense file", LogType.Error, null);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns null when the file is missing, cannot be read or decrypted, or does not parse as
		/// JSON; decryption happens under the lock and parsing after it is released.
		/// </summary>
		public static SoftwareLicense ReadSoftwareLicenseFile()
		{
			string encryptedString = null;
			bool decrypted = false;
			string text = Path.Combine(EzKey.License_Directory(), CalvoMex.Data.Settings.SoftwareLicenseFilename);
			SoftwareLicense softwareLicense = null;
			lock (EzKey.SoftwareLicenseFileLock)
			{
				if (File.Exists(text))
				{
					try
					{
						// encryptedString receives the decrypted text here.
						encryptedString = EzKey.Decrypt(File.ReadAllText(text), EzKey.EzVendorcode);
						decrypted = true;
					}
					catch (Exception)
					{
						softwareLicense = null;
					}
				}
				else
				{
					softwareLicense = null;
				}
			}
			if (!decrypted)
			{
				return softwareLicense;
			}
			try
			{
				softwareLicense = JsonConvert.DeserializeObject<SoftwareLicense>(encryptedString);
			}
			catch (Exception)
			{
				softwareLicense = null;
			}
			return softwareLicense;
		}
		public static TracingInformation ReadTracingFile()
		{
			string text = null;
			TracingInformation tracingInformation;
			string text2 = Path.Combine(CalvoMex.Data.Settings.CalvoMexC2VPath, CalvoMex.Data.Settings.TracingInfoFilename);
			try
			{
				lock (EzKey.TracingInfoFileLock)
				{
					if (File.Exists(text2))
					{
						text = File.ReadAllText(text2);
					}
				}
				// A missing or empty file is replaced by a default TracingInformation, which is
				// returned only if writing it succeeds; WriteTracingFile takes the lock again
				// after this read released it.
				if (!File.Exists(text2) || text == "")
				{
					TracingInformation tracingInformation2 = new TracingInformation();
					TracingInformation tracingInformation3;
					if (WriteTracingFile(tracingInformation2))
					{
						tracingInformation3 = tracingInformation2;
					}
					else
					{
						tracingInformation3 = null;
					}
					return tracingInformation3;
				}
			}
			catch (Exception)
			{
				Logger.Log("Unable to read a TracingInfo file", LogType.Error, null);
				return null;
			}
			try
			{
				// A file that fails to decrypt returns null and is left as it is.
				text = EzKey.Decrypt(text, EzKey.EzVendorcode);
			}
			catch (Exception)
			{
				return null;
			}
			try
			{
				return JsonConvert.DeserializeObject<TracingInformation>(text);
			}
			catch (Exception)
			{
				// Text that decrypts but does not parse is overwritten with a default
				// TracingInformation below.
				tracingInformation = new TracingInformation();
			}

			TracingInformation tracingInformation4;
			if (WriteTracingFile(tracingInformation))
			{
				tracingInformation4 = tracingInformation;
			}
			else
			{
				tracingInformation4 = null;
			}

			return tracingInformation4;
		}

		#endregion

		/// <summary>
		/// Prefixes the id with its key type, for example Hardware with 42 gives "HW-42"; any other
		/// type gives "?" without the id.
		/// </summary>
		public static string Convert_Id_to_string(EzKey.EzKeyType _keyType, int _keyId)
		{
			string result;
			if (_keyType == EzKey.EzKeyType.Hardware)
			{
				result = "HW-" + _keyId;
			}
			else if (_keyType == EzKey.EzKeyType.Software)
			{
				result = "SW-" + _keyId;
			}
			else
			{
				result = "?";
			}
			return result;
		}
	}
}
