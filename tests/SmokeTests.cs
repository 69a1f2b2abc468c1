using Xunit;
namespace Lantedor.Media.Common.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Runs() { Assert.Equal("1920x1088", new SupportedCodec(EncodingType.H264, NoEncoderParameters.Instance).GetOutputResolution(new Resolution(1920, 1080)).ToString()); }
    }
}
