using System;
using System.Collections.Generic;

/// <summary>
/// Holds one service per type, keyed by the registered object's own type. Get returns null for a
/// type that is not registered.
/// </summary>
public class ServiceLocator
{
    private readonly Dictionary<Type, IMPTService> _services = new Dictionary<Type, IMPTService>();

    public static ServiceLocator Current { get; private set; }

    public static void Init()
    {
        Current = new ServiceLocator();
    }

    public void Register<T>(T service) where T : IMPTService
    {
        _services[service.GetType()] = service;
    }

    public void Unregister<T>(T service) where T : IMPTService
    {
        if (_services.TryGetValue(service.GetType(), out var registered) && ReferenceEquals(registered, service))
        {
            _services.Remove(service.GetType());
        }
    }

    public T Get<T>() where T : class, IMPTService
    {
        return _services.TryGetValue(typeof(T), out var service) ? (T)service : null;
    }
}
