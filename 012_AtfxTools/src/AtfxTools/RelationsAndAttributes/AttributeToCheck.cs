/*
 * Holds one declared attribute of an element type, queued for AttributeChecker: its name, optional
 * base attribute, optional obligatory status, length, data type, enum type and owning element
 * type. A null or empty base name marks it as extended, otherwise it is based, and
 * GetIsObligatoryInBaseElement consults BaseModelCatalog for based ones.
 */
namespace AtfxTools.RelationsAndAttributes
{
    using System;
    using System.Linq;

    public class AttributeToCheck
    {
        private readonly string name;

        private readonly string baseAttributeName;

        /// <summary>
        /// Null means no explicit setting; for based attributes AttributeChecker then falls back to
        /// the catalog.
        /// </summary>
        private readonly ObligatoryStatus? obligatory;

        private readonly int? length;

        private readonly OdsDataType? dataType;

        private readonly Type enumType;

        private readonly string elementTypeToWhichThisRelationBelongs;

        public AttributeToCheck(
            string name,
            string baseAttributeName,
            ObligatoryStatus? obligatory,
            int? length,
            OdsDataType? dataType,
            Type enumType,
            string elementTypeToWhichThisRelationBelongs)
        {
            this.name = name;
            this.baseAttributeName = baseAttributeName;
            this.obligatory = obligatory;
            this.length = length;
            this.dataType = dataType;
            this.enumType = enumType;
            this.elementTypeToWhichThisRelationBelongs = elementTypeToWhichThisRelationBelongs;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string BaseAttributeName
        {
            get { return this.baseAttributeName; }
        }

        public bool IsExtendedAttribute
        {
            // Null and empty both count as having no base attribute.
            get { return string.IsNullOrEmpty(this.BaseAttributeName); }
        }

        public bool IsBasedAttribute
        {
            get { return !this.IsExtendedAttribute; }
        }

        public ObligatoryStatus? Obligatory
        {
            get { return this.obligatory; }
        }

        public int? Length
        {
            get { return this.length; }
        }

        public OdsDataType? DataType
        {
            get { return this.dataType; }
        }

        public Type EnumType
        {
            get { return this.enumType; }
        }

        public string ElementTypeToWhichThisRelationBelongs
        {
            get { return this.elementTypeToWhichThisRelationBelongs; }
        }

        /// <summary>
        /// True only for a based attribute when the catalog has an entry for the given base-model
        /// element with the same base attribute name and status Obligatory; an extended attribute
        /// always yields false.
        /// </summary>
        public bool GetIsObligatoryInBaseElement(string baseElementType)
        {
            return this.IsBasedAttribute
                   && BaseModelCatalog.AttributeDefinitions.Any(
                       x => x.ElementType == baseElementType && x.AttributeName == this.BaseAttributeName
                            && x.Obligatory == ObligatoryStatus.Obligatory);
        }
    }
}
