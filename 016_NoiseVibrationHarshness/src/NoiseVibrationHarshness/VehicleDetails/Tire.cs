/*
 * Models a tire either by its size code or by its overall diameter. Width is in mm, profile is a
 * percentage, and rim and diameter are in inches; sidewall height, diameter and circumference are
 * derived from these values. Create parses user text with two regexes and falls back to a
 * 225/40R18 default, and Validate uses the same regexes. Each constructor sets the dimension
 * fields before calling ToString, because that string is the key TireCorrectionFactorsLookup uses
 * for the correction value. Binary and XML readers and writers persist the same fields.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using NoiseVibrationHarshness.DataTypes;
using System.Text.RegularExpressions;

namespace NoiseVibrationHarshness.VehicleDetails
{
    /// <summary>
    /// Class containing all dimensions for a tire.
    /// </summary>
    [ImmutableObject(true)]
    public class Tire
    {
        #region Constants

        public const double MmInAnInch = 25.4; //!< Number of Millimeters in 1 Inch

        public const int DefaultTireWidth = 225;    //!< Default Width [mm] @since 1.0.6 Enhancement

        public const int DefaultTireProfile = 40;   //!< Default Profile [%] @since 1.0.6 Enhancement

        public const int InchesInOneFoot = 12; //!< Number of Inches in 1 Foot

        /// <summary>
        /// Rim size for the default constructor, which gives the fallback tire 225/40R18.
        /// </summary>
        private const int DefaultRimDiameterInInches = 18;

        #endregion

        #region RegEx fields

        private static readonly string DecimalSeparatorRegExString = 
            System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator == "." ? @"\." : 
                                                                System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

        /// <summary>
        /// Anchored at both ends: a 2–3 digit width, '/', a 2 digit profile, 'R', then a 2 digit
        /// rim with an optional single decimal digit. Examples: 225/40R18, or 225/40R18.5 where the
        /// separator is a dot.
        /// </summary>
        private static readonly Regex TireSizeRegEx = 
            new Regex(@"(?<width>^\d{2,3})/(?<profile>\d{2})R(?<size>\d{2}(" + DecimalSeparatorRegExString + @"\d{1})?$)", RegexOptions.Compiled);

        /// <summary>
        /// Matches an overall diameter of 2–3 digits, with an optional single decimal digit,
        /// followed by an inch mark, for example 28.5".
        /// </summary>
        private static readonly Regex TireDiameterRegEx = 
            new Regex(@"^\d{2,3}(" + DecimalSeparatorRegExString + @"\d{1})?\""$");

        #endregion

        /// <summary>
        /// Set only by the diameter constructor. When it is present, Diameter returns it and
        /// ToString uses the diameter form.
        /// </summary>
        private double? JustDiameter;   //!< used if only the tire diameter is evaluated @since 1.0.6.934

        private double RimDiameterField;
        private int WidthField, ProfileField;

        private double TireCorrectionField;

        public Tire(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
            : this(DefaultTireWidth, DefaultTireProfile, DefaultRimDiameterInInches, tireCorrectionFactorsLookup)
        {
        }

        public Tire(int width, int profile, double rimDiameter, TireCorrectionFactorsLookup correctionFactorsLookup)
        {
            RimDiameterField = rimDiameter;
			WidthField = width;
            ProfileField = profile;

            TireCorrection = correctionFactorsLookup.GetTireCorrectionValue(ToString());
        }

        /// <summary>
        /// Width 225 and profile 90 are fixed, and the rim is back-calculated from the diameter.
        /// Example: for 28.0 the sidewall is 225 × 0.9 / 25.4 ≈ 7.972, so the rim is 28.0 − 15.945
        /// ≈ 12.055.
        /// </summary>
        public Tire(double diameter, TireCorrectionFactorsLookup correctionFactorsLookup)
        {
            JustDiameter = diameter;

            ProfileField = 90;
            WidthField = DefaultTireWidth;

            // Diameter returns JustDiameter here because it was assigned above. Reading it earlier
            // would compute the diameter from a zero rim.
            RimDiameterField = Diameter - ( SideWallHeight * 2d );

            TireCorrection = correctionFactorsLookup.GetTireCorrectionValue(ToString());
        }

        /// <summary>
        /// Fields are read in the order WriteBinary writes them. The rim is stored as an Int32, so
        /// a fractional rim is lost. JustDiameter is never set on this path, so a diameter-only
        /// tire comes back in the sized form. The correction is read from the stream only when
        /// includeCorrectionFactor is true; otherwise it is looked up again.
        /// </summary>
        public Tire(BinaryReader reader, bool includeCorrectionFactor, TireCorrectionFactorsLookup correctionFactorsLookup)
        {
            WidthField = reader.ReadInt32();
            ProfileField = reader.ReadInt32();
            RimDiameterField = reader.ReadInt32();

            TireCorrection = includeCorrectionFactor ? reader.ReadDouble() : correctionFactorsLookup.GetTireCorrectionValue(ToString());
        }

        /// <summary>
        /// GetElementsByTagName collects every Tyre descendant in document order, and the
        /// TirePosition value is the index. An index with no node yields null, which readXmlNode
        /// turns into the default tire.
        /// </summary>
        public static Tire ReadSingleTireXml(XmlElement reader, TireCorrectionFactorsLookup tireCorrectionFactorsLookup, TirePosition tirePosition)
        {
            var tireParameters = reader.GetElementsByTagName("Tyre");

            return readXmlNode(tireParameters[(int) tirePosition], tireCorrectionFactorsLookup);
        }

        public double RimDiameter => RimDiameterField;

        public int Width => WidthField;

        public int Profile => ProfileField;

        /// <summary>
        /// Diameter is in inches, so dividing by 12 gives feet. For 225/40R18: diameter ≈ 25.087,
        /// so circumference ≈ π × 25.087 / 12 ≈ 6.568.
        /// </summary>
        public double Circumference => Math.PI * Diameter / InchesInOneFoot;

        public double Diameter => JustDiameter ?? calculateDiameter();


        /// <summary>
        /// Width times the profile fraction gives the sidewall in millimetres, which is then
        /// converted to inches. Widths below 100 are taken as already in inches and are not
        /// divided. Example: 225 × 0.40 / 25.4 ≈ 3.543.
        /// </summary>
        public double SideWallHeight => (Width * (Profile / 100d)) / (Width < 100d ? 1 : MmInAnInch);

        public bool UsingJustDiameterString => JustDiameter.HasValue;

        //@since 1.2.0.1107 tire correction - which was factored out into a separate class
        //to unify tire correction value logic across VA and VIA.
        public double TireCorrection 
        {
            get => TireCorrectionField;
            set => TireCorrectionField = value;
        }

        /// <summary>
        /// The size form is tried first. The inch mark is stripped before the diameter is parsed.
        /// Text that matches neither pattern yields the default tire instead of an error.
        /// </summary>
        public static Tire Create(string tire, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            var matchingTireSize = TireSizeRegEx.Match(tire);

            if (matchingTireSize.Success)
            {
                var width = Convert.ToInt32(matchingTireSize.Groups["width"].Value);
                var profile = Convert.ToInt32(matchingTireSize.Groups["profile"].Value);
                var size = Convert.ToDouble(matchingTireSize.Groups["size"].Value);

                return new Tire(width, profile, size, tireCorrectionFactorsLookup);
            }

            return TireDiameterRegEx.IsMatch(tire) ? new Tire(Convert.ToDouble(tire.Replace("\"", string.Empty)), tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup);
        }

        public static bool Validate(string text)
        {
            return TireSizeRegEx.IsMatch(text) || TireDiameterRegEx.IsMatch(text);
        }

        /// <summary>
        /// The write order must match the BinaryReader constructor. The correction is always
        /// written, so reading this data back needs includeCorrectionFactor set to true to stay
        /// aligned.
        /// </summary>
        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write(Width);
            writer.Write(Profile);
            writer.Write((int) RimDiameter);

            writer.Write(TireCorrection);
        }

        /// <summary>
        /// Rim and diameter use the invariant culture, so the XML reads back with a dot separator
        /// in any culture.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Tyre");
            writer.WriteElementString("TyreWidth", Width.ToString());
            writer.WriteElementString("TyreProfile", Profile.ToString());
            writer.WriteElementString("TyreSize", RimDiameter.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // readXmlNode checks TyreDiameter first, so writing it only for diameter-only tires
            // keeps sized tires from being read back as diameters.
            if (UsingJustDiameterString)
            {
                writer.WriteElementString("TyreDiameter", Diameter.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// SelectNodes("Tyre") matches only direct children of node, while ReadSingleTireXml
        /// searches all descendants. Returns false when the list or the entry at that position is
        /// missing.
        /// </summary>
        public bool WriteSingleTireXml(XmlNode node, TirePosition tirePosition)
        {
            var tireNodes = node.SelectNodes("Tyre");

            return tireNodes != null && writeSingleTireXmlTo(tireNodes[(int)tirePosition]);
        }
        /// <summary>
        /// The result is also the lookup key for the correction value. Examples: 225/40R18 for a
        /// sized tire, or 28.0 followed by an inch mark for a diameter-only tire. The rim uses
        /// default formatting, so a fractional rim prints as, for example, 225/40R18.5 in a culture
        /// that uses a dot.
        /// </summary>
        public override string ToString()
        {
            return !UsingJustDiameterString
                ? string.Format("{0}/{1}R{2}", Width, Profile, RimDiameter)
                : Diameter.ToString("F1") + "\"";
        }

        /// <summary>
        /// Rims within 0.1 count as equal, while width, profile and correction must match exactly.
        /// Whether the tire was built from a diameter is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Tire;

            if (other == null)
            {
                return false;
            }

            // Ignores ToString() comparison when comparing tires.  It could be percistent lack of precision.
            if( Math.Abs( RimDiameter - other.RimDiameter ) < 0.1 )
            {
                if( Width == other.Width && Profile == other.Profile )
                {
                    return TireCorrection.Equals( other.TireCorrection );
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor with 397 wrap on overflow instead of throwing.
            unchecked
            {
                var hashCode = RimDiameter.GetHashCode();
                hashCode = (hashCode * 397) ^ Width;
                hashCode = (hashCode * 397) ^ Profile;
                hashCode = (hashCode * 397) ^ TireCorrection.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// A TyreDiameter element takes precedence over the sized elements. Commas are turned into
        /// dots before an invariant parse, so 18,5 and 18.5 both read as 18.5. Any zero width,
        /// profile or rim yields the default tire.
        /// </summary>
        private static Tire readXmlNode(XmlNode subNodeIndexObj, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            if (subNodeIndexObj == null)
            {
                return new Tire(tireCorrectionFactorsLookup);
            }

            if (subNodeIndexObj.SelectSingleNode("TyreDiameter") != null)
            {
                return new Tire(Convert.ToDouble(subNodeIndexObj.SelectSingleNode("TyreDiameter").InnerText.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), tireCorrectionFactorsLookup);
            }

            var width = Convert.ToInt32(subNodeIndexObj.SelectSingleNode("TyreWidth").InnerText);
            var profile = Convert.ToInt32(subNodeIndexObj.SelectSingleNode("TyreProfile").InnerText);
            var rimDiameter = Convert.ToDouble(subNodeIndexObj.SelectSingleNode("TyreSize").InnerText.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

            return width == 0 || profile == 0 || rimDiameter == 0d
                                       ? new Tire(tireCorrectionFactorsLookup)
                                       : new Tire(width, profile, rimDiameter, tireCorrectionFactorsLookup);
        }

        /// <summary>
        /// Updates the existing width, profile and size elements in place, then brings TyreDiameter
        /// in line with the tire: it is set or added for a diameter-only tire and removed
        /// otherwise. If the node has no owner document, no diameter element is added. Returns
        /// false only when there is no node.
        /// </summary>
        private bool writeSingleTireXmlTo(XmlNode subNodeIndexObj)
        {
            if (subNodeIndexObj != null)
            {
                subNodeIndexObj.SelectSingleNode("TyreWidth").InnerText = Width.ToString();
                subNodeIndexObj.SelectSingleNode("TyreProfile").InnerText = Profile.ToString();
                subNodeIndexObj.SelectSingleNode("TyreSize").InnerText = RimDiameter.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var diameterNode = subNodeIndexObj.SelectSingleNode("TyreDiameter");

                if (UsingJustDiameterString && JustDiameter.HasValue)
                {
                    if (diameterNode == null)
                    {
                        var diameterElement = subNodeIndexObj.OwnerDocument?.CreateElement("TyreDiameter");

                        if (diameterElement != null)
                        {
                            diameterElement.InnerText = ( JustDiameter.Value ).ToString(System.Globalization.CultureInfo.InvariantCulture);

                            subNodeIndexObj.AppendChild(diameterElement);
                        }
                    }
                    else
                    {
                        diameterNode.InnerText = ( JustDiameter.Value ).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    if (diameterNode != null)
                    {
                        subNodeIndexObj.RemoveChild(diameterNode);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rim plus two sidewalls, all in inches: 18 + 2 × 3.543 ≈ 25.087 for 225/40R18.
        /// </summary>
        private double  calculateDiameter()
        {
            return ( RimDiameter ) + ( ( SideWallHeight ) * 2d );
        }
    }
}
