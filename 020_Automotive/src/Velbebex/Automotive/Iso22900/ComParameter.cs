/*
 * Models one communication parameter as an abstract base that holds id, parameter class and data
 * type, with ComParameter<T> subclasses supplying typed values. CreateFromStruct turns a native
 * ComParamStruct into the subclass matching its data type, and ToStruct goes the other way,
 * filling Data from GetNativeValue; ComLogicalLink uses both to read and write link parameters.
 */
using Velbebex.Automotive.Iso22900.Types;
using System;
using System.Runtime.InteropServices;

namespace Velbebex.Automotive.Iso22900;

public abstract class ComParameter
{
    private uint parameterId;

    private Velbebex.Automotive.Iso22900.Types.PduParameterClass parameterClass;

    private ParameterDataType dataType;

    public uint Id
    {
        get
        {
            return parameterId;
        }
        protected set
        {
            parameterId = value;
        }
    }

    public PduParameterClass Class
    {
        get
        {
            return parameterClass;
        }
        protected set
        {
            parameterClass = value;
        }
    }

    public ParameterDataType ParameterDataType
    {
        get
        {
            return dataType;
        }
        protected set
        {
            dataType = value;
        }
    }


    public abstract object GetValue();

    public abstract void SetValue(object value);

    internal static ComParameter CreateFromStruct(ComParamStruct param)
    {
        // For example, PDU_PT_UNUM16 yields ComParameter<ushort> and PDU_PT_LONGFIELD yields
        // ComParameter<uint[]>; any data type outside the nine listed throws ArgumentException.
        return param.DataType switch
        {
            ParameterDataType.PDU_PT_UNUM8 => new ComParameter<byte>(param),
            ParameterDataType.PDU_PT_SNUM8 => new ComParameter<sbyte>(param),
            ParameterDataType.PDU_PT_UNUM16 => new ComParameter<ushort>(param),
            ParameterDataType.PDU_PT_SNUM16 => new ComParameter<short>(param),
            ParameterDataType.PDU_PT_UNUM32 => new ComParameter<uint>(param),
            ParameterDataType.PDU_PT_SNUM32 => new ComParameter<int>(param),
            ParameterDataType.PDU_PT_BYTEFIELD => new ComParameter<byte[]>(param),
            ParameterDataType.PDU_PT_STRUCTFIELD => new ComParameter<IStructField[]>(param),
            ParameterDataType.PDU_PT_LONGFIELD => new ComParameter<uint[]>(param),
            _ => throw new ArgumentException($"E_PDU_PT value {(uint)param.DataType} does not conform to ISO-22900:2022. This is an error in the D-PDU API, not VelbebexDiagnostics."),
        };
    }

    internal ComParamStruct ToStruct()
    {
        ComParamStruct param = new ComParamStruct
        {
            ParameterClass = Class,
            DataType = ParameterDataType,
            Id = Id,
            Data = GetNativeValue()
        };
        return param;
    }

    /// <summary>
    /// Returns the value as an unmanaged pointer; ToStruct and ComLogicalLink.SetComParameter place
    /// it in a struct's Data field.
    /// </summary>
    internal abstract IntPtr GetNativeValue();
}
