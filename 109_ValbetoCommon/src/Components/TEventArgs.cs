/*
 * Event arguments that carry an ObjectState; the parameterless constructor supplies
 * ObjectState.None.
 */
using System;

namespace Valbeto.Common.Components
{
    public class TEventArgs : EventArgs
    {
        private ObjectState _state;

        public ObjectState State { get { return _state; } }

        public TEventArgs(ObjectState state)
        {
            _state = state;
        }

        public TEventArgs() : this(ObjectState.None) { }
    }
}
