using System.Threading.Tasks;

namespace Cross.Interfaces
{
    /// <summary>
    /// Async initialized widget.
    /// </summary>
    public interface IAsyncInitialized
    {
        /// <summary>
        /// Asynchronously initializes the widget initialization
        /// </summary>
        Task InitAsync();
    }
}
