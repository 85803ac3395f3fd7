namespace NorleFen.Resources
{
    /// <summary>The named string tables the resource provider reads from.</summary>
    public enum ResourceBundles
    {
        Product,
        DevicesModels,
        AppMessages,
        RBInteractiveTestView,
        VelbebexConnectProbes,
    }
}
