using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace LicenseModule.Classes
{
	/// <summary>
	/// Plain data holder for a licence check result. No member checks another, so Quota, Consumed
	/// and Remaining are not kept consistent here; whoever fills the object must set all three.
	/// </summary>
	public class LicenseValidity
	{
		/// <summary>
		/// Hides the backing fields in the debugger so each value shows once, under its property.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long activationId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool activationStatus;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int quota;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int remaining;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int consumed;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string message;

		public long ActivationID
		{
			[CompilerGenerated]
			get
			{
				return activationId;
			}
			[CompilerGenerated]
			set
			{
				activationId = value;
			}
		}

		public bool ActivationStatus
		{
			[CompilerGenerated]
			get
			{
				return activationStatus;
			}
			[CompilerGenerated]
			set
			{
				activationStatus = value;
			}
		}

		/// <summary>
		/// Stored as given; may be zero or negative, nothing here rejects it.
		/// </summary>
		public int Quota
		{
			[CompilerGenerated]
			get
			{
				return quota;
			}
			[CompilerGenerated]
			set
			{
				quota = value;
			}
		}

		public int Remaining
		{
			[CompilerGenerated]
			get
			{
				return remaining;
			}
			[CompilerGenerated]
			set
			{
				remaining = value;
			}
		}

		public int Consumed
		{
			[CompilerGenerated]
			get
			{
				return consumed;
			}
			[CompilerGenerated]
			set
			{
				consumed = value;
			}
		}

		public string Message
		{
			[CompilerGenerated]
			get
			{
				return message;
			}
			[CompilerGenerated]
			set
			{
				message = value;
			}
		}

		/// <summary>
		/// Leaves Message null and the numbers zero until set.
		/// </summary>
		public LicenseValidity()
		{
		}
	}
}
