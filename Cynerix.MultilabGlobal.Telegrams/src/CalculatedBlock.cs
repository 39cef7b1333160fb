using Cynerix.iM2.Localization;
using System;

namespace Cynerix.MultilabGlobal.Telegrams
{

    /// <summary>
    /// The calculated block,
    /// </summary>
    [Serializable]
    [HiddenBlock]
    public class CalculatedBlock : AbstractVariableBlock
    {
        /// <summary>
        /// Creates a new version of the CalculatedBlock
        /// </summary>
        public CalculatedBlock()
            : this(1000)
        { }
        /// <summary>
        /// Creates a CalculatedBlock for a specified variable.
        /// </summary>
        /// <param name="var">The variables for which this block can be used.</param>
        public CalculatedBlock(int var) : this(new[] { var },null){}
        /// <summary>
        /// Creates a CalculatedBlock for the specified variables.
        /// </summary>
        /// <param name="var">The variables for which this block can be used.</param>
        /// <param name="format">The formatter used.</param>
        public CalculatedBlock(int[] var, FormatBase format = null) : base(var, format) { }

        /// <summary>
        /// Creates a CalculatedBlock for a specified variable.
        /// </summary>
        /// <param name="var">The variable for which this block can be used.</param>
        /// <param name="format">The formatter used.</param>
        public CalculatedBlock(int var, FormatBase format = null) : base(new[] { var }, format) { }

        /// <summary>
        /// Gets the type of the telegram block.
        /// </summary>
        /// <value>
        /// The type of the telegram block.
        /// </value>
        [System.Xml.Serialization.XmlIgnore]
        public override Enums.TelegramBlockTypes TypeId
        {
            get { return Enums.TelegramBlockTypes.Calculated; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The block is marked HiddenBlock, and the parameterless constructor refers to
            // variable 1000.
            return LocalizationManager.GetTranslatedText("CalculatedValue");
        }

    }
}
