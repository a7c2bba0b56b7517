namespace Foundation.Vpn.Sdk
{
    /// <summary>
    /// A module that the host application loads and lets register its services.
    /// </summary>
    public interface IServiceModule
    {
        void Register(IServiceRegistrar registrar);
    }
}
