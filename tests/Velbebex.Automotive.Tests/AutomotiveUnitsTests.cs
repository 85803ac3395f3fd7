using System;
using System.IO;
using System.Linq;
using BrivaVik.Units;
using MelnoZa.Common;
using Velbebex.Automotive.AutomotiveUnits;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.Exceptions;
using Xunit;

namespace Velbebex.Automotive.Tests
{
    /// <summary>
    /// The automotive units: file-safe unit identifiers and unit save ids written to a file and
    /// read back, and the rpm/mph display units.
    /// </summary>
    public class AutomotiveUnitsTests
    {
        [Fact]
        public void FileSafeIdentifiersWriteAndReadBackTheirUnitTypes()
        {
            int[] ids = UnitBaseFileSafeIdentifiers.GetRegisteredIdentifiers();
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                foreach (int id in ids) writer.Write(id);
            }

            stream.Position = 0;
            using (var reader = new BinaryReader(stream))
            {
                foreach (int id in ids)
                {
                    Type unitType = UnitBaseFileSafeIdentifiers.GetTypeForIdentifier(reader.ReadInt32());
                    Assert.Equal(id, UnitBaseFileSafeIdentifiers.GetIdentifierForType(unitType));
                }
            }
            Assert.Equal(19, ids.Length);
            Assert.Same(FrequencyRpm.Instance, UnitBaseFileSafeIdentifiers.GetTypeInstanceForIdentifier(1));
            Assert.Same(GForceBase.Instance, UnitBaseFileSafeIdentifiers.GetTypeInstanceForIdentifier(11));
            Assert.Equal(14, UnitBaseFileSafeIdentifiers.GetIdentifierForUnitType(Decibel.DecibelSplBase.Instance));
            // The integer unit's texts are hidden values: only acquiring that unit fails.
            Assert.Throws<Converters.HiddenValueException>(() => UnitBaseFileSafeIdentifiers.GetTypeInstanceForIdentifier(5));
        }

        [Fact]
        public void IdentifiersCannotBeRegisteredTwice()
        {
            Assert.Throws<UnitTypeOrUnitIdentifierAlreadyRegisteredException>(
                () => UnitBaseFileSafeIdentifiers.RegisterTypeAndIdentifier(typeof(Order.OrderBase), 99, () => Order.OrderBase.Instance));
            Assert.Throws<UnitTypeOrUnitIdentifierAlreadyRegisteredException>(
                () => UnitBaseFileSafeIdentifiers.RegisterTypeAndIdentifier(typeof(UnitLiters), 18, () => null));
            Assert.Null(UnitBaseFileSafeIdentifiers.GetTypeForIdentifier(99));
        }

        [Fact]
        public void SavedUnitIdsLoadBackAsTheSameUnits()
        {
            var units = UnitTools.GetKnownUnitTypes().Concat(new[] { new UnitLiters().Base }).ToArray();

            foreach (UnitBase unit in units)
            {
                var stream = new MemoryStream();
                using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
                {
                    unit.Save(writer);
                }
                stream.Position = 0;
                char saveId = new BinaryReader(stream).ReadChar();

                UnitBase loaded = UnitBase.UnitsBySaveId[saveId];
                Assert.Equal(unit.GetType(), loaded.GetType());
                Assert.Equal(unit.Symbol, loaded.Symbol);
            }
            Assert.Equal("L", new UnitLiters().Base.Symbol);
        }

        [Fact]
        public void RpmAndMphShowOneDecimalWithTheirSymbol()
        {
            Assert.Equal("1500 RPM", new UnitRpm { Value = 1500 }.ToString());
            Assert.Equal("12.3 Mph", new UnitMph().ToString(12.34));
            Assert.Equal("2 CC", new UnitCC { Value = 2.0 }.ToString());
        }
    }
}
