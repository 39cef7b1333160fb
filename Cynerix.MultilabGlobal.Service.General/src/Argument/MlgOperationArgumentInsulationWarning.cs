using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The warning flag applies to the Place given here.
    /// </summary>
    public class MlgOperationArgumentInsulationWarning : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the place where the warning occurred
        /// </summary>
        public Place.Places Place { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the insulation is on place 1
        /// </summary>
        public bool InsulationWarning { get; set; }
    }
}
