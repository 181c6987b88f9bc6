using System;

namespace Minonex.WVH.ServiceBackendPlugin
{
	/// <summary>An engine event plug-ins may subscribe to, by name (e.g. "PreDeleteOrgEvent", "PostDeleteOrgEvent").</summary>
	public class TriggerEvent
	{
		private string name;

		public TriggerEvent(string name)
		{
			this.name = name;
		}

		public string Name { get { return name; } }
	}

	/// <summary>What the engine tells the handlers of an event about it.</summary>
	public class TriggerEventArgs : EventArgs
	{
	}

	/// <summary>What the handlers of an event give back to the engine.</summary>
	public class TriggerResponse
	{
	}

	/// <summary>A handler of an engine event.</summary>
	public delegate void TriggerDelegate(object source, TriggerEventArgs args, TriggerResponse response);

	/// <summary>An object that handles an engine event, under its own name.</summary>
	public interface ITrigger
	{
		string Name { get; }
	}

	/// <summary>The engine's register of event handlers: a plug-in subscribes a handler to an event under a subscriber name.</summary>
	public interface ITriggerManager
	{
		void subscribe(TriggerEvent triggerEvent, string subscriber, TriggerDelegate handler);
	}
}
