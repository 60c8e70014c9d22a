using System;
using System.Security.Cryptography;
using System.Text;

namespace peltatix
{
    public partial class wdbdefs
    {
        /// <summary>
        /// The verifier that the quarantine database keeps for a web user's password: the
        /// SHA-256 of its UTF-8 bytes, as lower-case hex. 0 on success, 1 for a null text (the
        /// hash is left as it is).
        /// </summary>
        public static int HashTextString(string text, ref string hash)
        {
            if (text == null)
                return 1;
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder sb = new StringBuilder(64);
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                hash = sb.ToString();
            }
            return 0;
        }
    }
}
