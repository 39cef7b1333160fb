using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Hardware
{
    /// <summary>
    /// The test state of one hardware or software component. Checkers derive from it, mark themselves
    /// with HardwareComponentDirective and override the Get* methods; Refresh runs them, and
    /// CastToGeneric gives the plain result that travels to the clients.
    /// </summary>
    public class HardwareComponent
    {
        /// <summary>
        /// The checker class of each component type, from the loaded assemblies.
        /// </summary>
        public static readonly Dictionary<HardwareComponentType, Type> _directives = FindDirectives();

        public HardwareComponentType HardwareComponentType { get; set; }

        public InstallState InstallState { get; set; }

        public OperationalState OperationalState { get; set; }

        public string HardwareVersion { get; set; }

        public string SoftwareVersion { get; set; }

        public bool IsInUse { get; set; }

        /// <summary>
        /// On the base class this gives Unspecified states, empty versions and not in use.
        /// </summary>
        public void Refresh(SettingsDetails settings)
        {
            InstallState = GetInstallState();
            OperationalState = GetOperationalState();
            HardwareVersion = GetHardwareVersion();
            SoftwareVersion = GetSoftwareVersion();
            IsInUse = DetermineIsInUse(settings);
        }

        public bool DetermineIsInUse(SettingsDetails settings)
        {
            return GetInUse(settings);
        }

        public bool VersionFeaturesAreCompatible(SettingsDetails settings)
        {
            return GetVersionFeaturesAreCompatible(settings);
        }

        public HardwareComponent CastToGeneric()
        {
            // The copy is a plain base instance, so the checker's own type and fields are dropped.
            // HardwareComponentType is kept so CastToSpecific can find the checker again.
            return new HardwareComponent
            {
                HardwareComponentType = HardwareComponentType,
                InstallState = InstallState,
                OperationalState = OperationalState,
                HardwareVersion = HardwareVersion,
                SoftwareVersion = SoftwareVersion,
                IsInUse = IsInUse
            };
        }

        /// <summary>
        /// A plain component (e.g. one that came from a client) as an instance of its type's checker class, with its
        /// state; a checker, or a type without one, is returned as it is.
        /// </summary>
        public HardwareComponent CastToSpecific()
        {
            Type specific;
            // Only a plain base instance is converted. A subclass is already specific, and a type
            // with no registered checker stays plain.
            if (GetType() != typeof(HardwareComponent) || !_directives.TryGetValue(HardwareComponentType, out specific))
                return this;

            // The checker class needs a public parameterless constructor, or Activator throws.
            HardwareComponent component = (HardwareComponent)Activator.CreateInstance(specific);
            component.HardwareComponentType = HardwareComponentType;
            component.InstallState = InstallState;
            component.OperationalState = OperationalState;
            component.HardwareVersion = HardwareVersion;
            component.SoftwareVersion = SoftwareVersion;
            component.IsInUse = IsInUse;
            return component;
        }

        /// <summary>
        /// Hooks around a test cycle. The base does nothing, so checkers override only what they
        /// need.
        /// </summary>
        public virtual void NewTestCycleStarts()
        {
        }

        public virtual void PostTestCycle()
        {
        }

        protected virtual InstallState GetInstallState()
        {
            return InstallState.Unspecified;
        }

        protected virtual OperationalState GetOperationalState()
        {
            return OperationalState.Unspecified;
        }

        protected virtual string GetHardwareVersion()
        {
            return string.Empty;
        }

        protected virtual string GetSoftwareVersion()
        {
            return string.Empty;
        }

        protected virtual bool GetInUse(SettingsDetails settings)
        {
            return false;
        }

        /// <summary>
        /// True by default, so a checker without its own rule never fails the version check.
        /// </summary>
        protected virtual bool GetVersionFeaturesAreCompatible(SettingsDetails settings)
        {
            return true;
        }

        public override string ToString()
        {
            return HardwareComponentType.ToString();
        }

        private static Dictionary<HardwareComponentType, Type> FindDirectives()
        {
            Dictionary<HardwareComponentType, Type> directives = new Dictionary<HardwareComponentType, Type>();
            // The static field calls this once, when the class is first used, so assemblies loaded
            // after that are never scanned.
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes))
            {
                HardwareComponentDirectiveAttribute directive = type.GetCustomAttribute<HardwareComponentDirectiveAttribute>();
                // When two classes claim the same type, the last one enumerated wins. The
                // attribute on a class not derived from HardwareComponent is ignored.
                if (directive != null && typeof(HardwareComponent).IsAssignableFrom(type))
                    directives[directive.Type] = type;
            }
            return directives;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the array holds null for them; the loadable ones
                // are still used.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
