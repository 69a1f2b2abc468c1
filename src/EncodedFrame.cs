/*
 * Wraps one compressed video frame that sits in a pooled, reference-counted buffer, together with
 * its encoding info and optional stream side information, and moves it through native memory in
 * two steps. SerializeTo writes a packed fixed-size header and caches the serialized side blocks
 * in fields. SerializeExtendedBufferTo must follow on the same instance, because it reads those
 * cached arrays; it writes the frame bytes, then the additional info, then the payload analysis.
 * DeSerializeFrom reads the same header and layout back into a new frame, over a buffer taken from
 * a pool.
 */
using System;
using System.Runtime.InteropServices;
using Lantedor.Memory;
using Lantedor.Serialization;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Common
{
    public class EncodedFrame : ReferenceCountedBase, IEncodedFrame
    {
        private byte[] m_additionalInfoSerialized;
        private byte[] m_payloadAnalysisSerialized;

        /// <summary>
        /// Buffer and encodingInfo must be non-null, while additionalInfo may be null. The frame
        /// takes over the caller's reference to the buffer: nothing here adds a reference, and
        /// Cleanup releases it once.
        /// </summary>
        public EncodedFrame(IBuffer buffer, bool isKeyFrame, EncodingFormatInfo encodingInfo, IStreamAdditionalInfo additionalInfo = null)
        {
            Guard.ArgumentNotNull(buffer, nameof(buffer));
            Guard.ArgumentNotNull(encodingInfo, nameof(encodingInfo));
            EncodingInfo = encodingInfo;
            Buffer = buffer;
            IsKeyFrame = isKeyFrame;
            AdditionalInfo = additionalInfo;
        }

        public CommonDataKind Kind => CommonDataKind.EncodedFrame;
        public FrameKind FrameKind => FrameKind.EncodedFrame;

        /// <summary>
        /// The time is stored in the buffer, so setting it here changes what every holder of the
        /// same buffer reads.
        /// </summary>
        public DateTime Timestamp
        {
            get => Buffer.FrameTime;
            set => Buffer.FrameTime = value;
        }

        public bool IsKeyFrame { get; }
        public IBuffer Buffer { get; }

        public EncodingFormatInfo EncodingInfo { get; }

        public IStreamAdditionalInfo AdditionalInfo { get; }

        public Generation Generation { get; set; }

        public bool IsFrameHidden { get; set; }

        public GopMembership GopMembership { get; set; }

        /// <summary>
        /// Base cleanup runs first, and the buffer is released only when disposing is true.
        /// </summary>
        protected override void Cleanup(bool disposing)
        {
            base.Cleanup(disposing);
            if (disposing)
            {
                Buffer.Release();
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Produces text like "<encoding type> key frame at <time> (hidden)". The "key " and "
            // (hidden)" parts appear only when their flags are set.
            return $"{EncodingInfo.EncodingType} {(IsKeyFrame ? "key " : string.Empty)}frame at {Timestamp.ToLogTime()}{(IsFrameHidden ? " (hidden)" : string.Empty)}";
        }

        public int SerializeTo(IntPtr destination, int maxLength, out int extendedSize)
        {
            // The returned header size is this marshalled struct size; with Pack = 1 there is no
            // padding between fields.
            int classSize = Marshal.SizeOf(typeof(EncodedFrameBinary));

            m_additionalInfoSerialized = StreamAdditionalInfo.Serialize(AdditionalInfo);
            m_payloadAnalysisSerialized = Serializer.Serialize(EncodingInfo.PayloadAnalysis);
            // Example: 1000 data bytes, 40 bytes of additional info and 24 of payload analysis
            // give an extendedSize of 1064, the space SerializeExtendedBufferTo writes into.
            extendedSize = Buffer.DataSize +
                           m_additionalInfoSerialized.Length +
                           m_payloadAnalysisSerialized.Length;

            EncodedFrameBinary binary = new EncodedFrameBinary
            {
                IsKeyFrame = IsKeyFrame,
                EncodingType = EncodingInfo.EncodingType,
                PayloadAnalysisLength = m_payloadAnalysisSerialized.Length,
                StreamAdditionalInfoLength = m_additionalInfoSerialized.Length
            };

            Marshal.StructureToPtr(binary, destination, false);

            return classSize;
        }

        public void SerializeExtendedBufferTo(IntPtr extendedBuffer, int extendedBufferLength)
        {
            // Copy data in buffer
            Marshal.Copy(Buffer.Data, Buffer.DataOffset, extendedBuffer, Buffer.DataSize);

            // Copy addition info
            if (m_additionalInfoSerialized.Length > 0)
            {
                // Additional info starts right after the frame bytes, at offset 1000 in the
                // example above.
                Marshal.Copy(m_additionalInfoSerialized, 0, extendedBuffer + Buffer.DataSize, m_additionalInfoSerialized.Length);
            }

            // Copy additional payload info
            if (m_payloadAnalysisSerialized.Length > 0)
            {
                // Payload analysis follows both earlier blocks, at offset 1040 in the example;
                // this order must match DeSerializeFrom.
                Marshal.Copy(m_payloadAnalysisSerialized, 0, extendedBuffer + Buffer.DataSize + m_additionalInfoSerialized.Length, m_payloadAnalysisSerialized.Length);
            }
        }

        public static EncodedFrame DeSerializeFrom(IntPtr serializedData, int maxLength,
            IntPtr extendedBuffer, int dataSize, IBufferPool bufferPool)
        {
            EncodedFrameBinary binary = (EncodedFrameBinary)Marshal.PtrToStructure(serializedData, typeof(EncodedFrameBinary));

            // The frame byte count is what remains after both side blocks: 1064 - 40 - 24 = 1000
            // in the serialization example.
            int dataBufferSize = dataSize - binary.StreamAdditionalInfoLength - binary.PayloadAnalysisLength;

            // Create frame
            IBuffer dataBuffer = bufferPool.GetBuffer(dataBufferSize, "EncodedFrameDeserializer");
            dataBuffer.DataSize = dataBufferSize;
            Marshal.Copy(extendedBuffer, dataBuffer.Data, 0, dataBufferSize);

            // Create additional info
            IStreamAdditionalInfo additionalInfo = null;
            IPayloadAnalysis payloadAnalysis = null;

            // If either side block fails to deserialize, the pooled buffer is released before
            // rethrowing, because no frame owns it yet.
            try
            {
                if (binary.StreamAdditionalInfoLength > 0)
                {
                    byte[] additionalBytes = new byte[binary.StreamAdditionalInfoLength];
                    Marshal.Copy(extendedBuffer + dataBufferSize, additionalBytes, 0,
                        binary.StreamAdditionalInfoLength);
                    additionalInfo = StreamAdditionalInfo.Deserialize(additionalBytes);
                }
                if (binary.PayloadAnalysisLength > 0)
                {
                    byte[] payloadAnalysisBytes = new byte[binary.PayloadAnalysisLength];
                    Marshal.Copy(extendedBuffer + dataBufferSize + binary.StreamAdditionalInfoLength, payloadAnalysisBytes, 0,
                        binary.PayloadAnalysisLength);
                    payloadAnalysis = Serializer.Deserialize<IPayloadAnalysis>(payloadAnalysisBytes);
                }
            }
            catch
            {
                dataBuffer.Release();
                throw;
            }

            // Create encoding info
            EncodingFormatInfo encodingInfo = new EncodingFormatInfo(binary.EncodingType, payloadAnalysis);

            // Create and return frame
            return new EncodedFrame(dataBuffer, binary.IsKeyFrame, encodingInfo, additionalInfo);
        }

        /// <summary>
        /// Field order and packing define the binary header that SerializeTo and DeSerializeFrom
        /// share, so both sides must keep the same layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)] // Native memory layout
        private struct EncodedFrameBinary
        {
            public bool IsKeyFrame;
            public EncodingType EncodingType;
            public int PayloadAnalysisLength;
            public int StreamAdditionalInfoLength;
        }
    }
}
