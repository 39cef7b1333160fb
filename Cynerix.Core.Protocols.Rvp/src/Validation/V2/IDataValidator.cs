using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;

namespace Cynerix.Core.Protocols.Rvp.Validation.V2
{
    /// <summary>
    /// One overload per configuration kind; the X axis is validated singly, the rest as arrays.
    /// </summary>
    internal interface IDataValidator
    {
        ValidationResult Validate(SignalizationType[] signalizationTypes);
        ValidationResult Validate(ResultArea[] areas);
        ValidationResult Validate(TextArea[] areas);
        ValidationResult Validate(ChannelConfiguration[] channels);
        ValidationResult Validate(XAxisConfiguration config);
        ValidationResult Validate(YAxisConfiguration[] configs);
    }
}
