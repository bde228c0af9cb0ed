/*
 * Internal error codes with explicit values for SMS and VR login; a shared name such as
 * PhotoNumberNull is 2 in one enum and 8 in the other.
 */
namespace Hotfix.Standard
{
    internal enum SMSError
    {
        FrequencyControl = 1,
        PhotoNumberNull = 2,
        PhotoNumberError = 3,
        UserException = 14,
        UserBan = 33
    }

    internal enum VrLoginError
    {
        PhotoNumberError = 3,
        VerifyNumberLose = 4,
        PhotoNumberNull = 8
    }

}
