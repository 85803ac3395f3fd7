/*
 * Declares P/Invoke bindings for the ps4000a native driver, plus managed wrappers that adapt .NET
 * arrays, strings and trigger blocks to its calls. The static constructor loads the library
 * through LibraryLoader before any extern member can run. Several externs are private and are
 * reached only through public overloads of the same name. GetUnitInfo runs a size-query-then-fill
 * sequence, SetDataBuffer and SetDataBuffers derive buffer lengths, and
 * SetTriggerChannelConditions translates channel sources and sends condition blocks one call at a
 * time.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Velbebex.Common.DalDefinitions;
using Velbebex.Common.Dal.DeviceProbes;

namespace Velbebex.Drivers
{

    public static class PS4000A
	{
		#region Enums
		/// <summary>
		/// Combined in SetTriggerChannelConditions: CLEAR (1) alone wipes existing conditions,
		/// CLEAR|ADD (3) wipes them and adds the first block, and ADD (2) appends each later block.
		/// </summary>
		public enum PS4000A_ConditionInfo
		{
			PS4000A_CLEAR = 0x00000001,
			PS4000A_ADD = 0x00000002,
		}

		#endregion


		#region Structures
		/// <summary>
		/// Pack = 1 lays the fields out back to back with no padding, so field order and types here
		/// fix the native layout; reordering or retyping a field changes what the driver reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct TriggerChannelProperties2
		{
			/// <summary>
			/// One hysteresis value is applied to both the upper and the lower threshold.
			/// </summary>
			public TriggerChannelProperties2(Definitions.Channel channel, Velbebex.Common.Dal.Settings.TriggerThresholdMode mode, short upper, short lower, ushort hysteresis)
			{
				Upper = upper;
				UpperHysteresis = hysteresis;
				Lower = lower;
				LowerHysteresis = hysteresis;

				Channel = channel;
				Mode = mode;
			}

			public override string ToString()
			{
				// Example: channel A, upper 1000, lower -1000, hysteresis 50 prints as (A: Mode
				// U:(1000,50) L:(-1000,50)), with Mode shown by its enum name.
				return string.Format("({0}: {1} U:({2},{3}) L:({4},{5}))", Channel, Mode, Upper, UpperHysteresis, Lower, LowerHysteresis);
			}

			public short Upper;

			public ushort UpperHysteresis;

			public short Lower;

			public ushort LowerHysteresis;

			public Velbebex.Common.DalDefinitions.Definitions.Channel Channel;

			public Velbebex.Common.Dal.Settings.TriggerThresholdMode Mode;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PS4000A_ThresholdDirection
		{
			public Velbebex.Common.DalDefinitions.Definitions.PS4000A_Channel Source;
			public Velbebex.Common.DalDefinitions.Definitions.ThresholdDirection Direction;
		}

		/// <summary>
		/// Managed holder filled by ToDriverTriggerConditions; only each block's Conditions array
		/// is passed to the native call.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PS4000A_TriggerConditionBlock
		{
			public Velbebex.Common.DalDefinitions.TriggerConditionBlock.TriggerCondition[] Conditions;
			public short numConditions;
		}

		#endregion

		#region P/Invokes

		#region Callback

		/// <summary>
		/// The caller must keep any delegate passed to the driver referenced for as long as the
		/// driver may invoke it, or the garbage collector can reclaim it while native code still
		/// holds the pointer.
		/// </summary>
		public delegate void Ps4000aStreamingReady(DriverHandle handle, int noOfSamples, uint startIndex, short overflow, uint triggerAt, short triggered, short autoStop, IntPtr pParameter);

		public delegate void Ps4000aBlockReady(DriverHandle handle, StandardDriverStatusCode status, IntPtr pParameter);
		#endregion

		private const string driverDllName = "ps4000a";

		/// <summary>
		/// Runs before the first use of any member of the class, so the DLL is loaded ahead of
		/// every extern call.
		/// </summary>
		static PS4000A()
		{
		   LibraryLoader.LoadDll(driverDllName);
		}
		/// <summary>
		/// Private; callers use the string overload below, which sizes the buffer.
		/// </summary>
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aGetUnitInfo")]
		static extern StandardDriverStatusCode GetUnitInfo(
			DriverHandle handle,
			StringBuilder str,
			short stringLength,
			out short requiredSize,
			Velbebex.Common.DalDefinitions.InfoType info);
		
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aFlashLed")]
		public static extern StandardDriverStatusCode FlashLed(
			DriverHandle handle, 
			short start);
		
		/// <summary>
		/// noOfSamples is passed by ref so the driver can write a value back into the caller's
		/// variable.
		/// </summary>
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aGetValues")]
		public static extern StandardDriverStatusCode GetValues(
			DriverHandle handle, 
			uint startIndex, 
			ref uint noOfSamples, 
			uint downSampleRatio, 
			Velbebex.Common.DalDefinitions.Definitions.DownSamplingMode downSampleRatioMode, 
			uint segmentIndex, 
			out short overflow);
		
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aGetValuesAsync")]
		public static extern StandardDriverStatusCode GetValuesAsync(
			DriverHandle handle, 
			uint startIndex, 
			uint noOfSamples, 
			uint downSampleRatio, 
			Velbebex.Common.DalDefinitions.Definitions.DownSamplingMode downSampleRatioMode, 
			uint segmentIndex, 
			Ps4000aStreamingReady callbackFunction, 
			IntPtr pParameter);

		/// <summary>
		/// The driver writes the handle, the percentage and the completion flag through out
		/// parameters.
		/// </summary>
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aOpenUnitProgress")]
		public static extern StandardDriverStatusCode OpenUnitProgress(
			out DriverHandle handle,
			out short progressPercent,
			out BOOL complete);

		[DllImport(driverDllName, EntryPoint = "ps4000aRunStreaming")]
		public static extern StandardDriverStatusCode RunStreaming(
			DriverHandle handle,
			ref uint sampleInterval,
			Velbebex.Common.DalDefinitions.Definitions.ReportedTimeUnits sampleIntervalTimeUnits,
			uint maxPreTriggerSamples,
			uint maxPostPreTriggerSamples,
			short autoStop,
			uint downSampleRatio,
			Velbebex.Common.DalDefinitions.Definitions.DownSamplingMode mode,
			uint overviewBufferSize);
		
		
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aSetChannel")]
		public static extern StandardDriverStatusCode SetChannel(
			DriverHandle handle, 
			Velbebex.Common.DalDefinitions.Definitions.Channel channel, 
			BOOL enabled, 
			short dc, 
			ChannelRange range, 
			float analogOffset);

		[DllImport(driverDllName, EntryPoint = "ps4000aSetProbeInteractionCallback")]
		public static extern StandardDriverStatusCode SetProbeInteractionCallback(DriverHandle handle, ProbeInteractions callback);

		/// <summary>
		/// The caller allocates checkCalibrationRequired, and [Out] copies the driver's writes back
		/// into it.
		/// </summary>
		[DllImport(driverDllName, EntryPoint = "ps4000aCalibrateProbe")]
		public static extern StandardDriverStatusCode CalibrateProbe(DriverHandle handle, Definitions.PS4000A_Channel channel, [Out] ushort[] checkCalibrationRequired);

		/// <summary>
		/// Private; the public overload that takes TriggerConditionBlock[] calls it once per block,
		/// and [In, Out] marshals the conditions array both ways.
		/// </summary>
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aSetTriggerChannelConditions")]
		static extern StandardDriverStatusCode SetTriggerChannelConditions(
			DriverHandle handle,
			[In, Out] Velbebex.Common.DalDefinitions.TriggerConditionBlock.TriggerCondition[] conditions,
			short numConditions,
			PS4000A_ConditionInfo info);

		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aSetTriggerChannelProperties")]
		public static extern StandardDriverStatusCode SetTriggerChannelProperties(
			DriverHandle handle, 
			TriggerChannelProperties2[] channelProperties, 
			short numChannelProperties, 
			BOOL auxOutputEnable, 
			int autoTriggerMilliseconds);
		
		[DllImport(driverDllName, EntryPoint = "ps4000aCloseUnit")]
		public static extern StandardDriverStatusCode CloseUnit(
			DriverHandle handle);


		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aGetStreamingLatestValues")]
		public static extern StandardDriverStatusCode GetStreamingLatestValues(
			DriverHandle handle, 
			Ps4000aStreamingReady callbackFunction, 
			IntPtr pParameter);
		
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aGetTimebase")]
		public static extern StandardDriverStatusCode GetTimebase(
			DriverHandle handle, 
			uint timebase, 
			int noSamples, 
			out int timeIntervalNanoseconds, 
			out int maxSamples, 
			uint segmentIndex);

		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aGetTriggerTimeOffset64")]
		public static extern StandardDriverStatusCode GetTriggerTimeOffset64(
			DriverHandle handle, 
			out long time, 
			out Velbebex.Common.DalDefinitions.Definitions.ReportedTimeUnits timeUnits, 
			uint segmentIndex);
		
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aMemorySegments")]
		public static extern StandardDriverStatusCode MemorySegments(
			DriverHandle handle, 
			uint nSegments, 
			out int nMaxSamples);

		[DllImport(driverDllName, EntryPoint = "ps4000aOpenUnitAsync")]
		public static extern StandardDriverStatusCode OpenUnitAsync(
			out short status, 
			StringBuilder serialNo);
		
		[DllImport(driverDllName, EntryPoint = "ps4000aRunBlock")]
		public static extern StandardDriverStatusCode RunBlock(
			DriverHandle handle, 
			int noOfPreTriggerSamples, 
			int noOfPostTriggerSamples, 
			uint timebase, 
			out int timeIndisposedMs, 
			uint segmentIndex, 
			Ps4000aBlockReady callbackFunction, 
			IntPtr pParameter);
		
		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aSetDataBuffer")]
		static extern StandardDriverStatusCode SetDataBuffer(
			DriverHandle handle, 
			Velbebex.Common.DalDefinitions.Definitions.Channel channel, 
			[In, Out, Optional] short[] buffer, 
			int bufferLength, 
			uint segmentIndex, 
			Velbebex.Common.DalDefinitions.Definitions.DownSamplingMode mode);

		[DllImportAttribute(driverDllName, EntryPoint = "ps4000aSetDataBuffers")]
		static extern StandardDriverStatusCode SetDataBuffers(
			DriverHandle handle, 
			
			Velbebex.Common.DalDefinitions.Definitions.Channel channel, 
			
			[Optional, In, Out] short[] bufferMax, 

			[Optional, In, Out] short[] bufferMin,
			
			int bufferLength, 
			
			uint segmentIndex, 
			
			Velbebex.Common.DalDefinitions.Definitions.DownSamplingMode mode);

		[DllImport(driverDllName, EntryPoint = "ps4000aSetTriggerChannelDirections")]
		public static extern StandardDriverStatusCode SetTriggerChannelDirections(
			DriverHandle handle, 
			PS4000A_ThresholdDirection[] directions, 
			short numDirections);
		
		[DllImport(driverDllName, EntryPoint = "ps4000aSetTriggerDelay")]
		public static extern StandardDriverStatusCode SetTriggerDelay(
			DriverHandle handle, 
			uint delay);

		//VELBEBEX_STATUS ps4000aStop (int16_t handle);
		[DllImport(driverDllName, EntryPoint = "ps4000aStop")]
		public static extern StandardDriverStatusCode Stop(
			DriverHandle handle);
		

		[DllImport(driverDllName, EntryPoint = "ps4000aChangePowerSource")]
		public static extern StandardDriverStatusCode ChangePowerSource(DriverHandle handle, StandardDriverStatusCode powerStatus);
		#endregion

		#region Wrappped Methods
		public static StandardDriverStatusCode GetUnitInfo(DriverHandle handle, out string str, Velbebex.Common.DalDefinitions.InfoType info)
		{
			short requredSize;
			// The first call passes a null buffer and length 0 so the driver only reports the
			// required size. Example: if it reports 12, a builder of capacity 12 is passed with
			// length 12.
			var res = GetUnitInfo(handle, null, 0, out requredSize, info);

			// On failure str is null and the first call's status is returned.
			if (res != StandardDriverStatusCode.Ok)
			{
				str = null;
				return res;
			}

			// The second call's status is returned even when it is not Ok, with str set to
			// whatever the builder then holds.
			var unitInfo = new StringBuilder(requredSize);
			res = GetUnitInfo(handle, unitInfo, requredSize, out requredSize, info);
			str = unitInfo.ToString();
			return res;
		}

		public static StandardDriverStatusCode SetDataBuffer(DriverHandle handle, Velbebex.Common.DalDefinitions.Definitions.Channel channel, short[] buffer, uint segmentIndex, Velbebex.Common.DalDefinitions.Definitions.DownSamplingMode mode)
		{
			// The length comes from the array, and null passes length 0.
			return SetDataBuffer(handle, channel, buffer, buffer != null ? buffer.Length : 0, segmentIndex, mode);
		}

		public static StandardDriverStatusCode SetDataBuffers(DriverHandle handle, Velbebex.Common.DalDefinitions.Definitions.Channel channel, short[] bufferMax, short[] bufferMin, Velbebex.Common.DalDefinitions.Definitions.DownSamplingMode mode)
		{
			// Both null sends null buffers with length 0; this wrapper always uses segment index
			// 0.
			if (bufferMax == null && bufferMin == null)
			{
				return SetDataBuffers(handle, channel, null, null, 0, 0, mode);
			}

			// Throws before any driver call. Example: 1000 and 1000 elements pass length 1000,
			// while 1000 and 500, or one null, throw ArgumentException.
			if (bufferMax == null || bufferMin == null || bufferMax.Length != bufferMin.Length)
			{
				throw new ArgumentException("bufferMax and bufferMin must either be both null or have to be same length");
			}

			return SetDataBuffers(handle, channel, bufferMax, bufferMin, bufferMax.Length, 0, mode);
		}
		#endregion
		/// <summary>
		/// Builds one driver block per input block from its TriggerConditions array and rewrites
		/// each condition's Source in that array through TranslateToPS4000AChannel. A null input
		/// returns null, which the caller counts as zero blocks.
		/// </summary>
		private static PS4000A_TriggerConditionBlock[] ToDriverTriggerConditions(Velbebex.Common.DalDefinitions.TriggerConditionBlock[] conditions)
		{
			PS4000A_TriggerConditionBlock[] dr_conditions = null;
			short numConditionBlocks = (short)(conditions != null ? conditions.Length : 0);
			if (conditions != null)
			{
				dr_conditions = new PS4000A_TriggerConditionBlock[numConditionBlocks];

				for (int cndIndex = 0; cndIndex < numConditionBlocks; cndIndex++)
				{
					dr_conditions[cndIndex].Conditions = conditions[cndIndex].TriggerConditions;
					dr_conditions[cndIndex].numConditions = (short) dr_conditions[cndIndex].Conditions.Length;
					
					for (int cIndex = 0; cIndex < dr_conditions[cndIndex].numConditions; cIndex++)
					{
						dr_conditions[cndIndex].Conditions[cIndex].Source = Velbebex.Common.DalDefinitions.Definitions.TranslateToPS4000AChannel(
							dr_conditions[cndIndex].Conditions[cIndex].Source);
					}
				}
			}
			return dr_conditions;
		}

		public static StandardDriverStatusCode SetTriggerChannelConditions(DriverHandle handle, Velbebex.Common.DalDefinitions.TriggerConditionBlock[] conditionBlocks)
		{
			PS4000A_TriggerConditionBlock[] driverConditions = ToDriverTriggerConditions(conditionBlocks);
			short numConditionBlocks = (short)(driverConditions != null ? driverConditions.Length : 0);
					
			short j = 0;
			StandardDriverStatusCode res;

			// A null or empty array takes the pure CLEAR path.
			var cndInfo = numConditionBlocks == 0 ? PS4000A_ConditionInfo.PS4000A_CLEAR : PS4000A_ConditionInfo.PS4000A_CLEAR | PS4000A_ConditionInfo.PS4000A_ADD;

			// Trace with three blocks: call 1 sends block 0 with CLEAR|ADD, call 2 sends block 1
			// with ADD, and call 3 sends block 2 with ADD. The loop stops early at the first
			// non-Ok status and returns it. With zero blocks there is exactly one call (CLEAR,
			// null, 0), after which j is 1 and the loop exits.
			do
			{
				// The test is against CLEAR alone, so CLEAR|ADD (3) takes the block's conditions
				// and uses their Length as the count.
				var cnd = cndInfo == PS4000A_ConditionInfo.PS4000A_CLEAR ? null : driverConditions[j].Conditions;
				res = SetTriggerChannelConditions(handle,
							cnd,
							cndInfo == PS4000A_ConditionInfo.PS4000A_CLEAR ? (short)0 : (short)cnd.Length,
							cndInfo);
				
				// From the second call on, blocks are appended with ADD only, so earlier blocks
				// stay in place.
				cndInfo = PS4000A_ConditionInfo.PS4000A_ADD;
				j++;

			} while (res == StandardDriverStatusCode.Ok && j < numConditionBlocks);

			return res;
		}

		/// <summary>
		/// Builds one block with a single Cnd_True condition for the channel's trigger source and
		/// sends it, replacing all existing conditions. A channel not listed in the switch adds no
		/// condition, so one block with nothing added is sent.
		/// </summary>
		public static StandardDriverStatusCode SetTriggerSource(DriverHandle handle, Definitions.Channel channel)
		{
			var conditions = new Velbebex.Common.DalDefinitions.TriggerConditionBlock();

			switch (channel)
			{ //Sets up triggers that fire on True Channel A/B/C/D, following external trigger section.
				case Definitions.Channel.A: conditions.Add(Definitions.TriggerSource.A, Definitions.TriggerState.Cnd_True); break;
				case Definitions.Channel.B: conditions.Add(Definitions.TriggerSource.B, Definitions.TriggerState.Cnd_True); break;
				case Definitions.Channel.C: conditions.Add(Definitions.TriggerSource.C, Definitions.TriggerState.Cnd_True); break;
				case Definitions.Channel.D: conditions.Add(Definitions.TriggerSource.D, Definitions.TriggerState.Cnd_True); break;
				case Definitions.Channel.External: conditions.Add(Definitions.TriggerSource.External, Definitions.TriggerState.Cnd_True); break;
				case Definitions.Channel.Aux:
					conditions.Add(Definitions.TriggerSource.Auxiliary, Definitions.TriggerState.Cnd_True);
					break;
			}

			return SetTriggerChannelConditions(handle, new Velbebex.Common.DalDefinitions.TriggerConditionBlock[] { conditions });
		}


		#region Properties

		public static string FileName
		{
			// Looks the library up by the same name the static constructor loads.
			get { return DriverTools.FindLibrary(driverDllName); }
		}

		public static Version Version
		{
			get
			{
				string verString;
				// Queries with handle 0 and ignores the returned status; if the wrapper fails,
				// verString is null when it is passed to ParseVersionString.
				GetUnitInfo(new DriverHandle(0), out verString, Velbebex.Common.DalDefinitions.InfoType.VelbebexDriverVersion);
				return DriverTools.ParseVersionString(verString);
			}
		}
		#endregion
	}
}
