using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// A struct to communicate multiple stream additional info together
    /// </summary>
    [DataContract]
    public class StreamAdditionalInfoCollection : IStreamAdditionalInfo, IEnumerable<IStreamAdditionalInfo>
    {
        #region Fields

        /// <summary>
        /// Serialized by field name; the initial capacity of 2 suits the usual small count.
        /// </summary>
        [DataMember] readonly List<IStreamAdditionalInfo> m_content = new List<IStreamAdditionalInfo>(2);

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public StreamAdditionalInfoCollection()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the number of information in the collection
        /// </summary>
        public int Count => m_content.Count;

        /// <summary>
        /// Returns the type of this object
        /// </summary>
        public StreamAdditionalInfoKind Kind => StreamAdditionalInfoKind.Aggregate;

        /// <summary>
        /// For serializer
        /// </summary>
        internal StreamAdditionalInfoCollection(IEnumerable<IStreamAdditionalInfo> originalContent)
        {
            // Content goes through no null check here, unlike Add.
            m_content.AddRange(originalContent);
        }

        /// <summary>
        /// Read only version of the original content
        /// </summary>
        public IEnumerable<IStreamAdditionalInfo> Content => m_content;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds information to this collection
        /// </summary>
        public void Add(IStreamAdditionalInfo info)
        {
            // Null entries are rejected so enumerators never yield null.
            Guard.NotNull(info, nameof(info));
            m_content.Add(info);
        }

        /// <summary>
        /// Gets an enumerator for the collection of additional info
        /// </summary>
        public IEnumerator<IStreamAdditionalInfo> GetEnumerator()
        {
            // Enumerating while Add runs throws from the list enumerator.
            return m_content.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion Methods
    }
}
