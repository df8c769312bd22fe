/*
 * Two empty marker interfaces that declare no members to implement.
 */
namespace BLL.Workflow._IAppServices
{
    public interface ILogData
    {
    }

    public interface ISendMailData
    {
    }
}
