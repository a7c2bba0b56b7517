namespace Foundation.Vpn.Sdk
{
    /// <summary>
    /// The host application's service container, as a module sees it; the host hands it in.
    /// </summary>
    public interface IServiceRegistrar
    {
        void RegisterSingleton<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService;
    }
}
