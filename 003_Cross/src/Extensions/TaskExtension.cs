/*
 * Returns the exception text of a faulted task, which is the first inner exception of its
 * AggregateException; any other task, or null, yields null.
 */
using System.Threading.Tasks;

namespace Cross.Extensions
{
    public static class TaskExtension
    {
        public static string GetExceptionText(this Task task)
        {
            if (task == null || !task.IsFaulted)
            {
                return null;
            }

            return task.Exception.GetExceptionText();
        }
    }
}
