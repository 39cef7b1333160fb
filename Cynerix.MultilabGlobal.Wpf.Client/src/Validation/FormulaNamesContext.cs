/*
 * Static, process-wide holder of formula data shared between views and validation. Callers set the
 * name list, the formulas model and the formula being edited, and AppTypeFormulas is derived from
 * the model. ModelApplicationFormulas and its selected formula must be set before AppTypeFormulas
 * is read.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    public static class FormulaNamesContext
    {
        private static List<KeyValuePair<string, FormulaDisplayEntity>> _modelContext;
        private static ModelApplicationFormulas _ModelApplicationFormulas;

        public static ApplicationFormula CurrentEditedFormula { get; set; }
           
        
        public static List<KeyValuePair<string, FormulaDisplayEntity>> ModelNamesContext
        {
            get
            {
                return _modelContext;
            }
            set
            {
                _modelContext = value;
            }
        }
        public static ModelApplicationFormulas ModelApplicationFormulas
        {
            get
            {
                return _ModelApplicationFormulas;
            }
            set
            {
                _ModelApplicationFormulas = value;
            }
        }

        public static List<string> AppTypeFormulas
        {
            get
            {
                var result = new List<string>();
                // With no application on the selected formula, the list stays empty. Otherwise it
                // holds the names of formulas whose application has the same Name, dropping any
                // formula that shares the selected formula's name. For example, selecting A1 among
                // A1 (X), A2 (X) and B1 (Y) gives ["A2"].
                if (ModelApplicationFormulas.SelectedAppliationFormula.Application != null)
                result = ModelApplicationFormulas.ApplicationFormulas.Where(x => x.Application.Name == ModelApplicationFormulas.SelectedAppliationFormula.Application.Name && x.Name != ModelApplicationFormulas.SelectedAppliationFormula.Name).Select(x=>x.Name).ToList();
                return result;
            }
        }
    }
}
