namespace SharedKernel.Workflow.Enums
{
    public enum MainRequestMainType
    {
        Request = 0,
        CancelRequest = 1
    }

    /// <summary>
    /// The names are the ConfigKey values of ConfigParameter.
    /// </summary>
    public enum ConfigParametersKeys
    {
        WFOvertimeTable,
        SyncUsedWebTransaction
    }
}
