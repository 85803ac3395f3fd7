namespace AtfxTools.RelationsAndAttributes
{
    /// <summary>
    /// Represents "obligatory" status of relation
    /// </summary>
	public enum ObligatoryStatus
	{
        /// <summary>
        /// relation is obligatory
        /// </summary>
        Obligatory = 0,

        /// <summary>
        /// relation is optional
        /// </summary>
		Optional = 1
	}
}
