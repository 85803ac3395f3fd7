/*
 * Converts model objects into ATFX XML. Static helpers build application_attribute and
 * relation_attribute declaration elements, and each declaration is also queued on an
 * AttributeChecker so it can be validated later. Subclasses supply an Id and their own instance
 * XML, and BuildCheckedXml takes each instance through declaration, serialization and checking, in
 * that order. Shared formatting helpers turn bools, id lists and doubles into the strings written
 * into the XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using AtfxTools.RelationsAndAttributes;

namespace AtfxTools.AtfxElements
{
    /// <summary>
    /// Base for types that can be converted to ATFX elements
    /// </summary>
    public abstract class ElementBase
    {
        public abstract int Id { get; }

        /// <summary>
        /// Builds an application_attribute element and adds only the children whose arguments are
        /// supplied, in the order name, base_attribute, datatype, obligatory, enumeration_type,
        /// length. When a base attribute name is given and the element type is known, the base
        /// model's definition is looked up so that its obligatory status can be inherited.
        /// </summary>
        public static XElement GetApplicationAttribute(
            string elementTypeToWhichThisRelationBelongs,
            AtfxDeclarationsManager declarationsManager,
            AttributeChecker attributeChecker,
            string name = null,
            string baseAttributeName = null,
            ObligatoryStatus? obligatory = null,
            int? length = null,
            OdsDataType? dataType = null,
            Type enumType = null)
        {
            // are we overriding a baseElement.baseAttribute
            var baseElement = AtfxDeclarationsManager.FindElementDefinitionByName(elementTypeToWhichThisRelationBelongs);
            // An unknown element type leaves baseElement null, so baseAttribute stays null, and
            // neither inheritance nor the optional-transition check below takes place.
            var baseElementType = baseElement?.Description;
            var baseAttribute = default(AttributeDefinition);
            if ((baseElementType != null) && !string.IsNullOrEmpty(baseAttributeName))
            {
                baseAttribute = BaseModelCatalog.AttributeDefinitions.FirstOrDefault(a => (a.ElementType == baseElementType) && (a.AttributeName == baseAttributeName));
            }

            var x = ElementBase.NewXElement("application_attribute");
            if (name != null)
            {
                x.Add(ElementBase.NewXElement("name", name));
            }

            if (baseAttributeName != null)
            {
                x.Add(ElementBase.NewXElement("base_attribute", baseAttributeName));
            }

            if (dataType.HasValue)
            {
                x.Add(ElementBase.NewXElement("datatype", AtfxTypeConversion.ConvertOdsDataTypeToString(dataType.Value)));
            }

            // Example: with obligatory null and a base attribute that is Obligatory, "true" is
            // written; with a base attribute that is Optional, no obligatory element is written at
            // all.
            var effectiveObligatory = obligatory;
            if (!effectiveObligatory.HasValue && (baseAttribute != null) && (baseAttribute.Obligatory != ObligatoryStatus.Optional))
            {
                effectiveObligatory = baseAttribute.Obligatory;
            }

            if (effectiveObligatory.HasValue)
            {
                x.Add(ElementBase.NewXElement("obligatory", (effectiveObligatory == AtfxTools.RelationsAndAttributes.ObligatoryStatus.Obligatory) ? "true" : "false"));
            }

            // The requested value is tested here, not effectiveObligatory. Explicitly asking for Optional
            // on an obligatory base attribute is rejected, but that check only runs after the
            // element has been partly built.
            if ((obligatory == AtfxTools.RelationsAndAttributes.ObligatoryStatus.Optional) && (baseAttribute != null) && (baseAttribute.Obligatory == AtfxTools.RelationsAndAttributes.ObligatoryStatus.Obligatory))
            {
                throw new AtfxWriterException($"Cannot transition a base attribute from obligatory to optional: {elementTypeToWhichThisRelationBelongs}.{name}");
            }

            if (enumType != null)
            {
                // The enumeration type is declared through the declarations manager, so the enum
                // name referenced below has its own declaration.
                declarationsManager.GenerateEnumerationDeclaration(enumType);
                x.Add(ElementBase.NewXElement("enumeration_type", AtfxHelper.GetAtfxNameForEnumType(enumType)));
            }

            if (length.HasValue)
            {
                x.Add(ElementBase.NewXElement("length", length.Value.ToString()));
            }

            // The checker receives the requested obligatory value, not the inherited
            // effectiveObligatory.
            attributeChecker.AddAttributeToCheckLater(new AttributeToCheck(name, baseAttributeName, obligatory, length, dataType, enumType, elementTypeToWhichThisRelationBelongs));
            return x;
        }

        /// <summary>
        /// Unlike GetApplicationAttribute, this registers the relation with the checker before
        /// building the XML; name and ref_to are always written, and the other children only when
        /// supplied.
        /// </summary>
        public static XElement GetRelationAttribute(string name, string refTo, string baseRelationName, int? minOccurs, string maxOccurs, string inverseRelationName, string elementTypeToWhichThisRelationBelongs, AttributeChecker attributeChecker)
        {
            attributeChecker.AddRelationAttributeToCheckLater(new RelationToCheck(name, refTo, baseRelationName, minOccurs, maxOccurs, inverseRelationName, elementTypeToWhichThisRelationBelongs));

            var x = ElementBase.NewXElement("relation_attribute");
            x.Add(ElementBase.NewXElement("name", name));
            x.Add(ElementBase.NewXElement("ref_to", refTo));

            if (baseRelationName != null)
            {
                x.Add(ElementBase.NewXElement("base_relation", baseRelationName));
            }

            if (minOccurs.HasValue)
            {
                x.Add(ElementBase.NewXElement("min_occurs", minOccurs.Value));
            }

            if (maxOccurs != null)
            {
                // "many" in any letter case is normalized to "Many"; other values such as "1" are
                // written unchanged.
                x.Add(ElementBase.NewXElement("max_occurs", string.Equals(maxOccurs, "Many", StringComparison.OrdinalIgnoreCase) ? "Many" : maxOccurs));
            }

            if (inverseRelationName != null)
            {
                x.Add(ElementBase.NewXElement("inverse_name", inverseRelationName));
            }

            return x;
        }
        
        /// <summary>
        /// The declaration for the runtime type is ensured first, then the instance XML is built
        /// and checked against the declared attributes; relationsToIgnoreInLengthCheck is passed
        /// straight to the checker.
        /// </summary>
        internal XElement BuildCheckedXml(AtfxDeclarationsManager declarationsManager, AttributeChecker attributeChecker, List<string> relationsToIgnoreInLengthCheck)
        {
            var t = this.GetType();
            declarationsManager.GenerateApplicationElementDeclarationIfNotAlreadyDeclared(t, attributeChecker);
            var elementInstance = this.GetXmlForInstance();
            attributeChecker.CheckElementInstanceAgainstAttributeDefinitions(elementInstance, declarationsManager, t, relationsToIgnoreInLengthCheck);
            return elementInstance;
        }

        protected abstract XElement GetXmlForInstance();
     
        protected static XElement NewXElement(string elementName, params object[] content)
        {
            return AtfxHelper.NewXElement(elementName, content);
        }

        protected static string BoolToOdsString(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// A null or empty sequence gives an empty string; for example, {3, 7, 9} gives "3 7 9".
        /// </summary>
        protected static string GetSpaceDelimitedIdList(IEnumerable<int> ids)
        {
            var sb = new StringBuilder();
            if (ids != null)
            {
                var isFirst = true;             
                
                foreach (var id in ids)
                {
                    if (!isFirst)
                    {
                        sb.Append(' ');
                    }

                    sb.Append(id);                                      
                    
                    isFirst = false;
                }             
            }

            return sb.ToString();
        }

        /// <summary>
        /// Formats the value in fixed-point notation with the invariant culture, then trims
        /// trailing zeros. For example, 2.5 becomes "2.50000000" and then "2.5", and 3.0 becomes
        /// "3.00000000" and then "3".
        /// </summary>
        public static string FormatDoubleForXml(double value, int maxDecimalPlaces = 8)
        {
            var result = value.ToString(
                $"F{maxDecimalPlaces}",
                CultureInfo.InvariantCulture);

            const string dp = ".";
            var indexOfDecimalPoint = result.IndexOf(dp, StringComparison.Ordinal);
            // With maxDecimalPlaces of 0 the text has no decimal point, so it is returned
            // unchanged.
            if (indexOfDecimalPoint > 0)
            {
                var indexOfLastNonZero = result.Length - 1;
                for (var i = result.Length - 1; i > indexOfDecimalPoint; i--)
                {
                    if (result[i] != '0')
                    {
                        break;
                    }

                    // indexOfLastNonZero ends up on the last character that is kept, walking left
                    // over zeros until the first nonzero digit.
                    indexOfLastNonZero = i - 1;
                }

                // If every decimal digit was zero, the decimal point is dropped as well, so no
                // value ends with a bare ".".
                if (indexOfLastNonZero == indexOfDecimalPoint)
                {
                    indexOfLastNonZero = indexOfDecimalPoint - 1;
                }

                result = result.Substring(0, indexOfLastNonZero + 1);
            }

            return result;
        }
    }
}
