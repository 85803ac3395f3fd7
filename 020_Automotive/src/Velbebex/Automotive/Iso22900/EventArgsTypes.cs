/*
 * Event argument types for logical link, communication primitive and module state changes, for
 * errors and for results. Each type copies its value once in an internal constructor and exposes
 * it read-only, so only this assembly can create them.
 */
namespace Velbebex.Automotive.Iso22900 {
	using System;
	using Types;

	public class ComLogicalLinkStateChangedEventArgs : EventArgs {
		private readonly ComLogicalLinkState state;

		internal ComLogicalLinkStateChangedEventArgs(ComLogicalLinkState state) {
			this.state = state;
		}

		public ComLogicalLinkState State => this.state;
	}

	public class ComPrimitiveStateChangedEventArgs : EventArgs {
		private readonly ComPrimitiveState state;

		internal ComPrimitiveStateChangedEventArgs(ComPrimitiveState state) {
			this.state = state;
		}

		public ComPrimitiveState State => this.state;
	}

	public class ErrorEventArgs : EventArgs {
		private readonly EventError errorCodeId;
		private readonly uint extraErrorInfoId;

		/// <summary>
		/// Only the error code and the extra info of the error record are kept.
		/// </summary>
		internal ErrorEventArgs(ErrorStruct eventArgs) {
			this.errorCodeId = eventArgs.ErrorCode;
			this.extraErrorInfoId = eventArgs.ExtraInfo;
		}

		public EventError ErrorCodeId => this.errorCodeId;

		public uint ExtraErrorInfoId => this.extraErrorInfoId;
	}

	public class ModuleStateChangedEventArgs : EventArgs {
		private readonly ModuleState state;

		internal ModuleStateChangedEventArgs(ModuleState state) {
			this.state = state;
		}

		public ModuleState State => this.state;
	}

	public class ResultEventArgs : EventArgs {
		private readonly ResultData result;

		internal ResultEventArgs(ResultData result) {
			this.result = result;
		}

		public ResultData Result => this.result;
	}
}
