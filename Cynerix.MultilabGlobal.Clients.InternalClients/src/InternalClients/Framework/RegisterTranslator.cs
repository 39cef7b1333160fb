/*
 * Builds a Level2 RegisterTelegram from a service Register, copying its name, register string and
 * ID.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Level2.Entities;
using Telegram = Cynerix.iM2.Level2.Entities.Telegram;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    public class RegisterTranslator
    {
        public Telegram GetTelegram(Register register)
        {
            // A null register gives a null telegram instead of an exception, so callers have to
            // handle null.
            if (register == null)
            {
                return null;
            }
            RegisterTelegram telegram = new RegisterTelegram
                                        {
                                            Name = register.Name,
                                            Value = register.RegisterString,
                                            ID = register.RegisterId
                                        };
            // Called only after Name, Value and ID are set, so it works on the filled telegram.
            telegram.ConstructDataCollection();
            
            return telegram;
        }
    }
}
