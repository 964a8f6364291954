/*
 * Plain data holder with settable properties and no logic; Quota, Remaining and Consumed are not
 * kept consistent.
 */
namespace LicenseModule.Classes
{
	public class LicenseValidity
	{
		public long ActivationID { get; set; }

		public bool ActivationStatus { get; set; }

		public int Quota { get; set; }

		public int Remaining { get; set; }

		public int Consumed { get; set; }

		public string Message { get; set; }

		/// <summary>
		/// Leaves each property at its default: zero, false, and a null Message.
		/// </summary>
		public LicenseValidity()
		{
		}
	}
}
