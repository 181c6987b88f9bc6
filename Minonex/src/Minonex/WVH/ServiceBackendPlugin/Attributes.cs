using System;

namespace Minonex.WVH.ServiceBackendPlugin
{
	/// <summary>
	/// Marks a method of a component that the panel may call on it (through the engine's
	/// InvokeSvcMethod), and what the call does to the service's data.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SvcMethodAttribute : Attribute
	{
		private UpdateMode mode;

		public SvcMethodAttribute(UpdateMode mode)
		{
			this.mode = mode;
		}

		public UpdateMode Mode { get { return mode; } }
	}

	/// <summary>The action-log message (id) written when the marked service method runs.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ActionLogAttribute : Attribute
	{
		private string message;

		public ActionLogAttribute(string message)
		{
			this.message = message;
		}

		public string Message { get { return message; } }
	}

	/// <summary>Like ActionLog, for methods whose runs are logged only in verbose logging.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ActionLogVerboseAttribute : ActionLogAttribute
	{
		public ActionLogVerboseAttribute(string message) : base(message) {}
	}

	/// <summary>How long the engine lets an operation run before it aborts it (CannotAbort: never).</summary>
	public enum ExecutionTimeoutType
	{
		Default,
		Normal,
		Long,
		VeryLong,
		L3,
		L5,
		Time5mins,
		ET_300000,
		CannotAbort,
		Install,
		Upgrade,
		Delete,
		Export,
		Import,
		ProvisionExecutionTimeout,
		VSCProvision,
		VSCLongDelete,
		StandardPhysicalServiceOperation,
		ReallyLongPhysicalServiceOperation
	}

	/// <summary>The time limit of the marked operation: a kind, or milliseconds.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExecutionTimeoutAttribute : Attribute
	{
		private ExecutionTimeoutType type;
		private int milliseconds;

		public ExecutionTimeoutAttribute(ExecutionTimeoutType type)
		{
			this.type = type;
		}

		public ExecutionTimeoutAttribute(int milliseconds)
		{
			this.milliseconds = milliseconds;
		}

		public ExecutionTimeoutType Type { get { return type; } }
		public int Milliseconds { get { return milliseconds; } }
	}
}
