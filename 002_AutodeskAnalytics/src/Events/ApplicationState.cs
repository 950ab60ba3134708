/*
 * States that timed and lifecycle events report as their Action name.
 */
namespace Autodesk.Analytics.Events
{
    public enum ApplicationState
    {
        Start,
        End,
        Exception,
        Crash,
        Idle,
        Import,
    }
}
