/*
 * Turns one native communication-parameter record into a typed managed value and builds native
 * memory from that value again. The constructor chooses a branch by T, checks that the record's
 * declared data type matches it, and copies the pointed-to data into Value. For the three field
 * types it also keeps the record's Length in ExtraValue. GetNativeValue then switches on the data
 * type saved by the constructor, not on T, and rebuilds the scalar or field record from Value and
 * ExtraValue.
 */
namespace Velbebex.Automotive.Iso22900 {
	using QuavoRix;
	using System;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	public sealed class ComParameter<T> : ComParameter {
		#region Fields

		/// <summary>
		/// Backing store for Value; a sign-extended or reinterpreted copy of the native data, not a
		/// pointer into it.
		/// </summary>
		private T valueStore;
		/// <summary>
		/// Length of a byte, long or struct field record, kept from the constructor so
		/// GetNativeValue can write the same Length back; stays zero for the scalar types.
		/// </summary>
		private uint extraValue;

		#endregion
        #region Constructor(s)
        /// <summary>
        /// Id, Class and the data type are copied before the type check, so they are set even when
        /// CheckDataType throws. Each supported T returns from its own branch, so the throw at the
        /// end is reached only for the other type arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal ComParameter(ComParamStruct param) {
			Id = param.Id;
			Class = param.Type;
			this.ParameterDataType = param.DataType;

			if (typeof(T) == typeof(byte)) {
				CheckDataType(ParameterDataType.PDU_PT_UNUM8, param.DataType);
				// Reads exactly one byte at pData; Convert.ChangeType together with the cast to T
				// is how the concrete value reaches the generic property.
				byte[] converted = IntPtrTools.ToArray<byte>(param.pData, 1);
				this.Value = (T)Convert.ChangeType(converted[0], typeof(T));
                return;
			} else if (typeof(T) == typeof(sbyte)) {
				CheckDataType(ParameterDataType.PDU_PT_SNUM8, param.DataType);
				sbyte[] converted = IntPtrTools.ToArray<sbyte>(param.pData, 1);
				this.Value = (T)Convert.ChangeType(converted[0], typeof(T));
                return;
			} else if (typeof(T) == typeof(short)) {
				CheckDataType(ParameterDataType.PDU_PT_SNUM16, param.DataType);
				// Two raw bytes are decoded in the host byte order by BitConverter, so 0x34, 0x12
				// gives 0x1234 on a little-endian machine.
				var converted = IntPtrTools.ToArray<byte>(param.pData, 2);
				this.Value = (T)Convert.ChangeType(BitConverter.ToInt16(converted, 0), typeof(T));
                return;
			} else if (typeof(T) == typeof(ushort)) {
				CheckDataType(ParameterDataType.PDU_PT_UNUM16, param.DataType);
				var converted = IntPtrTools.ToArray<byte>(param.pData, 2);
				this.Value = (T)Convert.ChangeType(BitConverter.ToUInt16(converted, 0), typeof(T));
                return;
			} else if (typeof(T) == typeof(int)) {
				CheckDataType(ParameterDataType.PDU_PT_SNUM32, param.DataType);
				var converted = IntPtrTools.ToArray<byte>(param.pData, 4);
				this.Value = (T)Convert.ChangeType(BitConverter.ToInt32(converted, 0), typeof(T));
                return;
			} else if (typeof(T) == typeof(uint)) {
				CheckDataType(ParameterDataType.PDU_PT_UNUM32, param.DataType);
				var converted = IntPtrTools.ToArray<byte>(param.pData, 4);
				this.Value = (T)Convert.ChangeType(BitConverter.ToUInt32(converted, 0), typeof(T));
                return;
			} else if (typeof(T) == typeof(byte[])) {
				CheckDataType(ParameterDataType.PDU_PT_BYTEFIELD, param.DataType);
				// The native pointer leads to a record whose Flags value is used as the element
				// count and whose Pointer holds the bytes; its Length is not used for copying.
				var byteField = IntPtrTools.ToStruct<ResponseBlock>(param.pData);
				var converted = IntPtrTools.ToArray<byte>(byteField.Pointer, byteField.Flags);
				this.ExtraValue = byteField.Length;
				// Convert.ChangeType returns the array unchanged here, because its runtime type is
				// already byte[].
				this.Value = (T)Convert.ChangeType(converted, typeof(T));
                return;
			} else if (typeof(T) == typeof(uint[])) {
				CheckDataType(ParameterDataType.PDU_PT_LONGFIELD, param.DataType);
				// Same layout as the byte field, but Flags counts 32-bit elements, so Flags 3
				// copies 12 bytes.
				var longField = IntPtrTools.ToStruct<ConfigBlock>(param.pData);
				var converted = IntPtrTools.ToArray<uint>(longField.Pointer, longField.Flags);
				this.ExtraValue = longField.Length;
				this.Value = (T)Convert.ChangeType(converted, typeof(T));
                return;
			} else if (typeof(T) == typeof(IStructField[])) {
				CheckDataType(ParameterDataType.PDU_PT_STRUCTFIELD, param.DataType);
				// Count gives the number of elements, and StructType picks which struct layout is
				// copied from Pointer.
				var structField = IntPtrTools.ToStruct<NestedBuffer>(param.pData);
#pragma warning disable IDE0072 // Add missing cases - not really required
				// An unrecognized StructType yields an empty array rather than an exception, so
				// callers may see zero entries for a valid parameter.
				IStructField[] structData = structField.StructType switch {
					StructFieldType.AccessTiming => IntPtrTools.ToArray<StructFieldAccessTiming>(structField.Pointer, structField.Count).Cast<IStructField>().ToArray(),
					StructFieldType.SessionTiming => IntPtrTools.ToArray<StructFieldSessionTiming>(structField.Pointer, structField.Count).Cast<IStructField>().ToArray(),
					StructFieldType.TlsVersionAndCipher => IntPtrTools.ToArray<StructFieldTlsVersionAndCipher>(structField.Pointer, structField.Count).Cast<IStructField>().ToArray(),
					_ => Array.Empty<IStructField>(),
				};
#pragma warning restore IDE0072 // Add missing cases
				// Only Length is kept; StructType is recovered later from the runtime type of the
				// first element.
				this.ExtraValue = structField.Length;
				this.Value = (T)Convert.ChangeType(structData, typeof(T));
                return;
			}

			throw new InvalidOperationException($"The type {typeof(T).FullName} is not a valid type argument for ComParameter<T>.");
        }
        #endregion
        #region Properties
        public T Value {
			get => this.valueStore;
			set => this.valueStore = value;
		}

