/*
 * Two Act overloads take either an error alone or a response plus an error.
 */
using Lanlavel.Base.Errors;
namespace SYNETOR.Online2.RPCTypes
{
    public interface IRPCResponseAction
    {
        void Act(IError error);
        void Act(object response, IError error);
    }
}
