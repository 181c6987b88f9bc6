namespace Valbeto.Glow
{
    /// <summary>
    /// A control that answers client callbacks made through its CallbackManager.
    /// </summary>
    public interface ICallbackEventHandler
    {
        void RaiseCallbackEvent(string eventArgument);
        string GetCallbackResult();
    }
}
