/*
 * Supplies one fixed text for every message code and context, either directly or as an already
 * completed task.
 */
using System.Threading.Tasks;

namespace Welvalia.AddInfoLib
{
    public class ConstantMessageTextResolver : IMessageTextResolver<object>
    {
        public string ConstantMessageText { get; }

        public ConstantMessageTextResolver(string constantMessageText)
        {
            ConstantMessageText = constantMessageText;
        }

        /// <summary>
        /// Wraps the same constant in a completed task, so the caller never waits on real
        /// asynchronous work.
        /// </summary>
        public Task<string> ResolveTextAsync(uint messageCode, object context)
        {
            return Task.FromResult(ConstantMessageText);
        }

        public string ResolveText(uint messageCode, object context)
        {
            return ConstantMessageText;
        }
    }
}
