/*
 * Contract for turning a numeric message code plus a caller-supplied context into display text.
 */
namespace Welvalia.AddInfoLib
{
    public interface IMessageTextResolver<in TContext>
    {
        string ResolveText(uint messageCode, TContext context);
    }
}
