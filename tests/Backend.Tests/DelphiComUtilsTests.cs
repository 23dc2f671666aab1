using Calsavio.Library.COM;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Decoding the string parameters that a Delphi host passes.
    /// </summary>
    public class DelphiComUtilsTests
    {
        [Fact]
        public void DecodeStringParamStripsOneLeadingMarker()
        {
            Assert.Equal("sa", DelphiComUtils.DecodeStringParam(":sa"));
            Assert.Equal("sa", DelphiComUtils.DecodeStringParam("sa"));
            Assert.Equal(":x", DelphiComUtils.DecodeStringParam("::x"));
            Assert.Equal("", DelphiComUtils.DecodeStringParam(":"));
        }
    }
}
