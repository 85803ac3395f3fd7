/*
 * Validates the declared relations and attributes of model element types in two phases.
 * Declarations are first queued with the two AddXToCheckLater methods. CheckAttributes then checks
 * every queued relation against known element definitions and BaseModelCatalog, and checks that
 * each involved element declares its required base relations and attributes. It collects grouped
 * messages in one StringBuilder with a running count.
 * CheckElementInstanceAgainstAttributeDefinitions separately checks one XML element instance
 * against the same queued lists and writes to a caller-supplied list, so every declaration should
 * be queued before either check runs.
 */
namespace AtfxTools.RelationsAndAttributes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    public class AttributeChecker
    {
        /// <summary>
        /// Separator for the ID list text of a relation instance; with RemoveEmptyEntries, runs of
        /// spaces never yield empty IDs.
        /// </summary>
        private static readonly char[] splittingChars = { ' ' };

        private readonly AtfxDeclarationsManager declarationsManager;

        /// <summary>
        /// Relation declarations queued by AddRelationAttributeToCheckLater; both the declaration
        /// checks and the instance checks read this list, and nothing here clears it.
        /// </summary>
        private readonly List<RelationToCheck> relationToCheckList = new List<RelationToCheck>();

        /// <summary>
        /// Attribute declarations queued by AddAttributeToCheckLater; read by the
        /// obligatory-attribute checks and by the undeclared-name check on instances.
        /// </summary>
        private readonly List<AttributeToCheck> attributeToCheckList = new List<AttributeToCheck>();

        /// <summary>
        /// Report text built by AddErrorForElementType and the summary line; CheckAttributes
        /// empties it first, and whether it is non-empty is what ErrorsWereFound and the result of
        /// CheckAttributes report.
        /// </summary>
        private readonly StringBuilder errors = new StringBuilder();

        /// <summary>
        /// Relation whose group header was written last, so consecutive errors for the same
        /// relation share one header; null stands for a group of errors not tied to any relation.
        /// </summary>
        private RelationToCheck relationWhoseErrorsAreCurrentlyBeingAddedToOutput;

        /// <summary>
        /// Counts error lines only, not headers or blank lines.
        /// </summary>
        private int errorCount;

        public AttributeChecker(AtfxDeclarationsManager declarationsManager)
        {
            this.declarationsManager = declarationsManager;
        }

        public string Errors
        {
            get { return this.errors.ToString(); }
        }

        public bool ErrorsWereFound
        {
            // Text is only ever appended together with a counted error or after one, so this
            // matches ErrorCount > 0 once CheckAttributes has run.
            get { return this.errors.Length != 0; }
        }

        public int ErrorCount
        {
            get
            {
                return this.errorCount;
            }

            private set { this.errorCount = value; }
        }

        public void AddRelationAttributeToCheckLater(RelationToCheck relationToCheck)
        {
            this.relationToCheckList.Add(relationToCheck);
        }

        public void AddAttributeToCheckLater(AttributeToCheck attributeToCheckToCheck)
        {
            this.attributeToCheckList.Add(attributeToCheckToCheck);
        }

        /// <summary>
        /// Distinct RefTo targets of all queued relations, in first-seen order.
        /// </summary>
        public string[] GetListOfAllElementsReferredToInRelations()
        {
            return this.relationToCheckList.Select(x => x.RefTo).Distinct().ToArray();
        }

        /// <summary>
        /// Runs the declaration checks over everything queued so far and returns true when no
        /// errors were recorded. Report and count are reset first, so a second call rebuilds the
        /// report rather than adding to it. Layout follows call order: per-relation groups with
        /// headers, then header-less element-level lines, then a blank line and an "N errors
        /// found." summary.
        /// </summary>
        public bool CheckAttributes()
        {
            this.errors.Length = 0;
            this.ErrorCount = 0;

            foreach (var rel in this.relationToCheckList)
            {
                this.CheckRelationAttributes(rel);
            }

            // These element-level checks pass null as the relation, so their lines form a
            // header-less group after the relation groups.
            this.CheckThatBaseRelationsAreDefined();
            this.CheckThatObligatoryBasedAttributesAreDefined();

            if (this.ErrorCount > 0)
            {
                this.errors.AppendLine();
                this.errors.AppendLine(this.ErrorCount + " errors found.");
            }

            return !this.ErrorsWereFound;
        }

        /// <summary>
        /// Checks one XML instance of the CLR type elementClass, adding plain messages to
        /// instanceErrors; the report and ErrorCount are untouched. The definition's Name is the
        /// declared element type used to match queued entries, and its Description is the
        /// base-model element name used for catalog lookups.
        /// </summary>
        public void CheckElementInstanceAgainstAttributeDefinitions(
            XElement elementInstance,
            AtfxDeclarationsManager declarationsManager,
            Type elementClass,
            List<string> instanceErrors)
        {
            var t = AtfxDeclarationsManager.FindElementDefinitionByType(elementClass);
            var baseElementType = t.Name;
            var modelName = t.Description;

            this.CheckThereAreNoUndeclaredAttributeInstances(elementInstance, instanceErrors, baseElementType);
            this.CheckThatAllExtendedAttributeInstancesAreDeclared(
                elementInstance,
                instanceErrors,
                baseElementType,
                modelName);
            this.CheckThatAllRelationInstancesAreDefined(elementInstance, instanceErrors, baseElementType, modelName);
        }

        /// <summary>
        /// True when RefTo names a known element definition.
        /// </summary>
        private static bool RefersToDefinedElement(RelationToCheck x)
        {
            return AtfxDeclarationsManager.FindElementDefinitionByName(x.RefTo) != null;
        }

        /// <summary>
        /// Validates the space-separated ID list of one relation instance. Duplicates are reported
        /// but still counted: "7 7 9" gives 2 unique and 3 total, so one duplicate error, and 3 is
        /// what the min/max checks compare against. Limits come from the declaration, with null
        /// ones filled from the base relation.
        /// </summary>
        private static void CheckExtendedRelationInstance(
            List<string> mainErrors,
            string elementTypeOfInstance,
            string elementTypeToWhichInstanceBelongs,
            XElement relationInstance,
            RelationToCheck relationDefinition)
        {
            var idArray = relationInstance.Value.Split(splittingChars, StringSplitOptions.RemoveEmptyEntries);
            var uniqueIdCount = idArray.Distinct().Count();
            var totalIdCount = idArray.Length;
            if (uniqueIdCount != totalIdCount)
            {
                mainErrors.Add(
                    "IDs stored in relation " + elementTypeOfInstance + "." + relationDefinition.RelationName
                    + " are duplicated.");
            }

            // Local copies, so the helper can fill nulls from the base relation without changing
            // the declaration.
            var minOccurs = relationDefinition.MinOccurs;
            var maxOccurs = relationDefinition.MaxOccurs;
            CheckExtendedRelationInstance_SetMinMaxAndSetValues(
                mainErrors,
                elementTypeOfInstance,
                elementTypeToWhichInstanceBelongs,
                relationDefinition,
                ref minOccurs,
                ref maxOccurs);

            AttributeChecker.CheckExtendedRelationInstance_MinOccurs(
                mainErrors,
                elementTypeOfInstance,
                relationDefinition,
                minOccurs,
                totalIdCount);
            AttributeChecker.CheckExtendedRelationInstance_MaxOccurs(
                mainErrors,
                elementTypeOfInstance,
                relationDefinition,
                maxOccurs,
                totalIdCount);
        }

        /// <summary>
        /// The max is either MANY (any case, surrounding spaces allowed), which sets no upper
        /// limit, or an integer. Example: "3" with IDs "a b c d" gives 4 &gt; 3 and an error, while
        /// "many" adds no count error. Text that is neither gives an invalid-value error and no
        /// count check.
        /// </summary>
        private static void CheckExtendedRelationInstance_MaxOccurs(
            List<string> mainErrors,
            string elementTypeToWhichInstanceBelongs,
            RelationToCheck relationDefinition,
            string maxOccurs,
            int totalIdCount)
        {
            if (string.IsNullOrEmpty(maxOccurs))
            {
                mainErrors.Add(
                    "No max-occurs value given for attribute: " + elementTypeToWhichInstanceBelongs + "."
                    + relationDefinition.RelationName);
            }
            else
            {
                var numberNotationFound = maxOccurs.Trim().Equals("MANY", StringComparison.InvariantCultureIgnoreCase);
                // int.TryParse with its default style accepts surrounding whitespace, so " 3 "
                // parses as 3.
                var normalNumFound = int.TryParse(maxOccurs, out var maxOccursNumber);

                if (!numberNotationFound && !normalNumFound)
                {
                    mainErrors.Add(
                        "Max-occurs for attribute not valid: " + elementTypeToWhichInstanceBelongs + "."
                        + relationDefinition.RelationName);
                }

                if (normalNumFound && totalIdCount > maxOccursNumber)
                {
                    mainErrors.Add(
                        "Too many IDs given in instance of relational attribute (more that max-occurs): "
                        + elementTypeToWhichInstanceBelongs + "." + relationDefinition.RelationName);
                }
            }
        }

        /// <summary>
        /// A null minimum, left null even after the base fallback, is itself reported. Otherwise
        /// fewer IDs than the minimum is an error: minimum 1 with empty text gives 0 IDs and one
        /// error.
        /// </summary>
        private static void CheckExtendedRelationInstance_MinOccurs(
            List<string> mainErrors,
            string elementTypeToWhichInstanceBelongs,
            RelationToCheck relationDefinition,
            int? minOccurs,
            int totalIdCount)
        {
            if (minOccurs.HasValue)
            {
                if (totalIdCount < minOccurs.Value)
                {
                    mainErrors.Add(
                        "Too few IDs given in instance of relational attribute (less that min-occurs): "
                        + elementTypeToWhichInstanceBelongs + "." + relationDefinition.RelationName);
                }
            }
            else
            {
                mainErrors.Add(
                    "No min-occurs value given for attribute: " + elementTypeToWhichInstanceBelongs + "."
                    + relationDefinition.RelationName);
            }
        }

        /// <summary>
        /// For a based relation, fills null min/max from the BaseModelCatalog entry matched by
        /// base-model element name and base relation name, then compares. A declared min below the
        /// base min is reported, a declared MANY is allowed only if the base is MANY, and a numeric
        /// max above a numeric base max is reported. Example: base max "2" with declared "5" gives
        /// an error, declared "1" gives none. Unbased relations or relations with no catalog match
        /// keep their values.
        /// </summary>
        private static void CheckExtendedRelationInstance_SetMinMaxAndSetValues(
            List<string> errors,
            string elementTypeOfInstance,
            string elementTypeToWhichInstanceBelongs,
            RelationToCheck relationDefinition,
            ref int? minOccurs,
            ref string maxOccurs)
        {
            if (relationDefinition.IsBasedRelation)
            {
                var baseRelation = BaseModelCatalog.RelationDefinitions.FirstOrDefault(
                    x => x.ElementName == elementTypeToWhichInstanceBelongs
                         && x.RelationName == relationDefinition.BaseRelationName);

                if (baseRelation != null)
                {
                    minOccurs ??= baseRelation.MinOccurs;
                    // ??= fills only a null, so a declared empty max is kept and later reported as
                    // missing.
                    maxOccurs ??= baseRelation.MaxOccurs;

                    if (relationDefinition.MinOccurs.HasValue
                        && relationDefinition.MinOccurs.Value < baseRelation.MinOccurs)
                    {
                        errors.Add(
                            "Min-occurs value in base relation is higher than min-occurs value in "
                            + elementTypeOfInstance + "." + relationDefinition.RelationName + ".");
                    }

                    if (!string.IsNullOrEmpty(relationDefinition.MaxOccurs))
                    {
                        // The base catalog entry is expected to carry non-null max-occurs text
                        // here.
                        var baseManyAttributeFound = baseRelation.MaxOccurs.ToUpperInvariant().Trim() == "MANY";
                        var extendedManyAttributeFound =
                            relationDefinition.MaxOccurs.ToUpperInvariant().Trim() == "MANY";
                        var extendedNumberFound = int.TryParse(relationDefinition.MaxOccurs, out var extendedNumber);

                        if (!baseManyAttributeFound && extendedManyAttributeFound)
                        {
                            errors.Add(
                                "Max-occurs value can only be \"Many\" if it is also \"Many\" in base element: "
                                + elementTypeOfInstance + "." + relationDefinition.RelationName);
                        }

                        if (!baseManyAttributeFound && !extendedManyAttributeFound)
                        {
                            // Reached only when neither side is MANY, and the base text must then
                            // be an integer or int.Parse throws.
                            var baseNumber = int.Parse(baseRelation.MaxOccurs.Trim());
                            if (extendedNumberFound && extendedNumber > baseNumber)
                            {
                                errors.Add(
                                    "Max-occurs value in base relation is lower than max-occurs value in "
                                    + elementTypeOfInstance + "." + relationDefinition.RelationName + ".");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches child elements by local name, so XML namespaces are ignored.
        /// </summary>
        private static bool ListContainsAttribute(XElement elementInstance, string att)
        {
            return elementInstance.Elements().Any(x => x.Name.LocalName == att);
        }

        /// <summary>
        /// Takes each element type that owns a queued relation or attribute. For each one, it
        /// requires a queued relation based on every base relation the catalog lists for its
        /// base-model element whose Obligatory is SwitchState.Off.
        /// </summary>
        private void CheckThatBaseRelationsAreDefined()
        {
            var elementsUsedInRelations = this.GetElementTypesReferedToInRelations();

            foreach (var elementInvolvedInRelation in elementsUsedInRelations)
            {
                this.CheckRelationsUsedOnThisElementIsAskedFor(elementInvolvedInRelation);
            }
        }

        /// <summary>
        /// Unknown element names are skipped here; CheckRelationAttributes reports unknown owners
        /// of relations. The requirement is met by any queued relation on the same element with a
        /// matching BaseRelationName, and each unmet base relation adds one header-less error line.
        /// </summary>
        private void CheckRelationsUsedOnThisElementIsAskedFor(string elementNameToLookFor)
        {
            var baseType = AtfxDeclarationsManager.FindElementDefinitionByName(elementNameToLookFor);
            if (baseType == null)
            {
                return;
            }

            var baseElementTypeToLookFor = baseType.Description;

            var requiredBaseRelations =
                BaseModelCatalog.RelationDefinitions.Where(
                    x => x.ElementName == baseElementTypeToLookFor && x.Obligatory == SwitchState.Off).ToArray();

            foreach (var rbr in requiredBaseRelations)
            {
                // All is true on an empty list, so an element with no queued relations gets an
                // error for every selected base relation.
                if (this.relationToCheckList.All(
                        x => x.ElementTypeToWhichThisRelationBelongs != elementNameToLookFor || x.BaseRelationName != rbr.RelationName))
                {
                    this.AddErrorForElementType(
                        null,
                        elementNameToLookFor + " element must include a relation attribute based on "
                        + rbr.RelationName);
                }
            }
        }

        /// <summary>
        /// Union drops duplicates across both sets, so an element that owns both relations and
        /// attributes appears once.
        /// </summary>
        private string[] GetElementTypesReferedToInRelations()
        {
            var elementsUsedInRelations = this.relationToCheckList.Select(
                x => x.ElementTypeToWhichThisRelationBelongs).Distinct();
            var elementsUsedInAttributes = this.attributeToCheckList.Select(
                x => x.ElementTypeToWhichThisRelationBelongs).Distinct();
            return elementsUsedInRelations.Union(elementsUsedInAttributes).ToArray();
        }

        /// <summary>
        /// Same scan as the relation check, but over catalog attributes whose Kind is
        /// SwitchState.Off.
        /// </summary>
        private void CheckThatObligatoryBasedAttributesAreDefined()
        {
            var elementsUsedInRelations = this.GetElementTypesReferedToInRelations();

            foreach (var elementInvolvedInRelation in elementsUsedInRelations)
            {
                this.CheckObligatoryAttributesArePresentInElement(elementInvolvedInRelation);
            }
        }

        /// <summary>
        /// The requirement is met by a queued attribute on this element whose BaseAttributeName
        /// equals the catalog attribute name; each unmet one adds one header-less error line.
        /// </summary>
        private void CheckObligatoryAttributesArePresentInElement(string elementNameToLookFor)
        {
            var baseType = AtfxDeclarationsManager.FindElementDefinitionByName(elementNameToLookFor);
            if (baseType == null)
            {
                return;
            }

            var baseElementTypeToLookFor = baseType.Description;

            var requiredBaseAttributes = BaseModelCatalog.AttributeDefinitions.Where(
                x => x.ElementType == baseElementTypeToLookFor && x.Kind == SwitchState.Off).ToArray();

            foreach (var rba in requiredBaseAttributes)
            {
                if (this.attributeToCheckList.All(
                        x => x.ElementTypeToWhichThisRelationBelongs != elementNameToLookFor || x.BaseAttributeName != rba.AttributeName))
                {
                    this.AddErrorForElementType(
                        null,
                        elementNameToLookFor + " element must include an attribute based on "
                        + rba.AttributeName);
                }
            }
        }

        /// <summary>
        /// Appends one indented error line and counts it. When rel differs from the previous call's
        /// relation, a header comes first: a blank line if the previous group was null-keyed and
        /// text exists, then for a non-null rel an "Error(s) in relation definition" line and, if
        /// its element is known, the base element it builds on. Example: two errors for A then one
        /// for B give header A, two lines, header B, one line, ErrorCount 3.
        /// </summary>
        private void AddErrorForElementType(RelationToCheck rel, string error)
        {
            if (this.relationWhoseErrorsAreCurrentlyBeingAddedToOutput != rel)
            {
                if (this.relationWhoseErrorsAreCurrentlyBeingAddedToOutput == null && this.errors.Length > 0)
                {
                    this.errors.AppendLine();
                }

                if (rel != null)
                {
                    this.errors.AppendLine(
                        "Error(s) in relation definition " + rel.ElementTypeToWhichThisRelationBelongs + "."
                        + rel.RelationName + ":");
                }

                // Recorded as soon as the header starts, so later calls with the same rel skip the
                // whole header.
                this.relationWhoseErrorsAreCurrentlyBeingAddedToOutput = rel;

                var layerToWhichRelationBelongs = rel == null
                    ? null
                    : AtfxDeclarationsManager.FindElementDefinitionByName(rel.ElementTypeToWhichThisRelationBelongs);

                if (layerToWhichRelationBelongs != null)
                {
                    this.errors.AppendLine(
                        "    The " + rel.ElementTypeToWhichThisRelationBelongs + " element is based on the base element "
                        + layerToWhichRelationBelongs.Description + ".");
                }
            }

            this.errors.AppendLine("    " + error);
            this.ErrorCount++;
        }

        /// <summary>
        /// An unknown owning element gives one error and stops. The inverse is checked only when
        /// the target element is known, and base conformance only when a base relation name is
        /// given.
        /// </summary>
        private void CheckRelationAttributes(RelationToCheck rel)
        {
            var definition = AtfxDeclarationsManager.FindElementDefinitionByName(
                rel.ElementTypeToWhichThisRelationBelongs);
            if (definition == null)
            {
                this.AddErrorForElementType(
                    rel,
                    "Relation declared for unknown element type: " + rel.ElementTypeToWhichThisRelationBelongs);
                return;
            }

            // An unknown RefTo is not reported here; only the base-conformance step reports it,
            // and only for based relations.
            if (RefersToDefinedElement(rel))
            {
                this.CheckRelationInverseRelationAttributes(rel);
            }

            if (rel.BaseRelationName != null)
            {
                this.CheckThatExtendedRelationIsConformedWithBaseRelation(rel, definition);
            }
        }

        /// <summary>
        /// Looks up the base relation by the owning element's base-model name and BaseRelationName,
        /// and reports why when none is found. Otherwise the target element must be known and its
        /// base-model name must be one of the base relation's TargetTypes. Example: TargetTypes {P,
        /// Q} with a target of base type R gives one violation error.
        /// </summary>
        private void CheckThatExtendedRelationIsConformedWithBaseRelation(RelationToCheck rel, MethodBinding definition)
        {
            var baseElementTypeToLookFor = definition.Description;
            var baseRelationNameToLookFor = rel.BaseRelationName;

            var allBaseRelationsThatAreRelevant = BaseModelCatalog.RelationDefinitions;

            // FirstOrDefault yields the first match or null.
            var zeroOrMoreMatchesInBase =
                allBaseRelationsThatAreRelevant.FirstOrDefault(
                    x => x.ElementName == baseElementTypeToLookFor && x.RelationName == baseRelationNameToLookFor);

            if (zeroOrMoreMatchesInBase == null)
            {
                this.AddErrorfromThatBaseRelationIsNotMetAndIsManadatory(
                    rel,
                    definition,
                    allBaseRelationsThatAreRelevant,
                    baseElementTypeToLookFor,
                    baseRelationNameToLookFor);
                return;
            }

            var elementTypeOfRelatedElementObject =
                AtfxDeclarationsManager.FindElementDefinitionByName(rel.RefTo);
            if (elementTypeOfRelatedElementObject == null)
            {
                this.AddErrorForElementType(rel, "Relation refers to an undefined element type: " + rel.RefTo);
                return;
            }

            var baseElementTypeOfRelatedElementObject = elementTypeOfRelatedElementObject.Description;
            if (!zeroOrMoreMatchesInBase.TargetTypes.Contains(
                    baseElementTypeOfRelatedElementObject))
            {
                this.AddErrorForViolationOfTheBaseRelationDefinition(
                    rel,
                    definition,
                    zeroOrMoreMatchesInBase,
                    baseElementTypeOfRelatedElementObject,
                    baseRelationNameToLookFor);
            }
        }

        /// <summary>
        /// Gives the same facts, phrased for a single allowed target type or as a comma-joined list
        /// when there are several.
        /// </summary>
        private void AddErrorForViolationOfTheBaseRelationDefinition(
            RelationToCheck rel,
            MethodBinding definition,
            RelationDefinition zeroOrMoreMatchesInBase,
            string baseElementTypeOfRelatedElementObject,
            string baseRelationNameToLookFor)
        {
            if (zeroOrMoreMatchesInBase.TargetTypes.Length == 1)
            {
                this.AddErrorForElementType(
                    rel,
                    "This relation refers to a " + rel.RefTo + " element whose base type is "
                    + baseElementTypeOfRelatedElementObject + ". The base relation " + definition.Description
                    + "." + baseRelationNameToLookFor + " can only refer to elements whose base type is "
                    + zeroOrMoreMatchesInBase.TargetTypes[0]
                    + ". Please check the ASAM ODS Base Model specification.");
            }
            else
            {
                this.AddErrorForElementType(
                    rel,
                    "This relation refers to a " + rel.RefTo + " element whose base type is "
                    + baseElementTypeOfRelatedElementObject + ". The base relation " + definition.Description
                    + "." + baseRelationNameToLookFor
                    + " can only refer to elements whose base type is one of: "
                    + string.Join(", ", zeroOrMoreMatchesInBase.TargetTypes)
                    + ".  Please check the ASAM ODS Base Model specification.");
            }
        }

        /// <summary>
        /// Tells apart a base relation name missing on a base type the catalog knows, because it
        /// has at least one relation there, from a base type with no catalog relations at all.
        /// </summary>
        private void AddErrorfromThatBaseRelationIsNotMetAndIsManadatory(
            RelationToCheck rel,
            MethodBinding definition,
            List<RelationDefinition> allRelations,
            string baseElementTypeToLookFor,
            string baseAttributeNameToLookFor)
        {
            if (allRelations.Any(x => x.ElementName == baseElementTypeToLookFor))
            {
                this.AddErrorForElementType(
                    rel,
                    "A base relation named " + baseAttributeNameToLookFor + " does not exist on the base type "
                    + definition.Description + ".  Please check the ASAM ODS Base Model specification.");
            }
            else
            {
                this.AddErrorForElementType(
                    rel,
                    "The " + typeof(BaseModelCatalog).Name + " class does not yet contain any details about the base type "
                    + baseElementTypeToLookFor + ".");
            }
        }

        /// <summary>
        /// The inverse must be a queued relation owned by the target element and named
        /// InverseRelationName; only owner and name are compared, not whether that relation points
        /// back.
        /// </summary>
        private void CheckRelationInverseRelationAttributes(RelationToCheck rel)
        {
            var hasInverseRelationOnItsBaseElement =
                this.relationToCheckList.Any(
                    x => rel.RefTo == x.ElementTypeToWhichThisRelationBelongs
                         && rel.InverseRelationName == x.RelationName);

            if (!hasInverseRelationOnItsBaseElement)
            {
                this.AddErrorForElementType(
                    rel,
                    "Inverse relation attribute (" + rel.InverseRelationName + ") does not exist on element referred to (the "
                    + rel.RefTo + " element).");
            }
        }

        /// <summary>
        /// Each child matching a queued relation of this element type is checked as a relation
        /// instance, and then required relations with no child at all are reported.
        /// </summary>
        private void CheckThatAllRelationInstancesAreDefined(
            XElement elementInstance,
            List<string> errors,
            string baseElementType,
            string modelName)
        {
            foreach (var xElement in elementInstance.Elements())
            {
                this.CheckExtendedRelation(errors, baseElementType, modelName, xElement);
            }

            this.CheckThatBasedRelationsAreDefined(elementInstance, errors, baseElementType, modelName);
        }

        /// <summary>
        /// For each queued relation of the element type, the minimum is the declared MinOccurs or,
        /// if that is null and the relation is based, the catalog MinOccurs found via modelName. A
        /// child with the relation's name is required only when the minimum is above zero, and a
        /// null minimum skips it because a lifted comparison with null is false. Example: declared
        /// null, base min 1 and no child give one error.
        /// </summary>
        private void CheckThatBasedRelationsAreDefined(
            XElement elementInstance,
            List<string> instanceErrors,
            string baseElementType,
            string modelName)
        {
            var definitionForRelationRequiredOnElement =
                this.relationToCheckList.Where(x => x.ElementTypeToWhichThisRelationBelongs == baseElementType).ToArray();

            var actualRelationInstanceFound = elementInstance.Elements().ToArray();

            foreach (var requiredRelation in definitionForRelationRequiredOnElement)
            {
                var minOccurs = requiredRelation.MinOccurs;
                if (minOccurs is null && requiredRelation.IsBasedRelation)
                {
                    var baseRelation = BaseModelCatalog.RelationDefinitions.FirstOrDefault(
                        x => x.ElementName == modelName && x.RelationName == requiredRelation.BaseRelationName);

                    if (baseRelation != null)
                    {
                        minOccurs = baseRelation.MinOccurs;
                    }
                }

                if (minOccurs > 0)
                {
                    if (actualRelationInstanceFound.All(x => x.Name.LocalName != requiredRelation.RelationName))
                    {
                        instanceErrors.Add(
                            "At least one instance of " + baseElementType + " is missing the relation "
                            + requiredRelation.RelationName + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Children with no queued relation of that name on this element type are skipped here,
        /// since they may be plain attributes.
        /// </summary>
        private void CheckExtendedRelation(
            List<string> errors,
            string baseElementType,
            string modelName,
            XElement xElement)
        {
            var relationDefinition = this.relationToCheckList.FirstOrDefault(
                x => x.ElementTypeToWhichThisRelationBelongs == baseElementType
                     && xElement.Name.LocalName == x.RelationName);

            if (relationDefinition != null)
            {
                CheckExtendedRelationInstance(errors, baseElementType, modelName, xElement, relationDefinition);
            }
        }

        /// <summary>
        /// Reports missing children for two groups of queued attributes of this element type. The
        /// first is extended attributes explicitly set to Obligatory. The second is based
        /// attributes with no Obligatory setting whose base attribute is obligatory in the catalog
        /// under modelName; a based attribute with an explicit setting is not checked here.
        /// </summary>
        private void CheckThatAllExtendedAttributeInstancesAreDeclared(
            XElement elementInstance,
            List<string> errors,
            string baseElementType,
            string modelName)
        {
            var obligatoryExtensionAttributesNotDeclared = this.attributeToCheckList.Where(
                    x => x.ElementTypeToWhichThisRelationBelongs == baseElementType && x.Obligatory.HasValue
                         && x.Obligatory.Value == ObligatoryStatus.Obligatory && x.IsExtendedAttribute).Select(x => x.Name)
                .ToArray();
            {
                CheckThatTheseAttributesAreDeclared(
                    elementInstance,
                    obligatoryExtensionAttributesNotDeclared,
                    baseElementType,
                    errors);
            }

            var obligatoryNonOverriddenAttributes = this.attributeToCheckList.Where(
                x => x.ElementTypeToWhichThisRelationBelongs == baseElementType && !x.Obligatory.HasValue
                                                              && x.IsBasedAttribute
                                                              && x.GetIsObligatoryInBaseElement(modelName)).Select(x => x.Name).ToArray();
            CheckThatTheseAttributesAreDeclared(
                elementInstance,
                obligatoryNonOverriddenAttributes,
                baseElementType,
                errors);
        }

        /// <summary>
        /// Adds one error for each listed name that has no child element of the same local name.
        /// </summary>
        private static void CheckThatTheseAttributesAreDeclared(XElement elementInstance, string[] globalObligatoryExtendedAttributes, string baseElementType, List<string> errors)
        {
            foreach (var att in globalObligatoryExtendedAttributes)
            {
                if (!AttributeChecker.ListContainsAttribute(elementInstance, att))
                {
                    errors.Add(
                        "Creation of an instance of " + baseElementType + " failed to declare " + att
                        + " attribute which is marked as obligatory.");
                }
            }
        }

        /// <summary>
        /// A child is accepted when any queued attribute or relation has its name, across all
        /// element types and not only this one; every other child adds one error.
        /// </summary>
        private void CheckThereAreNoUndeclaredAttributeInstances(
            XElement elementInstance,
            List<string> errors,
            string baseElementType)
        {
            foreach (var xElement in elementInstance.Elements())
            {
                var attInElementInstance = xElement.Name.LocalName;

                if (!this.attributeToCheckList.Any(x => x.Name == attInElementInstance)
                    && !this.relationToCheckList.Any(x => x.RelationName == attInElementInstance))
                {
                    errors.Add(
                        "Creation of an instance of " + baseElementType
                        + " attempted using the previously undeclared attribute name " + attInElementInstance + ".");
                }
            }
        }
    }
}
