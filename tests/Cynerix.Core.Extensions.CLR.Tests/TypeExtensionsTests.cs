using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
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

            Assert.Equal(new[] { "AB.A", "AB.B" }, properties.Select(Name));
        }

        [Fact]
        public void GetInterfaceMethods_MapsEachToItsImplementingMethod()
        {
            var methods = typeof(AB).GetInterfaceMethods(typeof(IAB));

            Assert.Equal(new[] { "AB.Sum", "AB.get_A", "AB.get_B", "AB.set_A", "AB.set_B" }, methods.Select(Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void GetPrintableName_NamesANewGenericTypeAskedForOnManyThreadsAtOnce()
        {
            var arguments = new[] { typeof(byte), typeof(short), typeof(int), typeof(long), typeof(double), typeof(decimal), typeof(bool), typeof(char), typeof(string), typeof(object) };
            var types = (from key in arguments from value in arguments select typeof(KeyValuePair<,>).MakeGenericType(key, value)).ToArray();
            var names = new ConcurrentBag<string>();
            var errors = new ConcurrentBag<Exception>();

            // Four threads ask for each type, not yet cached, at the same moment.
            using (var barrier = new Barrier(4))
            {
                var threads = Enumerable.Range(0, 4).Select(_ => new Thread(() =>
                {
                    foreach (var type in types)
                    {
                        barrier.SignalAndWait();
                        try { names.Add(type.GetPrintableName()); }
                        catch (Exception e) { errors.Add(e); }
                    }
                }) { IsBackground = true }).ToList();
                threads.ForEach(t => t.Start());
                Assert.All(threads, t => Assert.True(t.Join(TimeSpan.FromSeconds(30))));
            }

            Assert.Empty(errors);
            Assert.Equal(4, names.Count(n => n == "KeyValuePair<int, string>"));
        }
    }
}
