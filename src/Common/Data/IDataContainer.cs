namespace Foundation.Common.Data
{
    /// <summary>
    /// The host's protected key-value store; the host application implements it.
    /// </summary>
    public interface IDataContainer
    {
        bool TryReadSecure(string key, out string value);

        bool TryWriteSecure(string key, string value);
    }
}
