/*
 * Pins the rules of the value helpers through the results their calls are expected to give.
 */
using System;
using Xunit;

namespace Tiles.Tests
{
    public class LauncherExtensionsTests
    {
        [Fact]
        public void ValueHelpersFollowTheirRules()
        {
            Assert.True(3.IsIn(1, 2, 3));
            Assert.False(4.IsIn(1, 2, 3));
            // With no values given, 0 is expected to match and 5 is not.
            Assert.True(0.IsIn());
            Assert.False(5.IsIn());
            Assert.True("Notepad".IsIn(StringComparison.OrdinalIgnoreCase, "calc", "notepad"));
            Assert.False("Notepad".IsIn(StringComparison.Ordinal, "calc", "notepad"));

            // 5 (101) and 6 (110) share bit 4, while 1 and 2 share no bit, and only the first pair
            // is expected to pass.
            Assert.True(5.HasFlag(6));
            Assert.False(1.HasFlag(2));

            Assert.True(0.5.IsCloseTo(0.5));
            Assert.True(0.0.IsCloseTo(1e-15));
            Assert.False(1.0.IsCloseTo(1.001));

            // Both bounds count as inside.
            Assert.True(5.IsValueBetween(5, 10));
            Assert.True(10.IsValueBetween(5, 10));
            Assert.False(11.IsValueBetween(5, 10));
        }
    }
}
