using System;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// A telegram block that returns the value of a variable.
    /// </summary>
    [Serializable]
    public abstract class AbstractVariableBlock : TelegramBlockBaseFormat
    {
        /// <summary>
        /// Reference to the variable value which is being serialized to bytes for this block
        /// </summary>
        public int[] VariableReferences;

        /// <summary>
        /// Creates a new version of the AbstractVariableBlock
        /// </summary>
        protected AbstractVariableBlock(){}
        /// <summary>
        /// Creates a VariableReferenceBlock for a specified variable.
        /// </summary>
        /// <param name="var">The variable for which this block can be used.</param>
        /// <param name="format">The formatter used.</param>
        public AbstractVariableBlock(int var, FormatBase format = null)
            : this(new[] { var }, format)
        { }

        /// <summary>
        /// Creates a VariableReferenceBlock for a specified variable.
        /// </summary>
        /// <param name="var">The variable for which this block can be used.</param>
        /// <param name="format">The formatter used.</param>
        public AbstractVariableBlock(int[] var, FormatBase format = null)
            : base(format)
        {
            // The array is stored as given: its order is the order of preference, and null or
            // empty leaves no variable to look up.
            VariableReferences = var;
            if (format == null)
            {
                // The base receives the null format first; a DoubleText default is set afterwards.
                Format = new DoubleText();
            }
        }

        /// <summary>
        /// Converts the specified object to a <see cref="byte[]" /> using the specified format.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            if (Format != null)
            {
                ResultBase toUse = null;
                if (VariableReferences != null)
                {
                    for (int idx = 0; idx < VariableReferences.Length; idx++)
                    {
                        // Variables are tried in order, and the first one with state OK wins. If
                        // none is OK, the last looked-up value is used, even if it is null or not
                        // OK.
                        toUse = data.GetVar(VariableReferences[idx]);
                        if (toUse != null && (toUse == null || toUse.State == ResultState.Valid)) { break; }
                    }
                }
                // The formatter receives the whole result object, or null when there are no
                // references.
                return Format.GetBytes(toUse);
            }
            throw new NullReferenceException("No formatter specified");
        }


        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns>The formatters supported.</returns>
        public override Type[] GetAdvicedFormatters()
        {
            return new[] { typeof(DoubleBinary), typeof(DoubleText), typeof(FloatBinary), typeof(Int8Binary), typeof(Int16Binary), typeof(IntegerBinary) };

        }
    }
}
