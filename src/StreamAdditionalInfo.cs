/*
 * Turns optional per-stream side information into bytes and back, and finds the item of a given
 * kind inside nested collections.
 */
using System.Linq;
using System.Runtime.Serialization;
using Lantedor.Serialization;

namespace Lantedor.Media.Common
{
    public static class StreamAdditionalInfoExtensions
    {
        /// <summary>
        /// An empty sequence gives null, a single item gives that item, and two or more items are
        /// wrapped in one StreamAdditionalInfoCollection.
        /// </summary>
        public static IStreamAdditionalInfo ExtractAsSingleInfo(this System.Collections.Generic.IEnumerable<IStreamAdditionalInfo> collection)
        {
            var asList = collection.ToList();

            if (asList.Any())
            {
                if (asList.Count != 1)
                {
                    return new StreamAdditionalInfoCollection(asList);
                }

                return asList.First();
            }

            return null;
        }
    }

    [DataContract]
    public class StreamAdditionalInfo : IStreamAdditionalInfo
    {
        public StreamAdditionalInfoKind Kind => m_serializedInstance.Kind;

        /// <summary>
        /// The wrapper lets the interface-typed value be serialized as a data member of a concrete
        /// data contract type.
        /// </summary>
        [DataMember]
        private readonly IStreamAdditionalInfo m_serializedInstance;

        private StreamAdditionalInfo(IStreamAdditionalInfo serializedInstance)
        { m_serializedInstance = serializedInstance; }

        /// <summary>
        /// Null gives an empty array and Deserialize maps an empty array back to null, so a frame
        /// with no info carries a zero length.
        /// </summary>
        public static byte[] Serialize(IStreamAdditionalInfo toSerialize)
        {
            if (toSerialize == null)
            {
                return new byte[0];
            }

            return Serializer.Serialize(new StreamAdditionalInfo(toSerialize));
        }

        public static IStreamAdditionalInfo Deserialize(byte[] bytes)
        {
            if (bytes.Length == 0)
            {
                return null;
            }

            return Serializer.Deserialize<StreamAdditionalInfo>(bytes).m_serializedInstance;
        }

        /// <summary>
        /// Searches depth first. A matching top-level info is returned as it is, an Aggregate is
        /// searched item by item, and the first non-null result wins.
        /// </summary>
        public static IStreamAdditionalInfo Get(IStreamAdditionalInfo info, StreamAdditionalInfoKind kind)
        {
            if (info == null)
            {
                return null;
            }

            if (info.Kind == kind)
            {
                return info;
            }

            if (info.Kind == StreamAdditionalInfoKind.Aggregate)
            {
                return ((StreamAdditionalInfoCollection)info).Content.Select(nested => Get(nested, kind)).FirstOrDefault(found => found != null);
            }

            return null;
        }
    }
}
