namespace NorleFen.DalDefinitions
{
    /// <summary>
    /// Intelligent probes a 4000A input reports; NoProbe (the default) when none is fitted. A to D
    /// are the plain test leads.
    /// </summary>
    public enum VelbebexConnectProbe
    {
        NoProbe = 0,
        A,
        B,
        C,
        D,
        CL006,
        CL10INDXL,
        CSP_P001A,
        CS_P002A,
        CT_5010,
        CT_5011,
        CT_5012,
        CT_5013,
        GenericCurrentProbeTA189,
        IntelligentProbeMeggerBloc,
        OptoElectronicSensor,
        PRV_Strain,
        PV103,
        TA194
    }
}
