/*
 * Decides whether a command may be sent at the current interaction level. Initialize scans this
 * assembly for concrete classes marked with InteractionLevelSupportAttribute and maps each class's
 * type handle to its supported levels. IsSupported checks a command's type against that map and
 * against the level set by AssignLevel, which starts as Normal. The map is null until Initialize
 * runs, so Initialize must come before IsSupported is asked about a native command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    internal class InteractionLevelManager : IOperatableInteractionLevelManager
    {
        private readonly INativeCommandsLibrary _nativeCommandsLibrary;

        public InteractionLevelManager(INativeCommandsLibrary nativeCommandsLibrary)
        {
            _nativeCommandsLibrary = nativeCommandsLibrary;
            _currentLevel = InteractionLevel.Normal;
        }

        Dictionary<RuntimeTypeHandle, InteractionLevel[]> _leveledTypes;
        InteractionLevel _currentLevel;

        public void Initialize()
        {
            // Single() throws if a class carries more than one matching attribute, counting
            // inherited ones. Classes whose SupportedLevels is null or empty are left out of the
            // map, so they end up unsupported.
            _leveledTypes = Assembly.GetAssembly(GetType())
                                    .GetTypes()
                                    .Where(t => !t.IsAbstract && t.IsClass)
                                    .Where(t => Attribute.IsDefined(t, typeof(InteractionLevelSupportAttribute)))
                                    .Select(s => new 
                                        {
                                            Type = s.TypeHandle, 
                                            Levels =   s.GetCustomAttributes(typeof(InteractionLevelSupportAttribute), true)
                                                        .OfType<InteractionLevelSupportAttribute>()
                                                        .Single()
                                                        .SupportedLevels
                                        })
                                    .Where(w => w.Levels != null && w.Levels.Any())
                                    .ToDictionary(k => k.Type, v => v.Levels);
        }

        public void AssignLevel(InteractionLevel level)
        {
            _currentLevel = level;
        }

        public bool IsSupported(IRvpSerializableCommand commandToSend)
        {
            // Non-native commands skip the level check and are always allowed.
            if(!_nativeCommandsLibrary.IsNative(commandToSend))
            {
                return true;
            }

            var handle = commandToSend.GetType().TypeHandle;
            // A native class without the attribute, or with an empty level list, is always
            // refused.
            if (!_leveledTypes.ContainsKey(handle))
            {
                return false;
            }

            // For example, a class marked only for Normal passes while the level is Normal and is
            // refused after AssignLevel switches to any other level.
            return _leveledTypes[handle].Contains(_currentLevel);
        }
    }
}
