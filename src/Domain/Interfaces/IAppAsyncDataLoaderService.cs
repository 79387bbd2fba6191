/*
 * Declares one awaitable operation that starts a loading process.
 */
using System.Threading.Tasks;

namespace dormelia.Domain.Interfaces
{
    public interface IAppAsyncDataLoaderService
    {
        Task StartProcessAsync();
    }
}
