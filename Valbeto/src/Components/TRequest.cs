namespace Valbeto.Components
{
    /// <summary>
    /// Outgoing HTTP requests under the older Valbeto.Components name; see
    /// Valbeto.Common.Components.TRequest.
    /// </summary>
    public class TRequest : Valbeto.Common.Components.TRequest
    {
    }
}
