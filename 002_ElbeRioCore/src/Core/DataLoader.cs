using System;
using System.Threading.Tasks;

namespace BelroVik
{
    /// <summary>
    /// Runs a load and hands its result to the model; errors go to onError (or the log).
    /// </summary>
    public class DataLoader
    {
        private bool _instantFetch;

        public DataLoader(bool instantFetch = false)
        {
            _instantFetch = instantFetch;
        }

        public async Task LoadAsync<T>(Func<Task<T>> load, Action<T> onLoaded, Action<Exception> onError = null)
        {
            try
            {
                T result = await load();
                onLoaded(result);
            }
            catch (Exception ex)
            {
                if (onError != null)
                {
                    onError(ex);
                }
                else
                {
                    Logger.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Hands over the cached data first, then the data from the server
        /// (awaited when instantFetch, otherwise left running).
        /// </summary>
        public async Task LoadCacheThenRefreshAsync<T>(Func<Task<T>> loadFromCache, Func<Task<T>> loadFromServer, Action<T> onLoaded, Action<Exception> onError = null)
        {
            await LoadAsync(loadFromCache, onLoaded, onError);

            Task refresh = LoadAsync(loadFromServer, onLoaded, onError);
            if (_instantFetch)
            {
                await refresh;
            }
        }
    }
}
