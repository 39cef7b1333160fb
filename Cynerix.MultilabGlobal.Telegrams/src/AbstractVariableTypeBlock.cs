using System;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// A telegram block that returns the type of a variable.
    /// </summary>
    [Serializable]
    public abstract class AbstractVariableTypeBlock : TelegramBlockBaseFormat
    {

        int _variableReference;

        /// <summary>
        /// Creates a new version of the AbstractVariableTypeBlock
        /// </summary>
        protected AbstractVariableTypeBlock():this(0)
        {	}
        
        /// <summary>
        /// Creates a VariableReferenceBlock for a specified variable.
        /// </summary>
        /// <param name="var">The variable for which this block can be used.</param>
        protected AbstractVariableTypeBlock(int var)
            : this(var, new Ascii())
        { }
        /// <summary>
        /// Creates a VariableReferenceBlock for a specified variable.
        /// </summary>
        /// <param name="var">The variable for which this block can be used.</param>
        /// <param name="format">The formatter used.</param>
        protected AbstractVariableTypeBlock(int var, FormatBase format) : base(EnsureFormatSet(format))
        {
             // Set directly so construction raises no property change.
             _variableReference = var;
        }

        static FormatBase EnsureFormatSet(FormatBase format)
        {
            return format ?? new Ascii();
        }

        /// <summary>
        /// Reference to the variable value which is being serialized to bytes for this block
        /// </summary>
        public int VariableReference
        {
            get { return _variableReference; }
            set
            {
                if (_variableReference != value)
                {
                    _variableReference = value;
                    OnPropertyChanged("VariableReference");
                }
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
                var toUse = data.GetVar(VariableReference);
                // A missing variable or a variable without a unit both produce the formatter's
                // empty value.
                if (toUse==null || toUse.Unit==null)
                {
                    return Format.GetBytes(null);
                }
                // The unit abbreviation text is what gets sent, not the measured value.
                return Format.GetBytes(toUse.Unit.Abbreviation);
            }
            throw new NullReferenceException("No formatter specified");
        }


        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns>The formatters supported.</returns>
        public override Type[] GetAdvicedFormatters()
        {
            return new[] { typeof(Ascii) };
        }

    }
}
