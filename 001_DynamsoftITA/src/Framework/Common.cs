/*
 * Static helpers for the web layer, reachable only through the class because the constructor is
 * private. They cover regex validators (most return false for null), converters that turn user
 * text into HTML by encoding markup and making spaces and line breaks visible, Base64 wrapping of
 * values carried in XML, a decimal digit check that throws ITAException, URL scheme prefixing, and
 * fixed three-character separator tokens.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// 系统公共方法，用于保存常见验证,编码过程中频繁工作需要的小部件信息
    /// </summary>
    public class Common
    {
        // 构造函数
        private Common()
        {
        }

        public static bool IsNumeric(string str)
        {
            if (str == null)
                return false;

            // Needs one or more digits and nothing else, so an empty string, a sign or a decimal
            // point all fail.
            Regex objRegex = new Regex(@"^\d+$");
            return objRegex.IsMatch(str);
        }

        public static bool IsValidEmail(string email)
        {
            if (email == null)
                return false;
            // more than one email
            if (email.IndexOf(',') != -1)
                return false;
            Regex objRegEmail = new Regex(@"^(\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)$");
            return objRegEmail.IsMatch(email);
        }

        // iDigitNum: ceil(log10(n)), digits cannot be larger than n: 9.99 -> ok, 10.00 cannot
        // this function will not consider decimal digit
        public static bool IsValidDigit(string strString, int iDigitNum)
        {
            if (strString == null)
                return false;
            // Up to 18 digits in all, e.g. iDigitNum 2 allows 16 integer digits and 1-2 fraction
            // digits; the fraction must follow a literal ".".
            Regex objDigit = new Regex(@"^[+-]{0,1}[0-9]{0,"+(18-iDigitNum)+@"}" + (iDigitNum > 0 ? @"(\.[0-9]{1,"+iDigitNum+"}){0,1}" : "") + "$" );
            return objDigit.IsMatch(strString);
        }

        public static bool IsValidPhone(string strPhone)
        {
            // True when no character lies outside digits, '-', '(' and ')', so spaces and '+' make
            // it false.
            Regex objRegPhone = new Regex(@"[^0-9-()]");
            return !objRegPhone.IsMatch(strPhone);
        }

        public static bool CheckLenIsNotLargerThan128(string fieldValue)
        {
            // The CheckLen methods use an inclusive limit: here 128 characters pass and 129 fail.
            if (fieldValue.Length > 128)
                return false;
            else
                return true;
        }
        public static bool CheckLenIsNotLargerThan256(string fieldValue)
        {
            if (fieldValue.Length > 256)
                return false;
            else
                return true;
        }
        public static bool CheckLenIsNotLargerThan512(string fieldValue)
        {
            if (fieldValue.Length > 512)
                return false;
            else
                return true;
        }
        public static bool CheckLenIsNotLargerThan64(string fieldValue)
        {
            if (fieldValue.Length > 64)
                return false;
            else
                return true;
        }
        public static bool CheckLenIsNotLargerThan32(string fieldValue)
        {
            if (fieldValue.Length > 32)
                return false;
            else
                return true;
        }

        // string Split function
        public static string[] SplitString(string stringParam, string separator)
        {
            // Takes the text between iStart and each separator match, resumes after the separator,
            // and always adds the remainder, so "a,,b" with "," gives "a", "" and "b", and text
            // without the separator gives a one-element array.
            int iStart = 0;
            ArrayList alParts = new ArrayList();
            string strPart = "";
            int iPos = stringParam.IndexOf(separator);

            while (iPos > 0)
            {
                strPart = "";
                strPart = stringParam.Substring(iStart, iPos - iStart);
                iStart = iPos + separator.Length;
                alParts.Add(strPart);

                iPos = stringParam.IndexOf(separator, iStart);
            }
            alParts.Add(stringParam.Substring(iStart));

            string[] arrayConditions = new String[alParts.Count];
            alParts.CopyTo(arrayConditions);

            return arrayConditions;
        }

        public static string EncodeValueInXml(string sourceString)
        {
            // Null and empty both give ""; otherwise the UTF-8 bytes are Base64 encoded, e.g.
            // "abc" becomes "YWJj".
            if (sourceString == null || sourceString == "")
                return "";
            else
                return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sourceString));
        }

        public static string DecodeValueInXml(string sourceString)
        {
            if (sourceString == null || sourceString == "")
                return "";
            else
            {
                // '+' will be replaced by " ", when transfered to server
                string sourceString2 = sourceString.Replace(" ", "+");
                return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(sourceString2));
            }
        }

        public static string GetClientConstString(string sourceString)
        {
            if (sourceString == null || sourceString == "")
                return "";
            // Escapes backslashes, double quotes, line breaks and "</" for a JavaScript string
            // literal.
            string strReturn = sourceString.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("</", "<\\/");
            return strReturn;
        }

        public static string SetString(string values)
        {
            // Do not trim space at begin or end!!!
            values = FilterHtmlAndScript(values);
            // strLength collects the index of every non-space character as a comma list, e.g. " a
            // b" gives ",1,4" before the leading comma is dropped.
            string strLength = "";
            int ilength = values.Length;
            string strtemp = "";
            string strreturn;

            for (int intIndex = 0; intIndex < ilength; intIndex++)
            {
                if (values.Substring(intIndex, 1) != " ")
                {
                    strLength = strLength + "," + intIndex.ToString();
                }
            }
            if (strLength != null && strLength != "")
            {
                strLength = strLength.Substring(1, strLength.Length - 1);

                string[] arrString = strLength.Split(new Char[] { ',' });
                for (int intIndex = 0; intIndex < arrString.Length; intIndex++)
                {
                    strtemp += values.Substring(int.Parse(arrString[intIndex]), 1);
                    if (intIndex + 1 < arrString.Length)
                    {
                        // A gap between kept characters becomes one "&nbsp;" per space, e.g. "a
                        // b" gives "a&nbsp;&nbsp;b"; leading and trailing spaces are dropped.
                        if (int.Parse(arrString[intIndex + 1]) - int.Parse(arrString[intIndex]) > 1)
                        {
                            for (int j = 1; j < int.Parse(arrString[intIndex + 1]) - int.Parse(arrString[intIndex]); j++)
                            {
                                strtemp += "&nbsp;";
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when the encoded text is empty or all spaces, so such text comes back
                // unchanged.
                strtemp = values;
            }
            // \r\n is replaced before \n so a CRLF pair becomes one <br> rather than a \r followed
            // by <br>.
            strtemp = strtemp.Replace("\r\n", "<br>");
            strtemp = strtemp.Replace("\n", "<br>");
            strreturn = strtemp;
            return strreturn;
        }

        public static string FilterHtmlAndScript(string sourceString)
        {
            if (sourceString == null || sourceString == "")
                return "";

            // Only encodes: <, >, & and quotes become entities so markup shows as text, and
            // nothing is removed.
            sourceString = HttpUtility.HtmlEncode(sourceString);

            return sourceString;
        }

        public static string ReplaceSpaces(string sourceString)
        {
            if (sourceString == null || sourceString == "")
                return "";

            // Replaces every space, inner ones included, unlike ReplaceHeadSpaces which touches
            // only leading ones.
            return sourceString.Replace(" ", "&nbsp;");
        }

        // inner function, cannot Exception
        // convert head space to space
        private static string ReplaceSpacesWhenMatch(Match match)
        {
            // One &nbsp; per matched character, which the pattern limits to spaces, so three
            // leading spaces give three &nbsp;.
            int len = match.Value.Length;
            StringBuilder strBuilder = new StringBuilder("");
            for (int i = 0; i < len; i++)
            {
                strBuilder.Append("&nbsp;");
            }
            return strBuilder.ToString();
        }

        public static string ReplaceHeadSpaces(string srcText)
        {
            if ((srcText == null) || (srcText == ""))
                return "";

            //将开头的空格转换为可见
            //添加grammer /m以匹配每一行行首
            Regex r = new Regex(@"(^[ ]+)", RegexOptions.Multiline);

            //查找开头的空格个数，调用函数转换为对应个数的空格
            MatchEvaluator evaluator = new MatchEvaluator(ReplaceSpacesWhenMatch);
            string strReplacedSpaceText = r.Replace(srcText, evaluator);
            return strReplacedSpaceText;
        }

        public static string DisplayMultiLineString(string srcText)
        {
            // Encode first so the inserted "&nbsp;" and "<BR>" are not escaped again.
            string strReplacedHtml = HttpUtility.HtmlEncode(srcText);

            //add &nbsp
            strReplacedHtml = ReplaceHeadSpaces(strReplacedHtml);

            //add <br>
            strReplacedHtml = ReplaceEnterToBR(strReplacedHtml);

            return strReplacedHtml;
        }

        public static string ReplaceEnterToBR(string srcText)
        {
            if ((srcText == null) || (srcText == ""))
                return "";

            // \r\n goes first so a CRLF pair yields a single <BR>; the second pass converts any
            // lone \n.
            Regex rgxEnter = new Regex("\r\n", RegexOptions.Multiline);
            string strTmp = rgxEnter.Replace(srcText, "<BR>");

            Regex rgxEnter2 = new Regex("\n", RegexOptions.Multiline);
            return rgxEnter2.Replace(strTmp, "<BR>");
        }

        public static decimal CheckDecimal(decimal fieldValue, int decimalDigitNumber)
        {
            // max decimalDigitNumber in kernal code is 18
            if (decimalDigitNumber > 18)
            {
                decimalDigitNumber = 18;
            }
            if (decimalDigitNumber < 0)
            {
                decimalDigitNumber = 0;
            }
            // With 2 decimal digits this leaves 16 integer digits, and strLimitString becomes
            // sixteen 9s plus ".99"; it is used only in the error message.
            int integerDigitNumber = 18 - decimalDigitNumber;

            string strLimitString = "";
            if (integerDigitNumber == 0)
            {
                strLimitString = "0";
            }
            else
            {
                for (int i = 0; i < integerDigitNumber; ++i)
                {
                    strLimitString = strLimitString + "9";
                }
            }
            // "999999999999999999" and ".00000000"
            if (decimalDigitNumber > 0)
            {
                strLimitString = strLimitString + ".";
                for (int i = 0; i < decimalDigitNumber; ++i)
                {
                    strLimitString = strLimitString + "9";
                }
            }
            // Digits are counted on the text form: 123.456 with 2 decimal digits splits into "123"
            // and "456" and throws because 3 > 2. Trailing zeros kept by the decimal's scale count
            // too, so 1.500m with 2 digits also throws.
            string[] strDecimalArr = fieldValue.ToString().Split(new Char[] { '.' });
            if (strDecimalArr.Length == 2)
            {
                if (strDecimalArr[1].Length > decimalDigitNumber)
                {
                    throw new ITAException("Error: Decimal digits cannot exceed the maximum length: " + decimalDigitNumber.ToString() + ".");
                }
            }
            if (strDecimalArr[0].Length > integerDigitNumber)
            {
                throw new ITAException("Error: Decimal should be between -" + strLimitString + " and " + strLimitString + ".");
            }
            return fieldValue;
        }

        public static string GetUrl(string url)
        {
            if (url == null || url == string.Empty)
                return "";
            else if (url.IndexOf("://") != -1)
                return HttpUtility.UrlPathEncode(url);
            else
                return "http://" + HttpUtility.UrlPathEncode(url);
        }

        // if strValue is &, web.config will reject this request(Request.ValidationError)
        public static string GetAndSeparator()
        {
            // Each separator is a different ordering of "~", "$" and "!", so all six differ and
            // none contains '&', '=' or a quote; text joined with one must be split with the same
            // method.
            return "~$!";
        }

        public static string GetWhySeparator()
        {
            return "~!$";
        }

        public static string GetEqualSeparator()
        {
            return "$~!";
        }

        public static string GetSingleQuoteSeparator()
        {
            return "$!~";
        }

        public static string GetDoubleQuoteSeparaor()
        {
            return "!~$";
        }

        public static string GetWellSeparaor()
        {
            return "!$~";
        }

        public static bool IsContainDigit(string strString)
        {
            if (strString == null || strString == "")
                return false;

            // The Contain checks look only at ASCII ranges and give false for null or empty, so
            // accented letters count as neither upper nor lower case.
            Regex objRegDigit = new Regex("[0-9]");
            return objRegDigit.IsMatch(strString);
        }

        public static bool IsContainUpperCaseCharacters(string strString)
        {
            if (strString == null || strString == "")
                return false;

            Regex objRegUpper = new Regex("[A-Z]");
            return objRegUpper.IsMatch(strString);
        }

        public static bool IsContainLowercaseCharacters(string strString)
        {
            if (strString == null || strString == "")
                return false;

            Regex objRegLow = new Regex("[a-z]");
            return objRegLow.IsMatch(strString);
        }

        public static bool IsContainNonAlphabeticOrDigit(string strString)
        {
            if (strString == null || strString == "")
                return false;

            // Anything outside ASCII letters and digits, such as a space, punctuation or a
            // non-ASCII letter, makes this true.
            Regex objRegLow = new Regex("[^a-z0-9A-Z]");
            return objRegLow.IsMatch(strString);
        }

        public static string SingleTurnDouble(string strSingle)
        {
            string strDouble = strSingle;
            // Each double quote is doubled, e.g. say "hi" becomes say ""hi"".
            strDouble = strDouble.Replace("\"", "\"\"");
            return strDouble;
        }
    }
}
