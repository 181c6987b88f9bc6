using System;

namespace CommunityServer.Components
{
    /// <summary>
    /// Values can be combined as bits; All is 7, which is RequestText, ResponseText and Errors
    /// together.
    /// </summary>
    [Flags]
    public enum AjaxDebug
    {
        None = 0,
        RequestText = 1,
        ResponseText = 2,
        Errors = 4,
        All = 7,
        // names the control panel (030) uses: no tracing, and tracing of the page's call-backs
        Default = None,
        UICallbacks = 8
    }
}
