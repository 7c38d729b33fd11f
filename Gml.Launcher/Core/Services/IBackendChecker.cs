/*
 * Backend reachability; callers await UpdateBackendStatus before reading IsOffline.
 */
using System.Threading.Tasks;
using Gml.Client.Interfaces;

namespace Gml.Launcher.Core.Services;

public interface IBackendChecker
{
    IGmlClientManager Manager { get; }

    bool IsOffline { get; }

    Task UpdateBackendStatus();

    Task<bool> BackendIsActive();
}
