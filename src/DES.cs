/*
 * Converts strings to and from DES ciphertext written as uppercase hex. Both methods use the ASCII
 * bytes of sKey as both key and IV, and the platform default encoding for the text. A round trip
 * therefore needs the same key and the same default encoding.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
namespace health
{
    /// <summary>
    /// DES 的摘要说明。
    /// </summary>
    public class DES
    {
        public string DesEncrypt(string pToEncrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = System.Text.Encoding.Default.GetBytes(pToEncrypt);
            // sKey must give exactly 8 ASCII bytes. Any other length makes these setters throw,
            // and nothing in this method catches it.
            des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
            des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                // Each byte becomes two uppercase hex digits, e.g. 0x0A gives "0A", so the output
                // is twice as long as the ciphertext.
                ret.AppendFormat("{0:X2}", b);
            }
            ret.ToString();
            return ret.ToString();
        }

        public string DesDecrypt(string pToDecrypt, string sKey)
        {

            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = new byte[pToDecrypt.Length / 2];

                for (int x = 0; x < pToDecrypt.Length / 2; x++)
                {
                    int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                    inputByteArray[x] = (byte)i;
                }



                des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
                des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                StringBuilder ret = new StringBuilder();
                return System.Text.Encoding.Default.GetString(ms.ToArray());
            }
            catch
            {
                // Bad hex, a key of the wrong length and padding errors from a wrong key all end
                // here. Each returns the same empty string that an empty plaintext would.
                return "";
            }
        }

    }

}
