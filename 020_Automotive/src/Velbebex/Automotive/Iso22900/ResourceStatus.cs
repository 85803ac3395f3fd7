namespace Velbebex.Automotive.Iso22900
{
    public readonly struct ResourceStatus
    {
        private readonly uint resourceId;
        private readonly ResourceStatusFlags resourceStatusFlags;

        /// <summary>
        /// Gets the resource identifier.
        /// </summary>
        public uint ResourceId => resourceId;

        /// <summary>
        /// Gets the resource status flags.
        /// </summary>
        public ResourceStatusFlags Status => resourceStatusFlags;

        /// <summary>
        /// The flags come from the Reserved field of each native entry returned by
        /// GetResourceStatus.
        /// </summary>
        internal ResourceStatus(uint resourceId, ResourceStatusFlags resourceStatusFlags)
        {
            this.resourceId = resourceId;
            this.resourceStatusFlags = resourceStatusFlags;
        }
    }
}
