/*
 * Answers requests to the Profinet IO object itself and registers its single instance under key 1.
 * GetResponse handles only get-attribute, and since no attribute is readable every object-level
 * request gets a not-supported reply. The custom command codes are declared here, but this class's
 * GetResponse never compares against them.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ProfinetIo
{
    internal sealed class ProfinetIoObject : ObjectBase<IProfinetIoInstance>, IProfinetIoObject
    {
        #region Singleton

        private static ProfinetIoObject _singletonInstance;

        /// <summary>
        /// The object is created on first access and reused after that.
        /// </summary>
        public static ProfinetIoObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new ProfinetIoObject());

        #endregion Singleton

        /// <summary>
        /// Attribute of the object.
        /// </summary>
        internal enum Attribute : byte
        {
            Name = 1,
            Revision = 2,
            NumberOfInstances = 3,
            HighestInstanceNumber = 4
        }

        /// <summary>
        /// Custom command codes.
        /// </summary>
        internal enum CustomCommandCode : byte
        {
            /// <summary>
            /// The codes run from 0x10 to 0x1B and then 0x1E. 0x1C and 0x1D have no member, so
            /// casting either one gives an unnamed enum value.
            /// </summary>
            GetRecord = 0x10,
            SetRecord = 0x11,
            GetImRecord = 0x12,
            SetImRecord = 0x13,
            ArCheckInd = 0x14,
            CfgMismatchInd = 0x15,
            ArInfoInd = 0x16,
            EndOfPrmInd = 0x17,
            ArOfflineInd = 0x18,
            ArAbortInd = 0x19,
            PlugSubmoduleFailed = 0x1A,
            ExpectedIdentInd = 0x1B,
            IndicateDevice = 0x1E
        }

        /// <summary>
        /// The id member is named ProfiNetIo, which is spelled differently from the class name.
        /// </summary>
        internal ProfinetIoObject() : base(ObjectId.ProfiNetIo)
        {
            // Key 1 is the only instance added, so routing accepts only instance ids 0 and 1.
            Instances.Add(1, new ProfinetIoInstance(instanceId: 1, parent: this));
        }

        /// <inheritdoc />
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension,byte[] msgData)
        {
            // Command codes other than get-attribute, including the custom codes above, leave the
            // value null.
            byte[] responseValue = null;
            if (commandCode == (byte)ObjectCommandCode.GetAttribute)
            {
                responseValue = GetAttributeValue((Attribute)commandExtension);
            }

            // A null value means the request is answered as not supported.
            if (responseValue != null)
            {
                return CreateResponse(commandCode, commandExtension, responseValue);
            }

            return CreateNotSupportedResponse(commandCode, commandExtension);
        }

        /// <summary>
        /// Reads an attribute.
        /// </summary>
        /// <param name="attributeNumber">The attribute number.</param>
        /// <returns>The value of the attribute.</returns>
        private byte[] GetAttributeValue(Attribute attributeNumber)
        {
            // With no cases, every get-attribute request returns null.
            switch (attributeNumber)
            {
                default:
                    return null;
            }
        }

    }
}
