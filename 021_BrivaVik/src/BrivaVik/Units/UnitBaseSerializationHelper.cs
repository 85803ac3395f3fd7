/*
 * Stands in for a unit definition during .NET deserialization: the private constructor reads a
 * stored save-id character, then GetRealObject returns the shared UnitBase registered under that
 * character.
 */
using System;
using System.Runtime.Serialization;

namespace BrivaVik.Units
{
	[Serializable]
	internal class UnitBaseSerializationHelper : ISerializable, IObjectReference
	{
		private readonly char _unitChar;

		private UnitBaseSerializationHelper(SerializationInfo info, StreamingContext ctxt)
		{
			_unitChar = info.GetChar(PDS.Strings.a(3865));
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
		}

		object IObjectReference.GetRealObject(StreamingContext context)
		{
			return UnitBase.UnitsBySaveId[_unitChar];
		}
	}
}
