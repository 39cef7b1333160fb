/*
 * Adds no members of its own, so only the inherited Place is carried.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentDisableDDL : MlgOperationArgumentPlaceBase
    { }
}
