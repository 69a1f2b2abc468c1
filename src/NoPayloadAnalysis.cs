/*
 * Stateless marker for streams without payload analysis; the private constructor makes None the
 * only instance this code creates.
 */
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    [DataContract]
    public class NoPayloadAnalysis : IPayloadAnalysis
    {
        public static readonly IPayloadAnalysis None = new NoPayloadAnalysis();

        private NoPayloadAnalysis()
        { }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Any NoPayloadAnalysis equals any other, so an instance created by deserialization
            // still compares equal to None.
            return obj is NoPayloadAnalysis;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return typeof(NoPayloadAnalysis).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "NoPayloadAnalysis";
        }
    }
}
