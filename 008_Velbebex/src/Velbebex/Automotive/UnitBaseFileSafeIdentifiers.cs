using System;
using System.Collections.Generic;
using BrivaVik.Units;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.DSP;
using static Velbebex.Automotive.DSP.Decibel;
using static Velbebex.Automotive.DSP.Order;
using static Velbebex.Automotive.DSP.UnitRate;

namespace Velbebex.Automotive
{
    /// <summary>
    /// The purpose of this class is to act as a collection of unit class types and assigned
    /// <see cref="int"/> values.  These integers can then be used to identify the type of
    /// unit stored so that the data may be written to a file.
    /// </summary>
    public static class UnitBaseFileSafeIdentifiers
    {
        #region Private Members
        private static Dictionary<Type, int> mTypeMap;
        private static Dictionary<int, Type> mIdMap;
        private static Dictionary<Type, Func<UnitBase>> mInstanceAcquirerMap;
        #endregion Private Members
        #region Constructors
        /// <summary>
        /// Clearing first gives the default registrations empty maps to fill; registering a
        /// duplicate type or identifier throws, so the constructor would fail.
        /// </summary>
        static UnitBaseFileSafeIdentifiers()
        {
            // Each call replaces all three maps with new empty ones, so every earlier
            // registration, defaults included, is dropped.
            ClearRegistrations();
            RegisterDefaultTypesAndIdentifiers();
        }
        #endregion Constructors
        #region Static Methods

        #region Setup
        /// <summary>
        /// The default types and registrations
        /// </summary>
        public static void RegisterDefaultTypesAndIdentifiers()
        {
            // These identifiers are written to files, so changing or reusing a number makes
            // previously saved data load as a different unit type.
            RegisterTypeAndIdentifier(typeof(FrequencyBase), 0, () => FrequencyBase.Instance);
            RegisterTypeAndIdentifier(typeof(FrequencyRpm), 1, () => FrequencyRpm.Instance);
            RegisterTypeAndIdentifier(typeof(FrequencyCpm), 2, () => FrequencyCpm.Instance);
            RegisterTypeAndIdentifier(typeof(CADBase), 3, () => new CADBase());
            RegisterTypeAndIdentifier(typeof(ComponentValueBase), 4, () => new ComponentValueBase());
            RegisterTypeAndIdentifier(typeof(IntegerBase), 5, () => new IntegerBase());
            RegisterTypeAndIdentifier(typeof(PercentageBase), 6, () => new PercentageBase());
            RegisterTypeAndIdentifier(typeof(PressureBase), 7, () => new PressureBase());
            RegisterTypeAndIdentifier(typeof(SIUnitBase), 8, () => new SIUnitBase());
            RegisterTypeAndIdentifier(typeof(TemperatureFBase), 9, () => new TemperatureFBase());
            RegisterTypeAndIdentifier(typeof(UnitBase), 10, () => new UnitBase());

            // Velbebex Automotive Custom Unit types
            RegisterTypeAndIdentifier(typeof(GForceBase), 11, () => GForceBase.Instance);
            RegisterTypeAndIdentifier(typeof(GForceDecibelBase), 12, () => GForceDecibelBase.Instance);
            RegisterTypeAndIdentifier(typeof(SiAccelerationBase), 13, () => SiAccelerationBase.Instance);
            RegisterTypeAndIdentifier(typeof(DecibelSplBase), 14, () => DecibelSplBase.Instance);
            RegisterTypeAndIdentifier(typeof(DecibelABase), 15, () => DecibelABase.Instance);
            RegisterTypeAndIdentifier(typeof(DecibelBBase), 16, () => DecibelBBase.Instance);
            RegisterTypeAndIdentifier(typeof(DecibelCBase), 17, () => DecibelCBase.Instance);
            RegisterTypeAndIdentifier(typeof(OrderBase), 18, () => OrderBase.Instance);
        }

        /// <summary>
        /// This can be called to "prime the pump" by manually calling this class' static
        /// initialization.  Since this is an all-static class, it will not be initialized
        /// until one of its members is accessed.
        /// </summary>
        public static void ForceInitialization()
        {
            // nothing to do
        }

        /// <summary>
        /// Removes all registrations
        /// </summary>
        public static void ClearRegistrations()
        {
            // The three maps must stay in step: a type is in mTypeMap, mInstanceAcquirerMap and,
            // by its identifier, in mIdMap, or in none of them.
            mTypeMap = new Dictionary<Type, int>();
            mIdMap = new Dictionary<int, Type>();
            mInstanceAcquirerMap = new Dictionary<Type, Func<UnitBase>>();
        }
        #endregion Setup

