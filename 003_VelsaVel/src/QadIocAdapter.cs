/*
 * Lets CommonServiceLocator callers resolve from a Microsoft.Extensions.DependencyInjection
 * ServiceProvider. ViewModelLocator.RegisterAll wraps the built provider in this adapter and
 * passes GetSelf as the locator delegate. Non-keyed non-generic lookups may return null, while the
 * generic and keyed lookups throw when nothing is found.
 */
using CommonServiceLocator;

using Microsoft.Extensions.DependencyInjection;

using System;
using System.Collections.Generic;

namespace VelsaVel;

/// <summary>
/// Exposes a <see cref="ServiceProvider"/> through the <see cref="IServiceLocator"/> interface.
/// </summary>
public sealed class QadIocAdapter : IServiceLocator
{
    private readonly ServiceProvider sp;

    public QadIocAdapter(ServiceProvider sp)
    {
        this.sp = sp ?? throw new System.ArgumentNullException(nameof(sp));
    }


    /// <summary>
    /// Matches the ServiceLocatorProvider delegate, so the adapter can serve as its own provider.
    /// </summary>
    public IServiceLocator GetSelf() => this;

    public IEnumerable<object> GetAllInstances(System.Type serviceType)
    {
        // A null type asks for services registered as object itself, not for every registration.
        if (serviceType is null) return sp.GetServices<object>();
        return sp.GetServices(serviceType)!;
    }

    public IEnumerable<TService> GetAllInstances<TService>()
    {
        return sp.GetServices<TService>();
    }

    public object GetInstance(Type serviceType)
    {
        // Returns null for an unregistered type, unlike the generic overload.
        return sp.GetService(serviceType);
    }

    public object GetInstance(System.Type serviceType, string key)
    {
        return sp.GetRequiredKeyedService(serviceType, key);
    }

    public TService GetInstance<TService>()
    {
        TService instance = (TService)sp.GetService(typeof(TService));
        // Turning null into an exception means GetServiceLogged in ViewModelLocator logs a missing
        // registration instead of returning null.
        if (instance is null) throw new System.InvalidOperationException("GetService returned null.");
        return instance;
    }

    public TService GetInstance<TService>(string key)
    {
        return (TService)sp.GetRequiredKeyedService(typeof(TService), key);
    }

    public object GetService(Type serviceType) => sp.GetService(serviceType);
}
