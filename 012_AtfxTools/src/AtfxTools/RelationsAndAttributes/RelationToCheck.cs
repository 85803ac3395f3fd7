/*
 * Holds the arguments of one relation declaration exactly as they were passed to
 * GetRelationAttribute, which queues it on the AttributeChecker for later validation. A relation
 * counts as based when it has a non-empty base relation name; otherwise it counts as extended.
 */
namespace AtfxTools.RelationsAndAttributes
{
    public class RelationToCheck
    {
        public RelationToCheck(string relationName, string refTo, string baseRelationName, int? minOccurs, string maxOccurs, string inverseRelationName, string elementTypeToWhichThisRelationBelongs)
        {
            this.RelationName = relationName;
            this.RefTo = refTo;
            this.BaseRelationName = baseRelationName;
            this.MinOccurs = minOccurs;
            this.MaxOccurs = maxOccurs;
            this.InverseRelationName = inverseRelationName;
            this.ElementTypeToWhichThisRelationBelongs = elementTypeToWhichThisRelationBelongs;
        }

        public string RelationName { get; }

        public string RefTo { get; }

        public string BaseRelationName { get; }

        public bool IsBasedRelation => !string.IsNullOrEmpty(this.BaseRelationName);

        public bool IsExtendedRelation => !this.IsBasedRelation;

        public int? MinOccurs { get; }

        /// <summary>
        /// Stored as it was passed, so "many" is not normalized here as it is in the written XML.
        /// </summary>
        public string MaxOccurs { get; }

        public string InverseRelationName { get; }

        public string ElementTypeToWhichThisRelationBelongs { get; }
    }
}
