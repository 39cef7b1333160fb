/*
 * Client kinds stored as unsigned int, hence marked not CLS compliant.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    using System;

    [Serializable]
    [CLSCompliant(false)]
    public enum MlgClientType : uint
    {
        Local = 0,
        Remote = 1,
        RemoteHmi = 2,
        Viewer = 3
    }
}
