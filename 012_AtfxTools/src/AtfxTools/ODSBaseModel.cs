/*
 * Mirrors an ODS base-model XML document for XmlSerializer. The root ODS_base_model holds a
 * version and one model, and the model holds repeated enumeration and element children. Each
 * enumeration carries items, and each element carries repeated attribute and relation entries. No
 * property is marked as an XML attribute, so every property maps to a child element of the same
 * name. Arrays tagged with XmlElementAttribute appear as repeated siblings without a wrapper
 * element. Scalar properties absent from the XML keep their defaults of null, false or 0.
 */
using System.Xml.Serialization;

namespace AtfxTools
{
    /// <summary>
    /// AnonymousType keeps this class out of the schema as a named type; the root element is read
    /// and written with no XML namespace.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ODS_base_model {
        
        private string versionField;
        
        private ODS_base_modelModel modelField;
        
        /// <summary>
        /// Plain text child element; nothing here parses or checks it.
        /// </summary>
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <summary>
        /// The single model child; it stays null when the document has none.
        /// </summary>
        public ODS_base_modelModel model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
    }

    /// <summary>
    /// Holds the model's enumeration and element lists; XmlSerializer writes them in property
    /// order, enumerations before elements.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ODS_base_modelModel {
        
        private ODS_base_modelModelEnumeration[] enumerationField;
        
        private ODS_base_modelModelElement[] elementField;
        
        /// <summary>
        /// Each enumeration child becomes one array entry, following document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("enumeration")]
        public ODS_base_modelModelEnumeration[] enumeration {
            get {
                return this.enumerationField;
            }
            set {
                this.enumerationField = value;
            }
        }
        
        /// <summary>
        /// Each element child becomes one entry; there is no enclosing list element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("element")]
        public ODS_base_modelModelElement[] element {
            get {
                return this.elementField;
            }
            set {
                this.elementField = value;
            }
        }
    }

    /// <summary>
    /// A named enumeration whose repeated item children list its members.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ODS_base_modelModelEnumeration {
        
        private string nameField;
        
        private ODS_base_modelModelEnumerationItem[] itemField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// One array entry per item child.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("item")]
        public ODS_base_modelModelEnumerationItem[] item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ODS_base_modelModelEnumerationItem {
        
        private string nameField;
        
        private byte valueField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Parsed as an unsigned byte, so the element text must be an integer from 0 to 255 or
        /// deserialization fails.
        /// </summary>
        public byte value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// One model element: a name, a bid number, a derivation string, and repeated attribute and
    /// relation children.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ODS_base_modelModelElement {
        
        private string nameField;
        
        private byte bidField;
        
        private string derivationField;
        
        private ODS_base_modelModelElementAttribute[] attributeField;
        
        private ODS_base_modelModelElementRelation[] relationField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Byte-typed like item values, so bid text outside 0 to 255 makes deserialization fail.
        /// </summary>
        public byte bid {
            get {
                return this.bidField;
            }
            set {
                this.bidField = value;
            }
        }
        
        /// <summary>
        /// Kept as raw text with no conversion.
        /// </summary>
        public string derivation {
            get {
                return this.derivationField;
            }
            set {
                this.derivationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("attribute")]
        public ODS_base_modelModelElementAttribute[] attribute {
            get {
                return this.attributeField;
            }
            set {
                this.attributeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("relation")]
        public ODS_base_modelModelElementRelation[] relation {
            get {
                return this.relationField;
            }
            set {
                this.relationField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ODS_base_modelModelElementAttribute {
        
        private string nameField;
        
        private string datatypeField;
        
        private string enumeration_typeField;
        
        private bool mandatoryField;
        
        private bool obligatoryField;
        
        private bool autogeneratedField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string datatype {
            get {
                return this.datatypeField;
            }
            set {
                this.datatypeField = value;
            }
        }
        
        public string enumeration_type {
            get {
                return this.enumeration_typeField;
            }
            set {
                this.enumeration_typeField = value;
            }
        }
        
        /// <summary>
        /// These flags accept true, false, 1 or 0. A missing flag element reads as false, which
        /// looks the same as an explicit false.
        /// </summary>
        public bool mandatory {
            get {
                return this.mandatoryField;
            }
            set {
                this.mandatoryField = value;
            }
        }
        
        public bool obligatory {
            get {
                return this.obligatoryField;
            }
            set {
                this.obligatoryField = value;
            }
        }
        
        public bool autogenerated {
            get {
                return this.autogeneratedField;
            }
            set {
                this.autogeneratedField = value;
            }
        }
    }

    /// <summary>
    /// One relation of an element. Every field is text except mandatory, a boolean, and min_occurs,
    /// a byte.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ODS_base_modelModelElementRelation {
        
        private string nameField;
        
        private string ref_toField;
        
        private string relationshipField;
        
        private bool mandatoryField;
        
        private byte min_occursField;
        
        private string max_occursField;
        
        private string inverse_nameField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string ref_to {
            get {
                return this.ref_toField;
            }
            set {
                this.ref_toField = value;
            }
        }
        
        public string relationship {
            get {
                return this.relationshipField;
            }
            set {
                this.relationshipField = value;
            }
        }
        
        public bool mandatory {
            get {
                return this.mandatoryField;
            }
            set {
                this.mandatoryField = value;
            }
        }
        
        /// <summary>
        /// min_occurs must be an integer from 0 to 255. max_occurs is a string, so it can also hold
        /// non-numeric text.
        /// </summary>
        public byte min_occurs {
            get {
                return this.min_occursField;
            }
            set {
                this.min_occursField = value;
            }
        }
        
        public string max_occurs {
            get {
                return this.max_occursField;
            }
            set {
                this.max_occursField = value;
            }
        }
        
        public string inverse_name {
            get {
                return this.inverse_nameField;
            }
            set {
                this.inverse_nameField = value;
            }
        }
    }
}
