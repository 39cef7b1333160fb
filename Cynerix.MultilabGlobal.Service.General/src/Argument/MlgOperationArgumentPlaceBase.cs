/*
 * Abstract base for arguments bound to one place, adding a Place property and two constructors.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    using Cynerix.MultilabGlobal.Service.General.Place;

    // ReSharper disable once CheckNamespace
    public abstract class MlgOperationArgumentPlaceBase : MlgOperationArgumentBase
    {
        public Places Place { get; set; }

        /// <summary>
        /// Leaves Place at the enum's default value, so callers must set it afterwards.
        /// </summary>
        public MlgOperationArgumentPlaceBase()
            : base()
        {
            
        }


        public MlgOperationArgumentPlaceBase(Places place)
            : base()
        {
            this.Place = place;
        }
    }
}
