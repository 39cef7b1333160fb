/*
 * Immutable pair of a formula's display name and its application id, used as the value in
 * FormulaNamesContext.ModelNamesContext.
 */
using System;

namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    public class FormulaDisplayEntity
    {
        public string DisplayName { get; private set; }
        public int ApplicationId { get; private set; }

        public FormulaDisplayEntity(string displayName,int applicationId)
        {
            DisplayName = displayName;
            ApplicationId = applicationId;
        }

        public override string ToString()
        {
            // For ("X", 3) this yields "[DisplayName = X; Application Id = 3;]".
            return string.Format("[DisplayName = {0}; Application Id = {1};]", DisplayName, ApplicationId);
        }
    }
}
