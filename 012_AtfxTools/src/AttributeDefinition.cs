/*
 * Immutable entry describing one attribute of a base-model element type, as read from
 * BaseModelCatalog.AttributeDefinitions. AttributeChecker matches entries by ElementType and
 * AttributeName and filters them on Kind and Obligatory; the constructor only copies its
 * arguments.
 */
using AtfxTools.RelationsAndAttributes;

internal class AttributeDefinition
{
    private readonly string elementType;

    private readonly string attributeName;

    private readonly string unit;

    private readonly string description;

    /// <summary>
    /// AttributeChecker compares this with SwitchState.Off to pick the base attributes that each
    /// element must declare.
    /// </summary>
    private readonly SwitchState kind;

    private readonly ObligatoryStatus obligatory;

    private readonly ToggleState valueType;

    internal AttributeDefinition(
        string elementType,
        string attributeName,
        string unit,
        string description,
        SwitchState kind,
        ObligatoryStatus obligatory,
        ToggleState valueType)
    {
        this.elementType = elementType;
        this.attributeName = attributeName;
        this.unit = unit;
        this.description = description;
        this.kind = kind;
        this.obligatory = obligatory;
        this.valueType = valueType;
    }

    public string ElementType
    {
        get { return this.elementType; }
    }

    public string AttributeName
    {
        get { return this.attributeName; }
    }

    public string Unit
    {
        get { return this.unit; }
    }

    public string Description
    {
        get { return this.description; }
    }

    public SwitchState Kind
    {
        get { return this.kind; }
    }

    public ObligatoryStatus Obligatory
    {
        get { return this.obligatory; }
    }

    public ToggleState ValueType
    {
        get { return this.valueType; }
    }
}
