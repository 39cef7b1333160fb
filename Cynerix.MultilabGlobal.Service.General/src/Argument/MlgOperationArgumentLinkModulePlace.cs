using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Links a module id to a place.
    /// </summary>
    public class MlgOperationArgumentLinkModulePlace : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the module id
        /// </summary>
        public int ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the place
        /// </summary>
        public Place.Places Place { get; set; }
    }
}
