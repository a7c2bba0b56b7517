/*
 * Registers the update configurator and an update guard that accepts every update as singletons
 * with the service registrar.
 */
namespace Foundation.Update
{
    using Annotations;
    using Vpn.Sdk;
    using Vpn.ServiceDiscovery;

    public class UpdateModule : IServiceModule
    {
    		public void Register(IServiceRegistrar registrar)
    		{
    			Check.NotNull(registrar, nameof(registrar));
    
    			registrar.RegisterSingleton<IUpdateConfigurator, UpdateConfigurator>();
    			registrar.RegisterSingleton<IUpdateGuard, AcceptAllUpdateGuard>();
    		}
    
    		private sealed class AcceptAllUpdateGuard : IUpdateGuard
    		{
    			/// <summary>
    			/// Approves every UpdateInfo without inspecting it, null included, so the guard
    			/// never blocks an update.
    			/// </summary>
    			public bool Check(UpdateInfo updateInfo)
    			{
    				return true;
    			}
    		}
    }
}
