using System;

namespace Valbeto.Common.Diagnostics
{
	/// <summary>
	/// Base class inherited by all Valbeto ILogProvider-based providers.
	/// </summary>
	public abstract class LogProviderBase : ILogProvider, IDisposable
	{
		#region ILogProvider Members
		public abstract string ProviderName { get; }

		public abstract void Initialize();

		/// <summary>
		/// Opens a logging session. Each Start is meant to be paired with an End, and nested
		/// sessions are closed in reverse order.
		/// </summary>
		public abstract void Start();

		public abstract void Start(string message);


		public abstract void Write(string message);

		public abstract void WriteDebug(string message);

		public abstract void WriteDebugFormat(string format, params object[] args);

		public abstract void WriteError(string message, Exception e);

		public abstract void WriteErrorFormat(string format, params object[] args);

		public abstract void WriteFatal(string message);

		public abstract void WriteFatalFormat(string format, params object[] args);

		public abstract void WriteInfo(string message);

		public abstract void WriteInfoFormat(string format, params object[] args);

		public abstract void WriteWarning(string message);

		public abstract void WriteWarnFormat(string format, params object[] args);



		public abstract void End();

		public abstract void End(string message);


		/// <summary>
		/// Application-wide cleanup, separate from End, which closes only one session.
		/// </summary>
		public abstract void Terminate();
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			// Forwards to the virtual overload, which does nothing here, so derived providers
			// release their own resources by overriding it.
			this.Dispose(true);
		}

		/// <summary>
		/// Disposes the log provider
		/// </summary>
		/// <param name="disposing">Set to <see langword="true"/> to dispose.</param>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="LogProviderBase"/> class.
		/// </summary>
		protected LogProviderBase()
		{
		}
	}
}
