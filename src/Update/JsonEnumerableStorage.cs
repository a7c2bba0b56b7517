/*
 * Stores a sequence of items as one JSON string under a single key, using the container's secure
 * read and write calls, and reads it back into the same sequence.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Data;
using Newtonsoft.Json;
using NLog;

namespace Foundation.Update
{
    internal class JsonEnumerableStorage<T> : IEnumerableStorage<T>
        where T : new()
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        private readonly IDataContainer _dataStorage;
        private readonly string _key;

        public JsonEnumerableStorage(IDataContainer dataStorage, string key)
        {
            _dataStorage = dataStorage.NotNull(nameof(dataStorage));
            _key = key.NotEmpty(nameof(key));
        }

        public IEnumerable<T> Load()
        {
            // If the key cannot be read, an empty array is returned instead of null.
            if (_dataStorage.TryReadSecure(_key, out string json))
                return JsonConvert.DeserializeObject<IEnumerable<T>>(json);
            return new T[0];
        }

        public void Save(IEnumerable<T> items)
        {
            // A null argument is written as an empty JSON array, so a later Load yields an empty
            // sequence.
            var json = JsonConvert.SerializeObject(items ?? Enumerable.Empty<T>());

            // A failed write is only logged, never thrown, so callers are not told it failed.
            if (!_dataStorage.TryWriteSecure(_key, json))
                Log.Warn(CultureInfo.InvariantCulture, "Failed to save '{0}' to secure storage.", _key);
        }
    }
}