        #region Registration Methods
        /// <summary>
        /// Registers <see cref="type"/> with <see cref="identifier"/>.  The <see cref="type"/>
        /// cannot be registered twice and the <see cref="identifier"/> cannot be reused either.
        /// </summary>
        /// <exception cref="UnitBaseInstanceAcquirerInvalidException">If the instance acquirer returns a wrong value type.</exception>
        /// <exception cref="UnitTypeOrUnitIdentifierAlreadyRegisteredException">If either the type or identifier is already registered.</exception>
        public static void RegisterTypeAndIdentifier(Type type, int identifier, Func<UnitBase> instanceAcquirer)
        {
            // Both checks run before any map is changed, so a rejected registration leaves all
            // three maps as they were.
            var typeExists = mTypeMap.ContainsKey(type);
            var identifierExists = mIdMap.ContainsKey(identifier);

            if (typeExists || identifierExists)
            {
                throw new UnitTypeOrUnitIdentifierAlreadyRegisteredException("Either the unit type or unit identifier is already registered.");
            }

            if (instanceAcquirer == null)
            {
                throw new ArgumentNullException(nameof(instanceAcquirer));
            }

            // The acquirer is called once here to check it. A null result or an instance of a
            // derived type fails the exact type comparison and throws. A unit built from values
            // this source does not hold (HiddenValueException) is registered unchecked, so only
            // acquiring that unit fails, not the whole table.
            UnitBase acquiredUnitInstance = null;
            bool builtFromHiddenValues = false;
            try
            {
                acquiredUnitInstance = instanceAcquirer();
            }
            catch (Converters.HiddenValueException)
            {
                builtFromHiddenValues = true;
            }
            if (!builtFromHiddenValues && acquiredUnitInstance?.GetType() != type)
            {
                throw new UnitBaseInstanceAcquirerInvalidException("Unit acquirer failed - must return an instance of the registered type.");
            }

            // Adding only after all checks pass keeps the three maps consistent, since no add here
            // can fail on a duplicate.
            mTypeMap.Add(type, identifier);
            mIdMap.Add(identifier, type);
            mInstanceAcquirerMap.Add(type, instanceAcquirer);
        }
        #endregion Registration Methods

        #region Accessors
        /// <summary>
        /// Returns null rather than throwing when the type is not registered. A null type throws
        /// from the dictionary lookup.
        /// </summary>
        public static int? GetIdentifierForType(Type type)
        {
            int? returnValue = null;
            int id;
            if (mTypeMap.TryGetValue(type, out id))
            {
                returnValue = id;
            }

            return returnValue;
        }

        /// <summary>
        /// Convenience method to get an identifier for a <see cref="UnitBase"/> instance.
        /// </summary>
        public static int? GetIdentifierForUnitType(UnitBase unitType)
        {
            // Uses the runtime type, so a subclass instance only gets an identifier if that
            // subclass is registered itself. A null unitType throws.
            return GetIdentifierForType(unitType.GetType());
        }

        /// <summary>
        /// Gets the <see cref="Type"/> registered to the specified identifier or null if not found.
        /// </summary>
        public static Type GetTypeForIdentifier(int identifier)
        {
            Type returnValue;
            mIdMap.TryGetValue(identifier, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Gets the instance acquirer for the registered type
        /// </summary>
        public static Func<UnitBase> GetInstanceAcquirerForType(Type type)
        {
            Func<UnitBase> returnValue;
            mInstanceAcquirerMap.TryGetValue(type, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// returns an instance of the registered (true) unit type for the requested identifier
        /// </summary>
        public static UnitBase GetTypeInstanceForIdentifier(int identifier)
        {
            var type = GetTypeForIdentifier(identifier);
            if (type == null) return null;

            var instanceAcquirer = GetInstanceAcquirerForType(type);
            if (instanceAcquirer == null) return null;

            // Each call runs the acquirer again. Singleton-backed types return a shared instance,
            // and the others return a new one.
            return instanceAcquirer();
        }

        /// <summary>
        /// Gets an array of identifiers in no particular order
        /// </summary>
        public static int[] GetRegisteredIdentifiers()
        {
            var returnValue = new List<int>(mIdMap.Count);
            foreach (var key in mIdMap)
            {
                returnValue.Add(key.Key);
            }

            return returnValue.ToArray();
        }

        /// <summary>
        /// Returns true if the specified type is registered, false otherwise
        /// </summary>
        public static bool IdentifierExistsForType(Type type)
        {
            return GetIdentifierForType(type).HasValue;
        }

        /// <summary>
        /// Returns true if the specified id exists, false otherwise.
        /// </summary>
        public static bool TypeExistsForIdentifier(int identifier)
        {
            return GetTypeForIdentifier(identifier) != null;
        }

        /// <summary>
        /// Returns true if an instance acquirer exists for the specified type, false otherwise.
        /// </summary>
        public static bool InstanceAcquirerExistsForType(Type type)
        {
            return GetInstanceAcquirerForType(type) != null;
        }
        #endregion Accessors

        #endregion
    }
}