		private uint ExtraValue {
			get => this.extraValue;
			set => this.extraValue = value;
		}
        #endregion
        #region Methods
        public override object GetValue() => this.Value;


        public override void SetValue(object value) {
            if (!typeof(T).IsAssignableFrom(value.GetType())) {
				throw new InvalidCastException($"Cannot assign a value of {value.GetType().FullName} to object of type {typeof(T).FullName}.");
            }
            this.Value = (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Returns a newly built native pointer for the current Value; any data type without a case
        /// yields IntPtr.Zero.
        /// </summary>
        internal override IntPtr GetNativeValue() {
			switch (this.ParameterDataType) {
				case ParameterDataType.PDU_PT_UNUM8:
					// Value is converted to the width the native type needs, so a T of byte
					// holding 200 becomes a one-byte buffer holding 200.
					return IntPtrTools.ToPtr((byte)Convert.ChangeType(this.Value, typeof(byte)));
				case ParameterDataType.PDU_PT_SNUM8:
					return IntPtrTools.ToPtr((sbyte)Convert.ChangeType(this.Value, typeof(sbyte)));
				case ParameterDataType.PDU_PT_UNUM16:
					return IntPtrTools.ToPtr((ushort)Convert.ChangeType(this.Value, typeof(ushort)));
				case ParameterDataType.PDU_PT_SNUM16:
					return IntPtrTools.ToPtr((short)Convert.ChangeType(this.Value, typeof(short)));
				case ParameterDataType.PDU_PT_UNUM32:
					return IntPtrTools.ToPtr((uint)Convert.ChangeType(this.Value, typeof(uint)));
				case ParameterDataType.PDU_PT_SNUM32:
					return IntPtrTools.ToPtr((int)Convert.ChangeType(this.Value, typeof(int)));
				case ParameterDataType.PDU_PT_BYTEFIELD:
					byte[] byteField = (byte[])Convert.ChangeType(this.Value, typeof(byte[]));
					// Flags is taken from the current array length, so a resized Value is written
					// out with its new count, while Length comes back unchanged from ExtraValue.
					ResponseBlock byteFieldData = new ResponseBlock {
						Flags = (uint)byteField.Length,
						Length = ExtraValue,
						Pointer = byteField.ToPtr(0),
					};
					return byteFieldData.ToPtr();
				case ParameterDataType.PDU_PT_LONGFIELD:
					uint[] longField = (uint[])Convert.ChangeType(this.Value, typeof(uint[]));
					ConfigBlock longFieldData = new ConfigBlock() {
						Flags = (uint)longField.Length,
						Length = ExtraValue,
						Pointer = longField.ToPtr(0)
					};
					return longFieldData.ToPtr();
				case ParameterDataType.PDU_PT_STRUCTFIELD:
					// ToArray copies the array, so the casts below work on a separate array.
					IStructField[] structField = ((IStructField[])Convert.ChangeType(this.Value, typeof(IStructField[]))).ToArray();
					NestedBuffer structFieldData = new NestedBuffer {
						Count = (uint)structField.Length,
						Length = ExtraValue
					};
					// All elements are cast to the type of the first one, so an array that mixes
					// struct kinds makes Cast throw InvalidCastException during ToArray.
					Type structType = structField.First().GetType();

					if (structType == typeof(StructFieldAccessTiming)) {
						var structFieldAccTm = structField.Cast<StructFieldAccessTiming>().ToArray();
						structFieldData.StructType = StructFieldType.AccessTiming;
						// ExtraValue is passed to ToPtr here, where the byte and long fields pass
						// 0.
						structFieldData.Pointer = structFieldAccTm.ToPtr((int)ExtraValue);
					} else if (structType == typeof(StructFieldSessionTiming)) {
						var structFieldSessTm = structField.Cast<StructFieldSessionTiming>().ToArray();
						structFieldData.StructType = StructFieldType.SessionTiming;
						structFieldData.Pointer = structFieldSessTm.ToPtr((int)ExtraValue);
					} else if (structType == typeof(StructFieldTlsVersionAndCipher)) {
						var structFieldTls = structField.Cast<StructFieldTlsVersionAndCipher>().ToArray();
						structFieldData.StructType = StructFieldType.TlsVersionAndCipher;
						structFieldData.Pointer = structFieldTls.ToPtr((int)ExtraValue);
					}
					return structFieldData.ToPtr();
				default:
					return IntPtr.Zero;
			}
		}

        /// <summary>
        /// Compares the data type expected for T with the one in the native record; the message
        /// names the record's type first.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void CheckDataType(ParameterDataType dataType, ParameterDataType genericDataType) {
			if (dataType != genericDataType) {
				throw new PduApplicationException($"The specified type {genericDataType} does not match the generic type for {dataType}.");
			}
		}
        #endregion
    }
}
