/*
 * Reads received messages from one J2534 channel, one per call, against a shared time budget. Each
 * ReadMessage waits up to the budget still left and takes the time actually spent off it when a
 * message arrives. When none arrives the budget is emptied, so every later call returns null
 * without calling the driver. MaximumReadingTimeInMilliseconds reports the budget as requested,
 * not what remains.
 */
using System;
using System.Diagnostics;
using Velbebex.Automotive.OBD.J2534.Protocols;

namespace Velbebex.Automotive.OBD.J2534
{
	///////////////////////////////////////////////////////////////////////

	public class J2534MessageReader
	{
		private readonly IPassThruApi _passThruApi;
		private readonly uint _channelId;
		private readonly uint _protocolId;
		private readonly bool _logCommunications;

		private long _maxReadingTimeMilliseconds;

		private readonly long _requestedMaxReadingTimeMilliseconds;

		///////////////////////////////////////////////////////////////////

		#region Constructor

		public J2534MessageReader(
			uint maximumReadingTimeInMilliseconds,
			IPassThruApi api,
			uint channelId,
			uint protocolId,
			bool logCommunications
			)
		{
			_passThruApi = api;
			_channelId = channelId;
			_protocolId = protocolId;
			_logCommunications = logCommunications;

			_requestedMaxReadingTimeMilliseconds = maximumReadingTimeInMilliseconds;
			_maxReadingTimeMilliseconds = maximumReadingTimeInMilliseconds;
		}

		#endregion

		//=================================================================//

		#region Properties and Methods

		public long MaximumReadingTimeInMilliseconds => _requestedMaxReadingTimeMilliseconds;


		public PassThruMessage? ReadMessage()
		{
			if (_maxReadingTimeMilliseconds <= 0)
			{
				return null;
			}

			// A one-element buffer: messageCount goes in as 1 and comes back as the number of
			// messages actually read.
			var rxMessages = new[] { new PassThruMessage(_protocolId) };
			var messageCount = (uint)rxMessages.Length;

			var timingSw = new Stopwatch();
			timingSw.Reset();
			timingSw.Start();
			// The remaining budget is passed as the driver's read timeout.
			var result = _passThruApi.ReadMsgs.Invoke(_channelId, rxMessages, ref messageCount, (uint)_maxReadingTimeMilliseconds);
			timingSw.Stop();

			var messagesWereReceived = messageCount > 0;
			if (messagesWereReceived && _logCommunications)
			{
				TraceLog.LogRxMessages(rxMessages, result);
			}

			// NoError, Timeout and BufferEmpty are normal outcomes; any other result goes to
			// J2534Protocol.CheckApiMessagingResponse.
			switch(result)
			{
				case PassThruError.NoError:
					break;
				case PassThruError.Timeout:
					break;
				case PassThruError.BufferEmpty:
					break;
				default:
					CheckApiMessagingResponse(result, messageCount);
					break;
			}

			if (messagesWereReceived)
			{
				//----------
				//	Only a single message is read per call; the time spent 
				//	reading is taken from the remaining reading time.
				//----------
				var elapsedTime = ElapsedTicksToMilliseconds(timingSw);

				// Example: a 500 ms budget and a read lasting 120.3 ms leave 379 ms, and the floor
				// at zero keeps a slow read from making the budget negative.
				_maxReadingTimeMilliseconds -= elapsedTime;
				_maxReadingTimeMilliseconds = Math.Max(0, _maxReadingTimeMilliseconds);

				return rxMessages[0];
			}

			// An empty read ends the reader: the budget drops to zero.
			_maxReadingTimeMilliseconds = 0;

			return null;
		}

		///////////////////////////////////////////////////////////////////

		private static long ElapsedTicksToMilliseconds(Stopwatch timingStopwatch)
		{
			// Rounds up to whole milliseconds, so a 0.2 ms read costs 1 ms of budget.
			return (long)Math.Ceiling((timingStopwatch.ElapsedTicks / (double)Stopwatch.Frequency) * 1000.0);
		}

		private void CheckApiMessagingResponse(PassThruError result, uint messageCount)
		{
			J2534Protocol.CheckApiMessagingResponse(_passThruApi, result, messageCount);
		}

		#endregion
	}
}
