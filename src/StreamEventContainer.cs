using Lantedor.Memory;
using Lantedor.VideoSurveillance.Common.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// A bucket of non-video events, typically these are timestamped generated objects
    /// </summary>
    public class StreamEventContainer : ReferenceCountedBase, ISinkData, IGopContent
    {
        readonly IReadOnlyList<IStreamEvent> m_messages;

        /// <inheritdoc />
        public FrameKind FrameKind => FrameKind.None;

        /// <inheritdoc />
        public bool IsKeyFrame => false;

        /// <inheritdoc />
        public CommonDataKind Kind => CommonDataKind.StreamEventContainer;

        /// <inheritdoc />
        public Generation Generation { get; set; }

        /// <inheritdoc />
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Creates a container with the provided stream events - with none, the data can act a marker for an event
        /// </summary>
        /// <param name="time">Timestamp of the container</param>
        /// <param name="generation">The generation for that container</param>
        /// <param name="messages">Stream events for this container</param>
        public StreamEventContainer(DateTime time, Generation generation, params IStreamEvent[] messages)
            : this(time, generation, messages as IEnumerable<IStreamEvent>)
        { }

        /// <summary>
        /// Creates a container with the provided stream events - with none, the data can act a marker for an event
        /// </summary>
        /// <param name="time">Timestamp of the container</param>
        /// <param name="generation">The generation for that container</param>
        /// <param name="messages">Stream events for this container</param>
        public StreamEventContainer(DateTime time, Generation generation, IEnumerable<IStreamEvent> messages)
        {
            Timestamp = time;
            Generation = generation;
            // Copied once, so later changes to the caller's sequence are not seen; a null sequence
            // throws here.
            m_messages = messages.ToList();
        }

        /// <summary>
        /// Checks if this container for the requested message type
        /// </summary>
        /// <typeparam name="TMessage">The type of message that this container could contain</typeparam>
        /// <returns>True if a message of that kind is found</returns>
        public bool HasMessage<TMessage>()
            where TMessage : IStreamEvent
        {
            // For a value-type message whose value equals its default, this reports absent even
            // when present.
            return !Equals(GetMessage<TMessage>(), default(TMessage));
        }

        /// <summary>
        /// Gets the specific message type from this container
        /// </summary>
        /// <typeparam name="TMessage">The type of message that this container could contain</typeparam>
        /// <returns>The first message of type <c>TMessage</c> or default(<c>TMessage</c>) if none is found</returns>
        public TMessage GetMessage<TMessage>()
            where TMessage : IStreamEvent
        {
            // Only the constructor sets the field and it never leaves it null; this check is
            // defensive.
            if (m_messages is null)
            {
                return default(TMessage);
            }

            return m_messages.OfType<TMessage>().FirstOrDefault();
        }

        /// <summary>
        /// Gets the stream events in this container
        /// </summary>
        /// <returns>A list or empty list of stream events in this container</returns>
        public IReadOnlyList<IStreamEvent> GetMessages()
        {
            // A fresh empty list is returned per call rather than a shared one.
            return m_messages ?? (new List<IStreamEvent>());
        }
    }
}
