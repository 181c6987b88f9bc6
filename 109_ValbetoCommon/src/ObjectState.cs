namespace Valbeto
{
    /// <summary>
    /// What is being done to an object when an event about it is raised (see TEventArgs).
    /// Kept in the root namespace so that it does not clash with the platform's own enum of the
    /// same name in files that import Valbeto.Common and Valbeto.Common.Components.
    /// </summary>
    public enum ObjectState
    {
        Create = 0,
        Update,
        Delete,
        None,
        Runtime
    }
}
