/*
 * Observes an input point through its parameters and returns a monitor result.
 */
namespace Galmeria.CadPlatform.Reactors.InputPointMonitors;

public interface IInputPointMonitor
{
    InputPointMonitorResult MonitorInputPoint(CadEnvironment cadEnvironment, InputPointMonitorParameters inputPointMonitorParameters);
}
