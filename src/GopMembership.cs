namespace Lantedor.Media.Common
{
    /// <summary>
    /// Use this class to associate a GOP destination on the position.
    /// For example, the frame can link this gop to show ---- |   | ---- |   | where middle elements represent frames and sides represent GOP start and finish
    /// </summary>
    public sealed class GopMembership
    {
        /// <summary>
        /// The frame's index inside its group. It is kept as given and not checked against GopSize.
        /// </summary>
        public int Position { get; }

        /// <summary>
        /// Size and times are read live from the shared Gop, so they reflect frames added after
        /// this membership was created.
        /// </summary>
        public int GopSize => m_gop.Size;

        public System.DateTime GopStart => m_gop.StartTime;

        public System.DateTime GopEnd => m_gop.EndTime;

        public GopMembership(int position, Gop gop)
        {
            Guard.ArgumentNotNull(gop, nameof(gop));
            m_gop = gop;
            Position = position;
        }

        /// <summary>
        /// Identity is by Gop reference. Two Gops with the same times and size count as different
        /// groups.
        /// </summary>
        public bool IsSameGop(GopMembership other)
        {
            return other != null && ReferenceEquals(other.m_gop, m_gop);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"Position: {Position} in '{m_gop}'";
        }

        private readonly Gop m_gop;
    }
}
