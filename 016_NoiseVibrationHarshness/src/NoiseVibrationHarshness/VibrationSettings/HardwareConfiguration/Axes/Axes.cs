/*
 * Decides which of three axes a hardware interface uses and stores a chosen interface with those
 * axis flags. AxesCreator enables axes from the interface and sensor, the box mode and the
 * converter's channel flag. Interface.CreateInterface copies a template interface from a list and
 * applies those flags, while LoadXml copies the template found by its saved name and restores the
 * flags from XML. The Axes array is indexed by the Axis enum values 0 to 2, whose names also name
 * the XML elements.
 */
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes
{
    public class AxesCreator
    {
        private readonly NvhBoxMode nvhMode;
        private readonly Velbebex.Devices.IConverter converter;

        public AxesCreator(NvhBoxMode nvhMode, Velbebex.Devices.IConverter converter)
        {
            this.nvhMode = nvhMode;
            this.converter = converter;
        }

        /// <summary>
        /// Index 1 is always enabled. Indexes 0 and 2 need three-axis availability and ThreeAxis
        /// mode, and index 2 also needs IsLessThanThreeChannels to be false. Example: available,
        /// ThreeAxis mode and IsLessThanThreeChannels true give {true, true, false}.
        /// </summary>
        public bool[] CreateAxes(Interface aInterface, SensorInput aSensorInput)
        {
            bool canDo3Axis = SensorInterface.IsThreeAxisAvailable(aInterface, aSensorInput);
            canDo3Axis &= nvhMode == NvhBoxMode.ThreeAxis;
            return new[] { canDo3Axis, true, canDo3Axis && !converter.IsLessThanThreeChannels };
        }
    }

    public class Interface : IDeepCopyable<Interface>, IInterface
    {
        public Interface()
        {
        }

        /// <summary>
        /// Array.Copy fills this instance's own array, so the copy does not share axis flags with
        /// its template. The display name is copied through the field, so an empty one still falls
        /// back to Name.
        /// </summary>
        private Interface(Interface copy)
        {
            Name = copy.Name;
            HardwareOutputCount = copy.HardwareOutputCount;
            _displayName = copy._displayName;
            Array.Copy(copy.Axes, _axes, 3);
        }

        public string Name { get; set; }

        /// <summary>
        /// Null means not yet chosen; the Axes getter then rebuilds a default from
        /// HardwareOutputCount.
        /// </summary>
        private bool[] _axes = new bool[3];

        private string _displayName = string.Empty;

        public string DisplayName
        {
            get { return string.IsNullOrEmpty(_displayName) ? Name : _displayName; }
            set { _displayName = value; }
        }

        public int HardwareOutputCount { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool[] Axes
        {
            get
            {
                // Default: a single hardware output enables only the middle axis, giving {false,
                // true, false}; any other count enables all three.
                if (_axes == null)
                {
                    _axes = new bool[3];
                    _axes[0] = HardwareOutputCount != 1;
                    _axes[1] = true;
                    _axes[2] = HardwareOutputCount != 1;
                }
                return _axes;
            }

            set { _axes = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int AxesCount => Axes.Count(axisEnabled => axisEnabled);

        /// <summary>
        /// Throws if the saved name is empty, and Single throws unless exactly one interface name
        /// starts with it. The match is copied, so loading axes never alters the list entry.
        /// </summary>
        public static Interface LoadXml(XmlNode node, List<Interface> interfaces)
        {
            var interfaceRootNode = XmlHelper.GrabNode(node, "Interface");
            var name = XmlHelper.ReadNode(interfaceRootNode, "InterfaceName", string.Empty);
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("There is no saved interface name");
            }

            var interfaceFound = new Interface(interfaces.Single(i => i.Name.StartsWith(name)));
            interfaceFound.LoadAxes(interfaceRootNode);
            return interfaceFound;
        }

        public static Interface CreateInterface(List<Interface> interfaces, string interfaceNameToFind, SensorInput aSensorInput, AxesCreator axesCreator)
        {
            return CreateInterface(interfaces.Single(i => i.Name.StartsWith(interfaceNameToFind)), aSensorInput, axesCreator);
        }

        public static Interface CreateInterface(Interface aInterface, SensorInput aSensorInput, AxesCreator axesCreator)
        {
            return new Interface(aInterface) { Axes = axesCreator.CreateAxes(aInterface, aSensorInput) };
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 1892733588;
                hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name);
                hashCode = (hashCode * -1521134295) + HardwareOutputCount.GetHashCode();
                // The axis contents are hashed so that interfaces equal under Equals hash alike.
                hashCode = (hashCode * -1521134295) + Axes.Aggregate(0, (h, a) => (h * 2) + (a ? 1 : 0));
                // The step above packs the flags as bits, so {true, true, false} becomes
                // ((0*2+1)*2+1)*2+0 = 6; the enabled count is then mixed in as well.
                hashCode = (hashCode * -1521134295) + AxesCount.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// DisplayName is not compared, so interfaces that differ only in display name are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Interface anInterface && anInterface.Name == Name &&
                   anInterface.HardwareOutputCount == HardwareOutputCount && anInterface.AxesCount == AxesCount &&
                   anInterface.Axes.SequenceEqual(Axes);
        }

        public Interface DeepCopy()
        {
            return new Interface(this);
        }

        public override string ToString()
        {
            return Name;
        }

        public void SaveXml(XmlWriter writer)
        {
            XmlHelper.WriteStartNode(writer, "Interface");
            XmlHelper.WriteNode(writer, "InterfaceName", Name);
            SaveAxes(writer);
            XmlHelper.WriteEndNode(writer);
        }

        private static void WriteAxis(XmlWriter writer, Axis axis, bool value)
        {
            XmlHelper.WriteNode(writer, axis.ToString(), value);
        }

        private static bool ReadAxis(XmlNode node, Axis axis)
        {
            return XmlHelper.ReadNode(node, axis.ToString(), true);
        }

        private void SaveAxes(XmlWriter writer)
        {
            for (int i = 0; i < Axes.Length; i++)
            {
                bool axisValue = Axes[i];
                WriteAxis(writer, (Axis)i, axisValue);
            }
        }

        /// <summary>
        /// If every axis reads back false, Axes is set to null so the getter supplies the
        /// HardwareOutputCount-based default instead of leaving no axis enabled.
        /// </summary>
        private void LoadAxes(XmlNode interfaceRootNode)
        {
            for (int i = 0; i < Axes.Length; i++)
            {
                Axes[i] = ReadAxis(interfaceRootNode, (Axis)i);
            }
            if(AxesCount == 0)
            {
                Axes = null;
            }
        }
    }
}
