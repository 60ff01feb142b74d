/*
 * Plain integer error codes. 901 is shared by INPUT_ERROR and SAME_PINCODE_ERROR, so comparing
 * against 901 cannot tell them apart.
 */
namespace TalmeDor.UK.Utilities
{
    public class ErrorConstants
    {
        public const int STANDARD_ERROR = 900;
        public const int INPUT_ERROR = 901;
        public const int PASSWORD_EXPIRED_ERROR = 410;

        public const int NO_ERROR = 0;

        public const int SAME_PINCODE_ERROR = 901; 
        public const int FAILED_TO_CHANGE = 902;
        public const int PINCODE_MISMATCH_ERROR = 903;

    }
}
