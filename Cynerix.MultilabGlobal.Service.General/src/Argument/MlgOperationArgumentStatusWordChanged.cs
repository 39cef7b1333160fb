/*
 * Argument carrying a raw status word for a place, alongside separate status bytes.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentStatusWordChanged : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Nothing here derives the byte properties below from this array; each one is set on its
        /// own.
        /// </summary>
        public byte[] StatusWord { get; set; }
        public byte ErrorByte { get; set; }
        public byte EvaluationByteChannel0 { get; set; }
        public byte EvaluationByteChannel1 { get; set; }
        public byte BathLevelEmfStatus { get; set; }
        public byte QuikTapStatus { get; set; }
    }
}
