// Stand-in for Microsoft.JScript.dll's GlobalObject.decodeURI, which Debian's Mono lacks.
using System;
using System.Text;

namespace Microsoft.JScript
{
    public class GlobalObject
    {
        const string sc_Reserved = ";/?:@&=+$,#";

        // ECMAScript decodeURI: %XX (UTF-8) escapes decoded, except those of the reserved characters
        public static string decodeURI(string encodedURI)
        {
            StringBuilder sb = new StringBuilder();
            UTF8Encoding oUtf8 = new UTF8Encoding(false, true);
            for (int i = 0; i < encodedURI.Length; i++)
            {
                if (encodedURI[i] != '%')
                {
                    sb.Append(encodedURI[i]);
                    continue;
                }
                byte bLead = ReadByte(encodedURI, i);
                int iCount = bLead < 0x80 ? 1 : bLead >= 0xF0 ? 4 : bLead >= 0xE0 ? 3 : bLead >= 0xC0 ? 2 : 0;
                // Bad escapes throw UriFormatException in this stub, whereas JScript's decodeURI
                // raises a URIError.
                if (iCount == 0) throw new UriFormatException("The URI to be decoded is not a valid encoding.");
                byte[] aBytes = new byte[iCount];
                for (int n = 0; n < iCount; n++) aBytes[n] = ReadByte(encodedURI, i + 3 * n);
                string sChar = oUtf8.GetString(aBytes);
                sb.Append(iCount == 1 && sc_Reserved.IndexOf(sChar[0]) >= 0 ? encodedURI.Substring(i, 3) : sChar);
                i += 3 * iCount - 1;
            }
            return sb.ToString();
        }

        static byte ReadByte(string s, int i)
        {
            if (i + 2 >= s.Length || s[i] != '%') throw new UriFormatException("The URI to be decoded is not a valid encoding.");
            return Convert.ToByte(s.Substring(i + 1, 2), 16);
        }
    }
}
