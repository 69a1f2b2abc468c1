/*
 * Checks how decoder selection records are kept and reported: a list of per-decoder decisions
 * whose selected decoder follows the latest accepting or fallback entry, event args that carry
 * that list together with a frame format and a digital-zoom flag derived from the decoder type,
 * and the extension helpers on allocation decisions and decoder types.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public class DecoderSelectionTests
    {
        private static DecoderSelectionDecision Decide(DecoderType decoder, DecoderAllocationDecision decision, params string[] log)
        {
            // Wraps the decision and its log lines in a DecoderSelectionLog, so each inquiry in
            // the tests fits on one line.
            return new DecoderSelectionDecision(decoder, new DecoderSelectionLog(decision, log));
        }

        [Fact]
        public void SelectsTheLastAcceptedOrFallbackDecoder()
        {
            var inquiries = new DecoderSelectionInquiries();
            Assert.Equal(DecoderType.None, inquiries.SelectedDecoderType);

            // A refusal is recorded but selects nothing; only the accepted entry below changes the
            // selection.
            inquiries.AddDecision(Decide(DecoderType.Nvidia, DecoderAllocationDecision.GpuLoadExceeded, "GPU at 95%"));
            inquiries.AddDecision(Decide(DecoderType.QuickSync, DecoderAllocationDecision.Accepted));
            Assert.Equal(DecoderType.QuickSync, inquiries.SelectedDecoderType);
            // A later fallback replaces the decoder accepted earlier, so the selection is the last
            // accepting entry, not the first.
            inquiries.AddDecision(Decide(DecoderType.AvCodec, DecoderAllocationDecision.Fallback));
            Assert.Equal(DecoderType.AvCodec, inquiries.SelectedDecoderType);

            var refused = inquiries.Decisions[0];
            Assert.False(refused.IsSelected);
            // The text shows the decoder name, then the decision name, then each log entry on its
            // own tab-indented line, with the lines joined by CRLF.
            Assert.Equal("Decision for decoder Nvidia\r\nOutcome: GpuLoadExceeded\r\n\tGPU at 95%", refused.ToString());

            var change = new DecodingModeChangeEventArgs(DecoderType.AvCodec, VideoFrameFormat.Iyuv, inquiries);
            Assert.False(change.HandlesDigitalZoom);
            Assert.True(new DecodingModeChangeEventArgs(DecoderType.AmpleyeJpeg2000, VideoFrameFormat.Iyuv, inquiries).HandlesDigitalZoom);

            var serializer = new DataContractSerializer(typeof(DecodingModeChangeEventArgs));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new DecodingModeChangeEventArgs(DecoderType.AmpleyeJpeg2000, VideoFrameFormat.Nv12, inquiries));
            stream.Position = 0;
            var read = (DecodingModeChangeEventArgs)serializer.ReadObject(stream);
            Assert.True(read.HandlesDigitalZoom);
            Assert.Equal(VideoFrameFormat.Nv12, read.FrameFormat);
            Assert.Equal(DecoderAllocationDecision.GpuLoadExceeded, read.Inquiries.Decisions[0].DecisionLog.Decision);
            // The args were built for AmpleyeJpeg2000, yet the inquiries still report AvCodec,
            // because the selection comes from the recorded decisions and survives serialization
            // with them.
            Assert.Equal(DecoderType.AvCodec, read.Inquiries.SelectedDecoderType);
        }

        [Fact]
        public void OnlyIncompatibleIsIncompatible()
        {
            // Walks every value of the enum, so a newly added decision is checked too.
            foreach (DecoderAllocationDecision decision in Enum.GetValues(typeof(DecoderAllocationDecision)))
            {
                Assert.Equal(decision == DecoderAllocationDecision.Incompatible, decision.IsIncompatible());
            }
        }

        [Fact]
        public void CountsTheRealDecodersAndTheAcceleratedOnes()
        {
            Assert.Equal(10, DecoderTypeExtensions.NumberOfDistinctDecoders());
            Assert.True(DecoderType.Nvidia.IsHardwareAccelerated());
            Assert.True(DecoderType.QuickSync.IsHardwareAccelerated());
            Assert.False(DecoderType.AvCodec.IsHardwareAccelerated());
        }
    }
}
