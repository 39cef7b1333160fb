/*
 * ActivationState reports the outcome of each TwinCATTask step, and ExitCodes are the process exit
 * codes Program passes to Environment.Exit; 000 is simply zero.
 */
namespace TwinCATActivation.Enums
{
    public enum ActivationState
    {
        SUCCESS = 000,
        INIT = 100,
        INVALIDARGUMENT = 401,
        ERROROCCURRED = 402,
    }
    public enum ExitCodes
    {
        SUCCESS = 000,
        HELP = 101,
        ERROR_NO_ADMIN = 401,
        ERROR_FAILED_READ = 402,
        ERROR_FAILED_OPEN = 403,
        ERROR_FAILED_ACTIVATE = 404,
        ERROR_FAILED_START = 405,
        ERROR_FAILED_CREATE = 406,
        ERROR_FAILED_MSG_FLT = 407,
        ERROR_FAILED_PARSE = 450,
    }
}
