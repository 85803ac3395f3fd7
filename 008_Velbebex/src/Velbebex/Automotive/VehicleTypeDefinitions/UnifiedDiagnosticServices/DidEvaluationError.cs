namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
    /// <summary>
    /// Successful is first, so it is 0 and the default. Values are unnumbered, so reordering
    /// members changes any stored or compared value. The scaling errors are separate from their
    /// evaluation counterparts, so a failure can be traced to the scaling step.
    /// </summary>
    public enum DidEvaluationError
    {
        /// <summary>
        /// No error has occurred.
        /// </summary>
        Successful,

        /// <summary>
        ///  The <see cref="VehicleTypeDefinitionTrees.NamedNode"/>'s expression could not be handled.
        /// </summary>
        ExpressionNotUnderstood,

        /// <summary>
        ///  The size of the received response data is not large enough to extract the required bytes.
        /// </summary>
        SizeOfReceivedResponseDataInsufficient,

        /// <summary>
        /// The declared size in bytes is insufficient (i.e. greater than 8) for the given expression.
        /// </summary>
        DeclaredSizeInBytesInsufficient,

        /// <summary>
        /// An error occurred while attempting to evaluate an expression.
        /// </summary>
        ExpressionEvaluationFailed,

        /// <summary>
        ///  An overflow occurred.
        /// </summary>
        OverflowOccurred,

        /// <summary>
        ///  The response data stream is null.
        /// </summary>
        ResponseDataWasNull,

        /// <summary>
        ///  The scaling expression could not be understood.
        /// </summary>
        ScalingExpressionNotUnderstood,

        /// <summary>
        /// An overflow occurred during a scaling operation for the DID.
        /// </summary>
        OverflowOccurredDuringScaling,

        /// <summary>
        ///  An error occurred during the evaluation of a scaling expression.
        /// </summary>
        ScalingExpressionEvaluationFailed,
    }
}
