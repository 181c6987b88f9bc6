namespace Valbeto.Common.Diagnostics
{
	/// <summary>
	/// Provides a minimal <see cref="ILogProvider">ILogProvider</see> implementation that writes
	/// nothing to anywhere. Useful for special circumstances when you absolutely need
	/// logging off.
	/// </summary>
	public class BlankLogProvider : LogProviderBase
	{
		/// <summary>
		/// Every member of this provider has an empty body and reads no argument. Null messages and
		/// null exceptions never throw, and neither does a format string that doesn't match its
		/// arguments, because string.Format is never called. Start and End calls are not counted,
		/// so unbalanced or misordered sessions have no effect. Dispose is inherited and does
		/// nothing, so an instance still behaves the same after disposal.
		/// </summary>
		private readonly string _providerName = "BlankLogProvider";

		#region ILogProvider Members
		/// <summary>
		/// Gets the name of this logging provider.
		/// </summary>
		/// <value>The name of the log provider.</value>
		public override string ProviderName
		{
			// The name comes from a private readonly field set from a literal, so every
			// BlankLogProvider reports the same value for its whole lifetime.
			get
			{
				return this._providerName;
			}
		}

		/// <summary>
		/// Performs any application-wide logging initialization necessary.
		/// </summary>
		public override void Initialize()
		{

		}

		/// <overloads><summary>
		/// Signals a logging session has started, typically marking the start of a 
		/// web request. 
		/// </summary>
		/// <remarks>
		/// <para>Use the overload with the <paramref name="message"/> parameter to record an 
		/// information message in addition to signalling the logging of a new request
		/// has begun.</para>
		/// <para>Once the <see cref="Start()">Start</see> method 
		/// has been called, all subsequent Write and WriteFormat methods 
		/// will be written to the configured output sources until 
		/// the operation is ended via a corresponding call 
		/// to the <see cref="End()">End</see> method.  That is, there should 
		/// be a corresponding call to <see cref="End()">End</see> for each 
		/// <see cref="Start()">Start</see> method called.</para>
		/// <para>Logging sessions can be nested but must be ended 
		/// in the reverse order from the order they were begun.  That
		/// is, the last logging session begun must be the first one ended.</para></remarks>
		/// <seealso cref="End()"></seealso>
		/// <seealso cref="End(String)"></seealso>
		/// <seealso cref="Start(String)"></seealso>
		public override void Start()
		{ }


		/// <summary>
		/// Signals a logging session has started, typically marking the start of a 
		/// web request, recording an Info log entry as well.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <remarks>
		/// <para>Once the <see cref="Start()">Start</see> method 
		/// has been called, all subsequent Write and WriteFormat methods 
		/// will be written to the configured output sources until 
		/// the operation is ended via a corresponding call 
		/// to the <see cref="End()">End</see> method.  That is, there should 
		/// be a corresponding call to <see cref="End()">End</see> for each 
		/// <see cref="Start()">Start</see> method called.</para>
		/// <para>Logging sessions can be nested but must be ended 
		/// in the reverse order from the order they were begun.  That
		/// is, the last logging session begun must be the first one ended.</para></remarks>
		/// <seealso cref="End()"></seealso>
		/// <seealso cref="End(String)"></seealso>
		public override void Start(string message)
		{ }


		/// <overloads><summary>
		/// Writes a message to the log, typically using the Info 
		/// log level.
		/// </summary></overloads>
		/// <param name="message">The message.</param>
		public override void Write(string message)
		{ }

		/// <summary>
		/// Writes a debug level message.
		/// </summary>
		/// <param name="message">The message.</param>
		public override void WriteDebug(string message)
		{ }

		/// <summary>
		/// Writes an error level message with an exception.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="e">The exception</param>
		public override void WriteError(string message, System.Exception e)
		{ }


		/// <summary>
		/// Writes a fatal level message.
		/// </summary>
		/// <param name="message">The message.</param>
		public override void WriteFatal(string message)
		{ }

		/// <summary>
		/// Writes an informational level message.
		/// </summary>
		/// <param name="message">The message.</param>
		public override void WriteInfo(string message)
		{ }

		/// <summary>
		/// Writes a warning level message.
		/// </summary>
		/// <param name="message">The message.</param>
		public override void WriteWarning(string message)
		{ }


		/// <overloads><summary>
		/// Signals a logging session has ended, typically marking the end of a 
		/// web request. 
		/// </summary>
		/// <remarks>
		/// <para>Use the single-argument overload to record an information 
		/// message in the log for the of the logging session being 
		/// ended.</para>
		/// <para>See the <see cref="Start()">Start</see> method 
		/// for discussion on nested logging sessions and an application's 
		/// use of the start and end methods.</para></remarks>
		/// <seealso cref="End(String)"></seealso>
		/// <seealso cref="Start()"></seealso>
		/// <seealso cref="Start(String)"></seealso>
		public override void End()
		{ }


		/// <summary>
		/// Signals a logging session has ended, typically marking the end 
		/// of a web request, recording an Info message as well.
		/// </summary>
		/// <param name="message"></param>
		/// <seealso cref="End()"></seealso>
		/// <seealso cref="Start()"></seealso>
		/// <seealso cref="Start(String)"></seealso>
		public override void End(string message)
		{ }


		/// <summary>
		/// Performs any application-wide logging cleanups necessary, usually
		/// as the container is being disposed, or when only an end is necessary. 
		/// This signals that application is being terminated.
		/// </summary>
		public override void Terminate()
		{ }
		#endregion

		/// <summary>
		/// Writes a debug level formatted message.
		/// </summary>
		/// <param name="format">The message format.</param>
		/// <param name="args">The message arguments.</param>
		public override void WriteDebugFormat(string format, params object[] args)
		{

		}

		/// <summary>
		/// Writes an error level formatted message.
		/// </summary>
		/// <param name="format">The message format.</param>
		/// <param name="args">The message arguments.</param>
		public override void WriteErrorFormat(string format, params object[] args)
		{}

		/// <summary>
		/// Writes a fatal level formatted message.
		/// </summary>
		/// <param name="format">The message format.</param>
		/// <param name="args">The message arguments.</param>
		public override void WriteFatalFormat(string format, params object[] args)
		{}

		/// <summary>
		/// Writes an informational level formatted message.
		/// </summary>
		/// <param name="format">The message format.</param>
		/// <param name="args">The message arguments.</param>
		public override void WriteInfoFormat(string format, params object[] args)
		{}

		/// <summary>
		/// Writes a warning level formatted message.
		/// </summary>
		/// <param name="format">The message format.</param>
		/// <param name="args">The message arguments.</param>
		public override void WriteWarnFormat(string format, params object[] args)
		{}

	}
}
