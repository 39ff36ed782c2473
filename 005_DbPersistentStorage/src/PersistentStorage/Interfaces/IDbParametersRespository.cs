using System.Collections.Generic;
using System.Threading.Tasks;

namespace PersistentStorage.Interfaces
{
    public interface IDbParametersRespository
    {
        Task InitAsync();

        /// <summary>
        /// This reads one named parameter. GetParametersAsync returns every name and value pair.
        /// </summary>
        Task<string> GetParameterAsync(string parameterName);

        Task<Dictionary<string, string>> GetParametersAsync();

        Task StoreParameterAsync(string parameterName, string value);
    }
}
