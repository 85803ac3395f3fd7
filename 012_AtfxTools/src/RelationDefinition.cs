/// <summary>
/// An immutable description of one relation: the owning element, the relation name, its level, the
/// occurrence bounds, an obligatory switch, and the allowed target types. MaxOccurs stays a string,
/// and the target types keep the array that was passed in.
/// </summary>
internal class RelationDefinition
{
    internal RelationDefinition(string elementName, string relationName, StepLevel relationType, int minOccurs, string maxOccurs, SwitchState obligatory, params string[] targetTypes)
    {
        this.ElementName = elementName;
        this.RelationName = relationName;
        this.RelationType = relationType;
        this.MinOccurs = minOccurs;
        this.MaxOccurs = maxOccurs;
        this.Obligatory = obligatory;
        this.TargetTypes = targetTypes;
    }

    public string ElementName { get; }

    public string RelationName { get; }

    public string[] TargetTypes { get; }

    public SwitchState Obligatory { get; }

    public StepLevel RelationType { get; }

    public int MinOccurs { get; }

    public string MaxOccurs { get; }
}
