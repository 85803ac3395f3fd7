/*
 * Builds, once per process, a table mapping each ElementBase subclass in this assembly to its
 * ElementName constant, its BaseType constant and its static GetElementDefinition method, all
 * found by reflection. An instance wraps one application model XML element and adds declarations
 * to it on request. For an element type it invokes the stored method and appends the returned
 * XElement. Enumeration definitions are inserted at the front instead. Two per-instance sets
 * record what was already added, so each type is emitted at most once per manager.
 */
namespace AtfxTools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    using AtfxElements;

    using AtfxTools.RelationsAndAttributes;

    public class AtfxDeclarationsManager
    {
        /// <summary>
        /// Keyed by element class and shared by all instances. It is filled only by the static
        /// constructor, which finishes before any member runs, and is only read afterwards.
        /// </summary>
        private static readonly Dictionary<Type, MethodBinding> _ApixDeclarations = new Dictionary<Type, MethodBinding>();

        private readonly XElement _ApplicationModelElement;

        static AtfxDeclarationsManager()
        {
            // An exception thrown during discovery reaches callers as a
            // TypeInitializationException on the first use of this class, and every later use
            // fails the same way.
            FindCompatibleTypesAndBuildAtfxDeclarations();
        }

        /// <summary>
        /// Per-instance memory of element types already appended, so a repeated request returns
        /// false without touching the XML.
        /// </summary>
        private readonly HashSet<Type> _DeclaredApplicationElementTypes = new HashSet<Type>();
        private readonly HashSet<Type> _DeclaredEnumerationTypes = new HashSet<Type>();

        public AtfxDeclarationsManager(XElement applicationModelElement)
        {
            _ApplicationModelElement = applicationModelElement;
        }

        /// <summary>
        /// Returns null for any type that was not found as an ElementBase subclass during
        /// discovery.
        /// </summary>
        public static string GetElementNameFromElementClass(Type elementClass)
        {
            MethodBinding ad;
            return _ApixDeclarations.TryGetValue(elementClass, out ad) ? ad.Name : null;
        }

        /// <summary>
        /// Returns true when it appended a declaration and false when this manager already had one.
        /// It throws when the type has no binding or its method does not return an XElement.
        /// </summary>
        public bool GenerateApplicationElementDeclarationIfNotAlreadyDeclared(Type elementType, AttributeChecker attributeChecker)
        {
            if (_DeclaredApplicationElementTypes.Contains(elementType)) return false;

            MethodBinding ad;
            if (_ApixDeclarations.TryGetValue(elementType, out ad))
            {
                // The target is null because the method is static. The arguments are this manager,
                // followed by the checker, so the definition method can request further
                // declarations through it. Exceptions thrown inside arrive wrapped in
                // TargetInvocationException.
                var returnValue = ad.Method.Invoke(null, new object[] { this, attributeChecker });
                var xElement = returnValue as XElement;
                if (xElement == null)
                {
                    throw new AtfxWriterException(
                        string.Format("{0} returned invalid element definition:{1}{2}", ad.TargetType.Name, Environment.NewLine, returnValue));
                }
                _ApplicationModelElement.Add(xElement);

                // The type is recorded only after a successful append, so a failed attempt can be
                // retried.
                _DeclaredApplicationElementTypes.Add(elementType);
                return true;
            }
            throw new AtfxWriterException("Element declaration not available via " + elementType.Name + " type.");
        }

        public void GenerateEnumerationDeclaration(Type enumType)
        {
            if (_DeclaredEnumerationTypes.Contains(enumType)) return;

            var enumerationDefinition = AtfxHelper.GetEnumerationDefinition(enumType);
            // AddFirst places enumerations ahead of existing children. With several calls, the
            // most recently declared enumeration ends up first.
            _ApplicationModelElement.AddFirst(enumerationDefinition);

            _DeclaredEnumerationTypes.Add(enumType);
        }

        internal static MethodBinding FindElementDefinitionByName(string elementName)
        {
            // Linear scan. If several classes share an element name, the first in dictionary
            // enumeration order wins. Returns null when nothing matches.
            return _ApixDeclarations.Where(d => d.Value.Name == elementName).Select(d => d.Value).FirstOrDefault();
        }

        internal static MethodBinding FindElementDefinitionByType(Type t)
        {
            MethodBinding declaration;
            return _ApixDeclarations.TryGetValue(t, out declaration) ? declaration : null;
        }

        private static void FindCompatibleTypesAndBuildAtfxDeclarations()
        {
            // IsSubclassOf excludes ElementBase itself but includes abstract subclasses. Every
            // such type, abstract or not, must therefore carry all three members, or discovery
            // throws.
            var typesDeclared = typeof(AtfxDeclarationsManager).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(ElementBase))).ToArray();

            foreach (var declaringTypeBasedOnElementClasses in typesDeclared)
            {
                var elementNameFieldInfo = FindFieldWithDeclaredName(declaringTypeBasedOnElementClasses, "ElementName");
                var baseTypeFieldInfo = FindFieldWithDeclaredName(declaringTypeBasedOnElementClasses, "BaseType");
                var declareElementMethodInfo = FindGetElementDefinitionMethod(declaringTypeBasedOnElementClasses);

                if (elementNameFieldInfo == null || baseTypeFieldInfo == null || declareElementMethodInfo == null)
                {
                    throw new AtfxWriterException(
                        "Classes inheriting from ElementBase must include a static "
                        + "GetElementDefinition method and a public constants ElementName and BaseType.  Obfuscation for these members must be turned off.  "
                        + "Please check definition of class "
                        + declaringTypeBasedOnElementClasses.Name + ".");
                }

                // `as string` turns a constant of any other type into null, which the check below
                // reports.
                var elementName = elementNameFieldInfo.GetRawConstantValue() as string;
                if (elementName == null)
                {
                    throw new AtfxWriterException("ElementName on " + declaringTypeBasedOnElementClasses.Name + " could not be read.  Wrong type?");
                }

                var baseType = baseTypeFieldInfo.GetRawConstantValue() as string;
                if (baseType == null)
                {
                    throw new AtfxWriterException("BaseType on " + declaringTypeBasedOnElementClasses.Name + " could not be read.  Wrong type?");
                }

                // Description carries the BaseType constant, not a free-text description.
                var ad = new MethodBinding()
                             {
                                 TargetType = declaringTypeBasedOnElementClasses,
                                 Name = elementName,
                                 Description = baseType,
                                 Method = declareElementMethodInfo
                             };

                _ApixDeclarations[declaringTypeBasedOnElementClasses] = ad;
            }
        }

        private static MethodInfo FindGetElementDefinitionMethod(Type declaringTypeBasedOnElementClasses)
        {
            var declareElementMethodName = "GetElementDefinition";
            // GetMethod without binding flags sees only public members. Several public overloads
            // with this name would make it throw AmbiguousMatchException.
            var declareElementMethodInfo = declaringTypeBasedOnElementClasses.GetMethod(declareElementMethodName);
            if (declareElementMethodInfo != null)
            {
                if (!declareElementMethodInfo.IsStatic)
                {
                    throw new AtfxWriterException(declareElementMethodName + " should be static in " + declaringTypeBasedOnElementClasses.Name);
                }
            }
            return declareElementMethodInfo;
        }

        private static FieldInfo FindFieldWithDeclaredName(Type declaringTypeBasedOnElementClasses, string declaredName)
        {
            // IsLiteral with !IsInitOnly matches only const fields. A readonly field of the right
            // name is ignored, and discovery then fails with the missing-member exception.
            return
                declaringTypeBasedOnElementClasses.GetFields().FirstOrDefault(f => f.IsLiteral && !f.IsInitOnly && f.Name == declaredName);
        }
    }
}
