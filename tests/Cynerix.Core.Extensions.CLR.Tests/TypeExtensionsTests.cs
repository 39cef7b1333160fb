using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Cynerix.Core.Extensions.CLR.Tests
{
    public class TypeExtensionsTests
    {
        public interface IAB
        {
            int A { get; set; }
            int B { get; set; }
            int Sum();
        }

        public class AB : IAB
        {
            public int A { get; set; }
            public int B { get; set; }
            public int Sum() => A + B;
        }

        private static string Name(MemberInfo member) => member.DeclaringType.Name + "." + member.Name;

        [Fact]
        public void GetInterfaceProperties_MapsEachToItsImplementingProperty()
        {
            var properties = typeof(AB).GetInterfaceProperties(typeof(IAB));

            // The comparison is ordered, so this also requires A to come before B.
            Assert.Equal(new[] { "AB.A", "AB.B" }, properties.Select(Name));
        }

        [Fact]
        public void GetInterfaceMethods_MapsEachToItsImplementingMethod()
        {
            var methods = typeof(AB).GetInterfaceMethods(typeof(IAB));

            // Accessors count as interface methods. The names are sorted because reflection gives
            // methods in no fixed order; ordinal sorting puts "AB.Sum" first because 'S' (0x53)
            // sorts before 'g' (0x67).
            Assert.Equal(new[] { "AB.Sum", "AB.get_A", "AB.get_B", "AB.set_A", "AB.set_B" }, methods.Select(Name).OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
