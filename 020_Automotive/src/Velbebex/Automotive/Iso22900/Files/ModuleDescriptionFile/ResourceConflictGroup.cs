namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     <para>
    ///         Defines a group of <see cref="Resource" /> that cannot be used simultaneously. This scenario could occur if
    ///         there were a limited number of serial buses on the module, or a limited number of transceivers available.
    ///     </para>
    ///     <para>
    ///         Each <see cref="ModuleType" /> belongs to a single resource conflict group, so for example, if there are
    ///         10 buses configurable, then we would need 10 <see cref="ModuleType" />s; the ModuleType expected is based on the
    ///         configuration of the tool probably done by the vendor. In this case, all 10 ModuleTypeREFs would belong to the
    ///         same ResourceConflictGroup
    ///     </para>
    /// </summary>
    public class ResourceConflictGroup
    {
        /// <summary>
        ///     Resource References that are supported by this module.
        /// </summary>
        [System.Xml.Serialization.XmlElement("RESOURCE")]
        public Reference[] ResourceReferences { get; set; }
    }
}
