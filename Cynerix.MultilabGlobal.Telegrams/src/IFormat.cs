/*
 * Encoder contract: turn a value into bytes and report which input types it accepts.
 */
using System;

namespace Cynerix.MultilabGlobal.Telegrams
{

    public interface IFormat
    {

        byte[] GetBytes(object value);

        Type[] SupportedTypes();

        bool IsSupported(Type format);
    }

}
