/*
 * Names three recipient kinds numbered 1 to 3, so no member is zero.
 */
namespace OpenSmtp.Mail
{
    public enum AddressType
    {
        To = 1,
        Cc = 2,
        Bcc = 3
    }
}
