/*
 * Workflow status and result enums whose names show up as grid Status text.
 */
namespace DAL.Workflow
{
    public enum WFStatus
    {
        New,
        InProgress,
        Completed
    }

    public enum WFResult
    {
        None,
        Approved,
        Rejected
    }
}
