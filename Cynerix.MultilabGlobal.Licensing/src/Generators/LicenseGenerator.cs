/*
 * Reads and writes license files. On write, a License is XML-serialized into memory and
 * DES-encrypted through Crypto; on read, it is decrypted and then deserialized. Read logs every
 * failure and returns null, which LicenseValidator maps to InvalidFile. Create lets exceptions
 * reach the caller.
 */
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Licensing.Encryption;
using Cynerix.iM2.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    public class LicenseGenerator : ILicenseReader, ILicenseCreator
    {
        public License Read(string file)
        {
            License license = null;

            try
            {
                using (FileStream fileStreamIn = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (MemoryStream memoryStreamOut = new MemoryStream())
                {
                    Crypto.DecryptStream(fileStreamIn, memoryStreamOut);

                    memoryStreamOut.Position = 0;

                    // XmlSerializer ignores the DataContract attributes, so the file layout
                    // follows License's public read-write properties.
                    XmlSerializer serializer = new XmlSerializer(typeof(License));
                    license = (License)serializer.Deserialize(memoryStreamOut);
                }
            }
            catch(Exception e)
            {
                // Covers a missing or locked file, a wrong key or padding error, and malformed XML
                // alike.
                MlgLogger.Instance.WriteLogEntryAssync(e, e.Message, CategorySource.Critical, TraceEventType.Error, PriorityFilter.HighestPriority);
            }

            return license;
        }

        public void Create(License license, string file)
        {
            // FileMode.Create truncates an existing file as soon as it opens, so an exception
            // during serialization leaves the file empty.
            using (FileStream fileStreamOut = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
            using (MemoryStream memoryStreamOut = new MemoryStream())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(License));
                serializer.Serialize(memoryStreamOut, license);
                memoryStreamOut.Position = 0;

                Crypto.EncryptStream(memoryStreamOut, fileStreamOut);
            }
        }
    }
}
