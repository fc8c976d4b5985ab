/*
 * Holds the outcome of checking a mobile number: the number, whether the check was canceled or
 * passed, and the error text. Unless given, a result counts as not valid with an empty error.
 */
namespace Syberex.DataAccess.Api
{
	public class TorrorexMobileValidationResult
	{
		public TorrorexMobileValidationResult(string mobileNumber, bool isCanceled, bool isValid = false, string validationError = "")
		{
			ValidationError = validationError;
			MobileNumber = mobileNumber;
			IsCanceled = isCanceled;
			IsValid = isValid;
		}

		public string MobileNumber { get; set; }
		public bool IsCanceled { get; set; }
		public bool IsValid { get; set; }
		public string ValidationError { get; set; }
	}
}
