/*
 * Holds an immutable command address of object, instance, command code and extension, with value
 * equality over all four fields and a matching hash.
 */
namespace Cynerix.iM2.Hardware.Anybus.Message
{
    using System;
    using global::Cynerix.iM2.Hardware.Anybus.ObjectModel;

    class ObjectCommand : IEquatable<ObjectCommand>
    {
        public ObjectCommand(ObjectId objectId, ushort instanceId, byte commandCode, ushort commandExtension)
        {
            ObjectId = objectId;
            InstanceId = instanceId;
            CommandCode = commandCode;
            CommandExtension = commandExtension;
        }

        public ObjectId ObjectId { get; }

        public ushort InstanceId { get; }

        public byte CommandCode { get; }

        public ushort CommandExtension { get; }

        public override string ToString()
        {
            // Prints in hexadecimal with a leading space, and puts the extension before the code,
            // which follows the word action.
            return string.Format(" {0:X} {1:X} {2:X} action {3:X}", ObjectId, InstanceId, CommandExtension, CommandCode);
        }

        public bool Equals(ObjectCommand other)
        {
            // Casting to object compares the reference directly instead of going through the
            // overloaded operator.
            if ((object)other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ObjectId == other.ObjectId && InstanceId == other.InstanceId && CommandCode == other.CommandCode
                   && CommandExtension == other.CommandExtension;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact type match, so a derived instance never equals a base one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ObjectCommand)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the four equality fields by multiplying by 397 and XORing; object byte 1 and
            // instance 2 give 397 XOR 2 = 399 before the next step.
            return (((((byte)ObjectId * 397) ^ InstanceId.GetHashCode()) * 397) ^ CommandCode.GetHashCode()) * 397 ^ CommandExtension.GetHashCode();
        }

        public static bool operator ==(ObjectCommand left, ObjectCommand right)
        {
            // The static object Equals treats two nulls as equal and one null as unequal, then
            // defers to the override.
            return Equals(left, right);
        }

        public static bool operator !=(ObjectCommand left, ObjectCommand right)
        {
            return !Equals(left, right);
        }
    }
}
