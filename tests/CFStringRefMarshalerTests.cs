/*
 * Round-trips text with accented, CJK and emoji characters through CFStringRefMarshaler. The emoji
 * needs a surrogate pair. It also checks that null and empty input give IntPtr.Zero.
 */
using System;
using GALTENEX.Optimization.IOS.Interop;
using Xunit;

namespace Security.Tests
{
    public class CFStringRefMarshalerTests
    {
        [Fact]
        public void TextSurvivesTheTripThroughANativeString()
        {
            CFStringRefMarshaler marshaler = (CFStringRefMarshaler)CFStringRefMarshaler.GetInstance(null);

            IntPtr native = marshaler.MarshalManagedToNative("Grüße, 微信 😀");

            Assert.NotEqual(IntPtr.Zero, native);
            Assert.Equal("Grüße, 微信 😀", marshaler.MarshalNativeToManaged(native));
            // The native string is released only after its text has been compared.
            marshaler.CleanUpNativeData(native);
            Assert.Equal(IntPtr.Zero, marshaler.MarshalManagedToNative(null));
            Assert.Equal(IntPtr.Zero, marshaler.MarshalManagedToNative(""));
        }
    }
}
