namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A value an application can show in one of its display slots: an evaluation type or a formula.
    /// </summary>
    public class DisplayVariableType : DataEntityBase
    {
        public DisplayVariableType()
        {
        }

        public DisplayVariableType(string displayName, string uniqueName, int id, bool isFormulaType)
        {
            DisplayName = displayName;
            UniqueName = uniqueName;
            ID = id;
            IsFormulaType = isFormulaType;
        }

        public DisplayVariableType(DisplayVariableType other)
            : this(other.DisplayName, other.UniqueName, other.ID, other.IsFormulaType)
        {
        }

        /// <summary>
        /// The evaluation type id.
        /// </summary>
        public int ID { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The evaluation type name formulas refer to.
        /// </summary>
        public string UniqueName { get; set; }

        public bool IsFormulaType { get; set; }
    }
}
