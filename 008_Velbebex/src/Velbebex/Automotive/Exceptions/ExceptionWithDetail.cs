/*
 * Declares three serializable exception types for the Automotive layer. Each has the usual
 * constructors: parameterless, message, message with inner exception, and serialization. None
 * holds data beyond what Exception itself carries.
 */
using System;

#region public class UnitTypeOrUnitIdentifierAlreadyRegisteredException : Exception

namespace Velbebex.Automotive.Exceptions
{
    /// <summary>
    /// The [Serializable] attribute and the protected constructor below let instances pass through
    /// serialization; the same pattern repeats in the two types that follow.
    /// </summary>
    [Serializable]
    public class UnitTypeOrUnitIdentifierAlreadyRegisteredException : Exception
    {
        public UnitTypeOrUnitIdentifierAlreadyRegisteredException()
        {
        }

        public UnitTypeOrUnitIdentifierAlreadyRegisteredException(string message)
            : base(message)
        {
        }

        public UnitTypeOrUnitIdentifierAlreadyRegisteredException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; any field added to the class would also
        /// need restoring here and saving in an override of GetObjectData.
        /// </summary>
        protected UnitTypeOrUnitIdentifierAlreadyRegisteredException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
#endregion

#region public class UnitBaseInstanceAcquirerInvalidException : Exception
namespace Velbebex.Automotive.Exceptions
{
    /// <summary>
    /// Same four constructors as the type above, with the message and inner exception passed
    /// straight to Exception.
    /// </summary>
    [Serializable]
    public class UnitBaseInstanceAcquirerInvalidException : Exception
    {
        public UnitBaseInstanceAcquirerInvalidException()
        {
        }

        public UnitBaseInstanceAcquirerInvalidException(string message)
            : base(message)
        {
        }

        public UnitBaseInstanceAcquirerInvalidException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected UnitBaseInstanceAcquirerInvalidException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
#endregion

#region public class VehicleTypeDefinitionInvalidException : Exception
namespace Velbebex.Automotive.Exceptions
{
    /// <summary>
    /// Same four constructors again; callers pick the type to throw, and each carries only a
    /// message and an optional inner exception.
    /// </summary>
    [Serializable]
    public class VehicleTypeDefinitionInvalidException : Exception
    {
        public VehicleTypeDefinitionInvalidException()
        {
        }

        public VehicleTypeDefinitionInvalidException(string message)
            : base(message)
        {
        }

        public VehicleTypeDefinitionInvalidException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected VehicleTypeDefinitionInvalidException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

    }
}
#endregion
