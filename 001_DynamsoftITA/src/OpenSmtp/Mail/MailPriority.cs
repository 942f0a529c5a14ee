/*
 * Priority levels as string codes, "1" highest to "5" lowest; the private constructor prevents
 * instances.
 */
namespace OpenSmtp.Mail
{
  public class MailPriority
  {
    private MailPriority() {} 

    public static readonly string Highest = "1";
    public static readonly string High = "2";
    public static readonly string Normal = "3";
    public static readonly string Low = "4";
    public static readonly string Lowest = "5";
  }
}
