// Stands in for the host application: it does the host's part of loading the update module, no more.
// Usage: dotnet run --project example -- <data folder> <update.json>
using System;
using System.IO;
using System.Threading.Tasks;
using Foundation.Common.Data;
using Foundation.Update;
using Foundation.Vpn.Sdk;
using Foundation.Vpn.ServiceDiscovery;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using NLog;

LogManager.Setup().LoadConfiguration(builder => builder.ForLogger().WriteToConsole());
var notificator = new ConsoleNotificator();
using (var provider = Host.Start(new FileDataContainer(args[0]), new FileServiceDiscovery(args[1]), notificator))
{
    await provider.GetRequiredService<IUpdateConfigurator>().Configure();
    await Task.WhenAny(notificator.Shown.Task, Task.Delay(TimeSpan.FromSeconds(20)));
}

// Stands in for the host's start: registers the host's services and loads the module.
internal static class Host
{
    public static ServiceProvider Start(IDataContainer dataContainer, IServiceDiscovery serviceDiscovery,
        IUpdateNotificator updateNotificator)
    {
        var services = new ServiceCollection()
            .AddSingleton(dataContainer)
            .AddSingleton(serviceDiscovery)
            .AddSingleton(updateNotificator);
        new UpdateModule().Register(new Registrar(services));
        return services.BuildServiceProvider();
    }
}

// Stands in for the host's container: hands on to Microsoft.Extensions.DependencyInjection.
internal sealed class Registrar(IServiceCollection services) : IServiceRegistrar
{
    public void RegisterSingleton<TService, TImplementation>()
        where TService : class
        where TImplementation : class, TService => services.AddSingleton<TService, TImplementation>();
}

// Stands in for the host's secure store: one plain file a key, in the given folder.
internal sealed class FileDataContainer(string folder) : IDataContainer
{
    public bool TryReadSecure(string key, out string value)
    {
        var path = Path.Combine(folder, key);
        value = File.Exists(path) ? File.ReadAllText(path) : null;
        return value != null;
    }

    public bool TryWriteSecure(string key, string value)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, key), value);
        return true;
    }
}

// Stands in for the host's service discovery: reads the update info from a JSON file.
internal sealed class FileServiceDiscovery(string path) : IServiceDiscovery
{
    public Task<UpdateInfo> GetUpdateInfo() => Task.FromResult(
        File.Exists(path) ? JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(path)) : null);
}

// Stands in for the host's notification: a line on the console.
internal sealed class ConsoleNotificator : IUpdateNotificator
{
    public TaskCompletionSource Shown { get; } = new TaskCompletionSource();

    public Task CloseNotification() => Task.CompletedTask;

    public Task ShowNotification()
    {
        Console.WriteLine("An update is ready; it is installed on the next start.");
        Shown.TrySetResult();
        return Task.CompletedTask;
    }
}
