/*
 * Thrown by PageViewModelBase.GetService when the locator has no registration.
 */
using System;

namespace Gml.Launcher.Core.Exceptions;

public class ServiceNotFoundException(Type serviceType)
    : Exception($"Service {serviceType.FullName} is not registered");
