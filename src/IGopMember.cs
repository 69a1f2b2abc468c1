/*
 * Exposes an item's group-of-pictures membership.
 */
namespace Lantedor.Media.Common
{
    public interface IGopMember
    {
        GopMembership GopMembership { get; }
    }
}
