/*
 * Checks whether the backend API answers and stores the result in the shared
 * GlobalVariables.BackendInactive flag, which IsOffline reads back, so IsOffline shows a fresh
 * result only after UpdateBackendStatus has run. BackendIsActive reports timeouts and HTTP
 * failures to Sentry and the console and turns them into false; other exceptions pass through.
 */
using Gml.Client;
using Gml.Client.Interfaces;
using Gml.Launcher.Core.Exceptions;
using Splat;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Sentry;

namespace Gml.Launcher.Core.Services;

public class BackendChecker : IBackendChecker
{
    private readonly IGmlClientManager _manager;

    public IGmlClientManager Manager => _manager;
    
    public bool IsOffline => GlobalVariables.BackendInactive;
    
    /// <summary>
    /// With no manager passed, falls back to the Splat locator and throws ServiceNotFoundException
    /// if none is registered there.
    /// </summary>
    public BackendChecker(IGmlClientManager manager = null)
    {
        _manager = manager ??
                   Locator.Current.GetService<IGmlClientManager>() ??
                   throw new ServiceNotFoundException(typeof(IGmlClientManager));
    }
    
    public async Task UpdateBackendStatus()
    {
        GlobalVariables.BackendInactive = !await BackendIsActive();
    }

    public async Task<bool> BackendIsActive()
    {
        try
        {
            return await GmlClientManager.CheckApiAsync(_manager.HostUri.ToString());
        }
        catch (TaskCanceledException ex)
        {
            SentrySdk.CaptureException(ex);
            Console.WriteLine(ex);
            return false;
        }
        catch (HttpRequestException ex)
        {
            SentrySdk.CaptureException(ex);
            Console.WriteLine(ex);
            return false;
        }
    }
}
