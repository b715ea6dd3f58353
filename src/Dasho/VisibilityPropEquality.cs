/*
 * Comparison kinds: equality, ordering, and set membership through In and NotIn.
 */
namespace Dasho
{
    public enum VisibilityPropEquality
    {
        Equal,
        NotEqual,
        SmallerThan,
        GreaterThan,
        NotIn,
        In,
    }
}
