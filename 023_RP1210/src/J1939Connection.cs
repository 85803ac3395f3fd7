/*
 * Wraps one RP1210 client connection to a J1939 network. CreateConnection picks the COM or direct
 * library wrapper, connects, sends the echo setting and claims a source address. Dispose
 * disconnects and releases the library. The filter, echo and hardware-status methods pass the
 * client id in _connectionResult to the library and turn failure codes into exceptions.
 * ReadMessage and SendPgnRequest share _theJ1939AddressIClaimed: when either sees the address-lost
 * code it clears the address, and a new one is claimed before the read or send is repeated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Velbebex.Common;
using RP1210.Exceptions;
using RP1210.J1939Messages.Received;
using RP1210.J1939Messages.Transmitted;

namespace RP1210
{
	public sealed class J1939Connection : IDisposable
	{
		/// <summary>
		/// One generator shared by every connection, used to try address candidates in random
		/// order.
		/// </summary>
		private static readonly System.Random _random = new System.Random();

		/// <summary>
		/// Every ReadMessage call passes this whole buffer. The buffer is reused, so each message
		/// is decoded from it before the next read.
		/// </summary>
		private const int MaximumReceiveMessageBufferSize = 1796;
		/// <summary>
		/// A send that returns this value, or a read that returns its negation, means another node took our address.
		/// </summary>
		private const short AddressLostErrorCode = 153;
		private const int RequestParameterGroupNumber = ParameterGroupNumbers.Request;
		private const int VehicleIdentificationParameterGroupNumber = ParameterGroupNumbers.VehicleIdentificationNumber;
		private const int ProductIdentificationParameterGroupNumber = ParameterGroupNumbers.ProductIdentificationNumber;

		private IRp1210Library _rp1210Library;
		private bool _disposed;

		private readonly byte[] _receiveMessageBuffer = new byte[MaximumReceiveMessageBufferSize];
		/// <summary>
		/// Holds the client id from ClientConnect; -1 means no client. Dispose only disconnects
		/// when the value is 0 or more.
		/// </summary>
		private short _connectionResult = -1;
		private bool _messageEchoingEnabled;
		private Stopwatch _connectionTimer;
		/// <summary>
		/// Null before a claim succeeds and after the device reports the address lost.
		/// SendPgnRequest and ReadMessage reclaim it.
		/// </summary>
		private int? _theJ1939AddressIClaimed;

		/// <summary>
		/// Instances are built only by CreateConnection.
		/// </summary>
		private J1939Connection()
		{
		}

		/// <summary>
		/// Counts from the successful ClientConnect; the stopwatch is not started if connecting
		/// fails.
		/// </summary>
		public TimeSpan TimeSinceDeviceConnectionEstablished => _connectionTimer.Elapsed;

		public bool MessageEchoingEnabled
		{
			get { return _messageEchoingEnabled; }
			set
			{
				// Only a change is sent to the device. If the command throws, the stored flag
				// keeps its old value. ReadMessage hands this flag to the message decoder.
				if (value != _messageEchoingEnabled)
				{
					SetEchoStateAndOnFailureException(value);
					_messageEchoingEnabled = value;
				}
			}
		}

		/// <summary>
		/// Client ids run from the NoErrors value up to 0x7F inclusive. Anything outside that range
		/// is treated as an error code from ClientConnect.
		/// </summary>
		public static bool GetIsValidConnectionResult(short connectionResult)
		{
			const int MinimumValidClientIdentifierValue = (int)Rp1210ErrorCode.NoErrors;
			const int MaximumValidClientIdentifierValue = 0x7F;

			if (connectionResult < MinimumValidClientIdentifierValue)
			{
				return false;
			}

			if (connectionResult > MaximumValidClientIdentifierValue)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// deviceInformation may be null, in which case no auto-format text is appended. Any
		/// exception passes through the finally block, including ClientConnectFailedException for
		/// an out-of-range result. That block disposes the partly built object so the library is
		/// released.
		/// </summary>
		public static J1939Connection CreateConnection(string rp1210DllFilename, int deviceId,
			VendorIniFiles.DeviceInformation deviceInformation)
		{
			var result = new J1939Connection();
			bool success = false;
			try
			{
				// A 64-bit process on Windows goes through the COM wrapper; a 32-bit process, or one
				// where COM does not exist, loads the DLL directly.
				result._rp1210Library = Environment.Is64BitProcess && Environment.OSVersion.Platform == PlatformID.Win32NT ? (IRp1210Library)new Rp1210ComLibrary() : new Rp1210Library();
				result._connectionTimer = new Stopwatch();
				result._connectionTimer.Reset();

				result._rp1210Library.OpenLibrary(rp1210DllFilename);

                var connectionString = Rp1210ProtocolConnectionStringConverter.Convert(Rp1210ProtocolConnection.J1939);

				if (deviceInformation != null)
				{
					connectionString += Rp1210ProtocolConnectionStringConverter.CreateAutoFormatIfSupported(deviceInformation.VendorInformation);
				}

				var connectionResult = result._rp1210Library.ClientConnect((short)deviceId, connectionString,
					       0, 0, 0);
				if (GetIsValidConnectionResult(connectionResult))
				{
					result._connectionTimer.Start();
					result._connectionResult = connectionResult;
					// A new instance has echo off, so this tells the device to match that value.
					result.SetEchoStateAndOnFailureException(result._messageEchoingEnabled);

					// A null result does not fail the connection. SendPgnRequest and ReadMessage
					// attempt the claim again when they need an address.
					result._theJ1939AddressIClaimed = result.TryGetFirstAvailableJ1939Address();

					success = true;
					return result;
				}

				var errorCode = connectionResult;
				throw new ClientConnectFailedException(errorCode);
			}
			finally
			{
				if (!success)
				{
					result.Dispose();
				}

			}
		}

		public void SetAllFilterStatesToPass()
		{
			ThrowIfDisposed();
			var connectionStatus =
				_rp1210Library.SendCommand(Rp1210Command.SetAllFiltersStatesToPass, _connectionResult);
			ThrowIfError(connectionStatus);
		}

		public void SetAllFiltersStatesToDiscard()
		{
			ThrowIfDisposed();
			var connectionStatus =
				_rp1210Library.SendCommand(Rp1210Command.SetAllFiltersStatesToDiscard, _connectionResult);
			ThrowIfError(connectionStatus);
        }

        public void UseInclusiveFiltering()
        {
            SetFilterType(Rp1210bFilterType.Inclusive);
        }

        public void UseExclusiveFiltering()
        {
            SetFilterType(Rp1210bFilterType.Exclusive);
        }

        /// <summary>
        /// Any nonzero filter type is sent as 1, and zero as 0.
        /// </summary>
        public void SetFilterType(Rp1210bFilterType filterType)
		{
			ThrowIfDisposed();
			var regularParam = new byte[1]
			{
				((int)filterType != 0)
					? (byte)1
					: (byte)0
			};

			var connectionStatus = _rp1210Library.SendCommand(Rp1210Command.SetJ1939FilterType, _connectionResult,
				regularParam);
			ThrowIfError(connectionStatus);
		}

		/// <summary>
		/// Sends the parameters' 7-byte frame as one message filter; a failing status throws
		/// SendCommandFailedException.
		/// </summary>
		public void AugmentMessageFiltering(J1939FilterParameters filterParameters)
		{
			ThrowIfDisposed();
			var messageFilteringData = filterParameters.GetJ1939FilterFrame();
			SetMessageFilteringData(messageFilteringData);
		}

		/// <summary>
		/// Sets inclusive filtering, then sends one PGN-only filter per group. The same parameters
		/// object is reused with only its PGN changed. This works because each call builds and
		/// sends its frame at once.
		/// </summary>
		public void SetFiltersToAllowRpmVehicleSpeedAndVinMessagesToBeReceived()
		{
			UseInclusiveFiltering();
			var filterParameters = new J1939FilterParameters()
			{
				ParameterGroupNumber = ParameterGroupNumbers.Tachograph
			};

			AugmentMessageFiltering(filterParameters);

			filterParameters.ParameterGroupNumber = ParameterGroupNumbers.ElectronicEngineController1;
			AugmentMessageFiltering(filterParameters);

			filterParameters.ParameterGroupNumber = ParameterGroupNumbers.WheelSpeedInformation;
			AugmentMessageFiltering(filterParameters);

			filterParameters.ParameterGroupNumber = ParameterGroupNumbers.CruiseControlAndVehicleSpeed;
			AugmentMessageFiltering(filterParameters);

			filterParameters.ParameterGroupNumber = ParameterGroupNumbers.HighResolutionWheelSpeed;
			AugmentMessageFiltering(filterParameters);

			filterParameters.ParameterGroupNumber = VehicleIdentificationParameterGroupNumber;
			AugmentMessageFiltering(filterParameters);

			filterParameters.ParameterGroupNumber = ProductIdentificationParameterGroupNumber;
			AugmentMessageFiltering(filterParameters);

		}

		/// <summary>
		/// The status is written into a 64-byte buffer. Only an InvalidClientId result is retried,
		/// each time with the stated buffer size reduced by two.
		/// </summary>
		public ClientInfo GetHardwareStatus()
		{
			var statusBuffer = new byte[64];
			var logicalBufferSize = statusBuffer.Length;

			short connectionStatus;
			bool retryRequested = false;
			do
			{
				retryRequested = false;
				connectionStatus = _rp1210Library.GetHardwareStatus(_connectionResult, statusBuffer, (short)logicalBufferSize, 0);
				var errorCode = (Rp1210ErrorCode)connectionStatus;
				bool noErrors = errorCode == (Rp1210ErrorCode.NoErrors);
				bool shouldRespondToError = (!noErrors) && (errorCode != (Rp1210ErrorCode.ClientDisconnected));
				//Some units return an "invalid client id" error when requesting client info, 
				//but a retried request eventually returns the requested data.
				bool retryRequired = shouldRespondToError && (errorCode == (Rp1210ErrorCode.InvalidClientId));

				// Example: the sizes tried are 64, 62 and so on down to 2, which is 32 calls in
				// all. When the call at size 2 still fails, the size reaches 0, the loop ends and
				// the last code is thrown.
				if (retryRequired)
				{
					logicalBufferSize = logicalBufferSize - 2; //try again with a smaller buffer...
					retryRequested = logicalBufferSize > 0;
				}
			} while (retryRequested);

			// Every code other than NoErrors, ClientDisconnected included, is thrown as
			// GetHardwareStatusFailedException.
			ThrowIfGetHardwareStatusError(connectionStatus);
			return new ClientInfo(statusBuffer);
		}

		/// <summary>
		/// Returns null when the read yields zero bytes, and a decoded message for a positive
		/// count. Other negative results are negated and passed to ThrowReadMessageError.
		/// </summary>
		public ReceivedJ1939Message ReadMessage()
		{
			ThrowIfDisposed();
            while (true)
            {
                var bytesReturned = _rp1210Library.ReadMessage(_connectionResult,
                    _receiveMessageBuffer,
                    (short)_receiveMessageBuffer.Length, 0);

                // Address lost: forget it and claim a new one before reading again. The claim
                // throws J1939AddressClaimFailedException if no address can be claimed.
                if (bytesReturned == -AddressLostErrorCode)
                {
                    _theJ1939AddressIClaimed = null;
                    TryClaimJ1939AddressOneAtATime();
                    continue;
                }

                if (bytesReturned == 0)
                {
                    return null;
                }

                if (bytesReturned < 0)
                {
                    ThrowReadMessageError(-bytesReturned);
                }

                // The positive result is the number of bytes the device wrote into the shared
                // buffer.
                var resultLength = (int)bytesReturned;
                return ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(_receiveMessageBuffer, resultLength, MessageEchoingEnabled);
            }
        }

		public bool SendVinRequest()
		{
			// True only when the send returned NoErrors.
			return SendPgnRequest(VehicleIdentificationParameterGroupNumber) == (int)Rp1210ErrorCode.NoErrors;
		}

		public bool SendPinRequest()
		{
			return SendPgnRequest(ProductIdentificationParameterGroupNumber) == (int)Rp1210ErrorCode.NoErrors;
		}

		/// <summary>
		/// The PIN request is sent only when asked. The result is true if either request succeeded,
		/// so a failed VIN send can still yield true.
		/// </summary>
		public bool SendVinAndOptionallyPinRequest(bool sendPinRequest)
		{
			bool success = SendVinRequest();
			bool pinSuccess = sendPinRequest && SendPinRequest();
			return success || pinSuccess;
		}

		/// <summary>
		/// Sends a broadcast Request message from the claimed address, carrying the wanted PGN, and
		/// returns the library's send code. The PGN goes low byte first; for example, pgn 0x01ABCD
		/// becomes data bytes 0xCD, 0xAB, 0x01.
		/// </summary>
		public int SendPgnRequest(int pgn, int messagePriority = 6)
		{
			while (true)
			{
				// Throws J1939AddressClaimFailedException when no address is held and none can be
				// claimed, so the .Value read below always has a value.
				TryClaimJ1939AddressOneAtATime();

				var inputBuffer = new byte[3];
				inputBuffer[0] = (byte)((pgn >> 0) & 0xFF);
				inputBuffer[1] = (byte)((pgn >> 8) & 0xFF);
				inputBuffer[2] = (byte)((pgn >> 16) & 0xFF);

				var messageForTransmission = new J1939MessageForTransmission()
				{
					ParameterGroupNumber = RequestParameterGroupNumber,
					HowToSendLargerMessages = J1939TransportType.BroadcastAnnouncementMessage,
					MessagePriority = messagePriority,
					SourceAddress = _theJ1939AddressIClaimed.Value,
					Data = inputBuffer
				};

				messageForTransmission.SetDestinationAddressToBroadcast();
				byte[] message = messageForTransmission.ToArray();
				var requestSendErrorCode = _rp1210Library.SendMessage(_connectionResult, message, 0, 0);

				// Address lost during the send: clearing it makes the next pass claim a new
				// address and resend the request.
				if (requestSendErrorCode == AddressLostErrorCode)
				{
					_theJ1939AddressIClaimed = null;
					continue;
				}

				if (requestSendErrorCode == (int)Rp1210ErrorCode.NoErrors)
				{
					if (pgn == VehicleIdentificationParameterGroupNumber)
					{
						Tracer.WriteLine(TraceLevel.Info, $"J1939 PGN {pgn} request sent (VIN).", true);
					}

					if (pgn == ProductIdentificationParameterGroupNumber)
					{
						Tracer.WriteLine(TraceLevel.Info, $"J1939 PGN {pgn} request sent (PIN).", true);
					}
				}
				// Other failure codes are returned, not thrown.
				return requestSendErrorCode;
			}
		}

		/// <summary>
		/// _disposed is set first, so a second call does nothing even if ClientDisconnect throws.
		/// The finally block releases the library either way. The null-conditional covers
		/// CreateConnection failing before the library object was created, when _connectionResult
		/// is still -1.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			_disposed = true;
			try
			{
				if (_connectionResult >= 0)
				{
					_rp1210Library.ClientDisconnect(_connectionResult);
					_connectionResult = -1;
				}
			}
			finally
			{
				_rp1210Library?.Dispose();
				_rp1210Library = null;
			}
		}

		/// <summary>
		/// Inclusive on both ends, and first greater than last gives an empty list. Example: 248 to
		/// 253 gives six values.
		/// </summary>
		private static List<int> CreateListOfConsecutiveIntegers(int first, int last)
		{
			if (first > last)
			{
				return new List<int>();
			}

			var result = new List<int>(last - first + 1);
			for (int nextValue = first; nextValue <= last; nextValue++)
			{
				result.Add(nextValue);
			}

			return result;
		}

		private static void ThrowIfError(int connectionStatus)
		{
			if (connectionStatus != (int)Rp1210ErrorCode.NoErrors)
			{
				throw new SendCommandFailedException(connectionStatus);
			}
		}
		private static void ThrowIfGetHardwareStatusError(int connectionStatus)
		{
			if (connectionStatus != (int)Rp1210ErrorCode.NoErrors)
			{
				throw new GetHardwareStatusFailedException(connectionStatus);
			}
		}

		private static void ThrowReadMessageError(int connectionStatus)
		{
			if (connectionStatus != (int)Rp1210ErrorCode.NoErrors)
			{
				throw new ReadMessagesFailedException(connectionStatus);
			}
		}

		private void SetMessageFilteringData(byte[] messageFilteringData)
		{
			var connectionStatus = _rp1210Library.SendCommand(Rp1210Command.SetMessageFilteringForJ1939, _connectionResult,
				messageFilteringData, (short)messageFilteringData.Length);
			ThrowIfError(connectionStatus);
		}

		private void SetEchoStateAndOnFailureException(bool echoEnabled)
		{
			ThrowIfDisposed();
			var regularParam = new byte[1]
			{
				echoEnabled
					? (byte)1
					: (byte)0
			};

			var connectionStatus = _rp1210Library.SendCommand(Rp1210Command.EchoTransmittedMessages, _connectionResult,
				regularParam);
			ThrowIfError(connectionStatus);
		}

		private void ThrowIfDisposed(string message = "J1939Connection operation not available after disposal.")
		{
			if (_disposed)
			{
				throw new ObjectDisposedException(message);
			}
		}

		/// <summary>
		/// Builds a blocking claim frame for the address with a fixed ECU name and sends it with
		/// ProtectJ1939Address. Returns true only when the device returns NoErrors. Addresses
		/// outside 0 to 253 throw ArgumentException before anything is sent.
		/// </summary>
		private bool TryClaimAndProtectJ1939Address(int addressToClaim)
		{
			bool result = addressToClaim >= 0 && addressToClaim < 254;
			if (!result)
			{
				throw new ArgumentException("The J1939 standard does not permit this address to be claimed.", "address");
			}

			var j1939AddressClaimFrame = new J1939AddressClaimFrame
			{
				AddressToClaim = addressToClaim,
				BlockUntilDone = true,
			};

			j1939AddressClaimFrame.EcuName.ArbitraryAddressCapable = true;
			j1939AddressClaimFrame.EcuName.IndustryGroup = IndustryGroup.Global;
			j1939AddressClaimFrame.EcuName.VehicleSystemInstance = 0;
			j1939AddressClaimFrame.EcuName.VehicleSystem = 127;
			j1939AddressClaimFrame.EcuName.Function = 255;
			j1939AddressClaimFrame.EcuName.FunctionInstance = 0;
			j1939AddressClaimFrame.EcuName.EcuInstance = 0;
			j1939AddressClaimFrame.EcuName.ManufacturerCode = 974;
			j1939AddressClaimFrame.EcuName.IdentityNumber = 0;

			var inputBuffer = j1939AddressClaimFrame.ToArray();
			var connectionStatus = _rp1210Library.SendCommand(Rp1210Command.ProtectJ1939Address, _connectionResult, inputBuffer);
			return connectionStatus == (int)Rp1210ErrorCode.NoErrors;
		}

		/// <summary>
		/// Tries all of 128-247, then all of 0-127, then all of 248-253, each block in random
		/// order. Null means all 254 addresses failed.
		/// </summary>
		private int? TryGetFirstAvailableJ1939Address()
		{

			var optionsFirst = CreateListOfConsecutiveIntegers(128, 247);

			var resultFrom1stList = TryClaimJ1939Address(optionsFirst);
			if (resultFrom1stList != null)
			{
				return resultFrom1stList;
			}

			var optionsSecond = CreateListOfConsecutiveIntegers(0, 127);

			var resultFrom2ndList = TryClaimJ1939Address(optionsSecond);
			if (resultFrom2ndList != null)
			{
				return resultFrom2ndList;
			}


			var optionsThird = CreateListOfConsecutiveIntegers(248, 253);

			var resultFrom3rdList = TryClaimJ1939Address(optionsThird);
			if (resultFrom3rdList != null)
			{
				return resultFrom3rdList;
			}

			return resultFrom3rdList;
		}
		/// <summary>
		/// Each pass takes a random remaining entry, removes it from the caller's list and stops at
		/// the first success. On a null return the list is empty.
		/// </summary>
		private int? TryClaimJ1939Address(List<int> options)
		{
			while (options.Count > 0)
			{
				var index = _random.Next(options.Count);
				var option = options[index];
				options.RemoveAt(index);
				bool wasAddressClaimed = TryClaimAndProtectJ1939Address(option);
				if (wasAddressClaimed)
				{
					return option;
				}
			}

			return null;
		}


		/// <summary>
		/// A held address is kept without contacting the device; otherwise the full search runs.
		/// Both callers use the default throwOnFail of true.
		/// </summary>
		private bool TryClaimJ1939AddressOneAtATime(bool throwOnFail = true)
		{
			if (_theJ1939AddressIClaimed.HasValue)
			{
				return true;
			}

			_theJ1939AddressIClaimed = TryGetFirstAvailableJ1939Address();
			bool result = _theJ1939AddressIClaimed.HasValue;
			if (!result && throwOnFail)
			{
				throw new J1939AddressClaimFailedException("Couldn't claim a J1939 address");
			}
			return result;
		}
	}
}
