// Stand-in for the maker's licence library (cylerelLicensing.dll, loaded beside the program).
// It cannot be had, and no key may pass it: the validator refuses every key, never fills in the
// licence information, and never throws.
namespace cylerelLicensing
{
	public enum LicensingResult
	{
		Ok,
		NoLicense,
		BlackListed,
		RevokedLicense,
		InvalidMacOrHashError,
		InvalidFormat,
		InvalidUserId,
		InvalidProductId,
		InvalidVersion,
		// The program's other name for Ok.
		Success = Ok,
	}

	/// <summary>
	/// The licence information a validated key carries: A the product id, B the version.
	/// </summary>
	public struct X
	{
		public int A;
		public int B;
	}

	public class Validator
	{
		/// <summary>
		/// Always a refusal: an empty key has no licence, any other key is not in a valid form.
		/// </summary>
		public LicensingResult Validate(string licenseKey, ref X info)
		{
			if (string.IsNullOrEmpty(licenseKey))
			{
				return LicensingResult.NoLicense;
			}
			return LicensingResult.InvalidFormat;
		}
	}
}
