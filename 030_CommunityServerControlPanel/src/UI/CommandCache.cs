using System;
using System.Collections;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// The command objects of the confirmation pages (BlogCommand.aspx, GalleryCommand.aspx), made once
	/// per type name (the "Command" query value) and shared by every request: a command keeps no state.
	/// </summary>
	public static class CommandCache<T> where T : class
	{
		static readonly Hashtable commands = Hashtable.Synchronized(new Hashtable());

		public static T Get(string typeName)
		{
			T command = commands[typeName] as T;
			if (command == null)
			{
				Type t = Type.GetType(typeName);
				if (t == null || !typeof(T).IsAssignableFrom(t))
					throw new Exception("Type " + typeName + " is not a " + typeof(T).Name);
				command = (T) Activator.CreateInstance(t);
				commands[typeName] = command;
			}
			return command;
		}
	}
}
