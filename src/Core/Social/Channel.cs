/*
 * Lists three channel values, numbered 0, 1 and 2 in declaration order.
 */
namespace Core.Social
{
    public enum Channel
    {
        INTERNAL,
        FACEBOOK,
        GOOGLE
    }
}
