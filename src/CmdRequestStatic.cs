using utils;

/// <summary>
/// Команда запроса статических данных
/// </summary>
internal class CmdRequestStatic : MainNetCommand
{
    /// <summary>
    /// Строка запроса
    /// </summary>
    private readonly string _request;
    /// <summary>
    /// Хранилище данных для ответа
    /// </summary>
    private JSONNode _storage;
    /// <summary>
    /// Ключ хранилища
    /// </summary>
    private readonly string _key;
    /// <summary>
    /// Доп ключ, если ответ составной
    /// </summary>
    private readonly string _dopKey;

    public CmdRequestStatic(string request, JSONNode storage, string key, string dopKey = "")
    {
        _request = request;
        _storage = storage;
        _key = key;
        _dopKey = dopKey;
    }

    public override string GetUrl()
    {
        return _request;
    }

    public override void SendRequest()
    {
        // Data already cached under the key skips the request but still counts as a loaded chunk,
        // so the loader's total adds up.
        if (_storage[_key] != null)
        {
            Complete = true;
            DataLoader.OnStaticChunkLoaded();
        }
        else
        {
            base.SendRequest();
        }
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        if (string.IsNullOrEmpty(_dopKey))
        {
            _storage.Add(_key, answer);
        }
        else
        {
            // For compound answers only the dopKey part is stored.
            _storage.Add(_key, answer[_dopKey]);    
        }
        // The reference to the shared storage is dropped once filled, so a completed command
        // cannot write to it again.
        _storage = null;
        DataLoader.OnStaticChunkLoaded();
        return base.OnComplete(answer, errors);
    }
}
