/*
 * Models the Anybus object as a singleton, created on first access and reused afterwards, that
 * holds instance 1.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus
{
    internal sealed class AnybusObject : ObjectBase<IAnybusInstance>, IAnybusObject
    {
                private static AnybusObject _singletonInstance;
                public static AnybusObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new AnybusObject());
        internal AnybusObject() : base(ObjectId.AnybusObject)
        {
            // GetInstance casts Instances[1] without a check, so it relies on this entry being
            // added at construction.
            Instances.Add(1, new AnybusInstance(1, this));
        }
        public IAnybusInstance GetInstance()
        {
            return (IAnybusInstance)Instances[1];
        }
        internal enum Attribute : byte
        {
            Name = 1,
            Revision = 2,
            NumberOfInstances = 3,
            HighestInstanceNumber = 4
        }
    }
}
