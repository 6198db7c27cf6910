using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Class to Encrypt\Decrypt strings with a symmetrical key
    /// </summary>
    public class Crypto
    {
        public Crypto() { }

        //store key
        private string SymetricalKey { get; set; }

        //symmetrical encryption object
        private TripleDESCryptoServiceProvider tripleDesCryptoServiceProvider 
        {
            // Every read builds a new provider and key from the current SymetricalKey, so the key
            // must be set before this property is read. MD5 gives 16 bytes, a length TripleDES
            // accepts as a key.
            get
            {
                //set up the encoding
                UTF8Encoding utf8Encoding = new UTF8Encoding();

                //now hashing 
                MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();

                //compute the Symetrical key
                byte[] tdesKey = md5CryptoServiceProvider.ComputeHash(utf8Encoding.GetBytes(SymetricalKey));

                //init the object with mode, padding scheme etc
                TripleDESCryptoServiceProvider result = new TripleDESCryptoServiceProvider();
                // PKCS7 pads to the next 8-byte block, so 5 plaintext bytes give 8 cipher bytes
                // and 8 give 16. Encrypting an empty string still yields one full block.
                result.Padding = PaddingMode.PKCS7;
                // ECB uses no IV, so decrypting needs only the same key string, and the same key
                // and plaintext always give the same output.
                result.Mode = CipherMode.ECB;

                //pass object the Key
                result.Key = tdesKey;

                //clear the MD5 object for security
                md5CryptoServiceProvider.Clear();

                //return for method call
                return result;
            }
        }

        /// <summary>
        /// encrypt a string
        /// </summary>
        /// <param name="Plain"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string EcryptString(string Plain, string key)
        {
            // Stored before the provider is fetched, because the getter hashes this value.
            this.SymetricalKey = key;
            string Encrypted = "";
            // Fetched outside the try so the finally can clear it. A null key throws here and
            // reaches the caller instead of returning an empty string.
            TripleDESCryptoServiceProvider provider = tripleDesCryptoServiceProvider;
            try
            {
                //set up encoder
                UTF8Encoding utf8Encoding = new UTF8Encoding();
                byte[] plainBytes = utf8Encoding.GetBytes(Plain);

                //execute transoformation for encrypt
                Encrypted = System.Convert.ToBase64String( 
                  provider.CreateEncryptor().TransformFinalBlock(
                                                                                 plainBytes,0 , plainBytes.Length));
            
            }
            catch {
                // Any failure, including a null Plain, returns an empty string. A successful
                // encryption is never empty, so an empty result always means failure.
                Encrypted = "";
            }
            finally
            {
                //clear the symetrical object for security
                provider.Clear();
            }

            //return value
            return Encrypted;
        }
        
        /// <summary>
        /// decrypt the method
        /// </summary>
        /// <param name="Encrypted"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string DcryptString(string Encrypted, string key)
        {
            // Stored before the provider is fetched, because the getter hashes this value.
            this.SymetricalKey = key;
            string Plain = "";
            TripleDESCryptoServiceProvider provider = tripleDesCryptoServiceProvider;
            try
            {

                //the encrypted bytes were returned as base64, need to turn them back to bytes
                //from the method call, before we decryption
                byte[] encryptedBytes = System.Convert.FromBase64String(Encrypted);

                //set up encoder
                UTF8Encoding utf8Encoding = new UTF8Encoding();

                //execute transoformation for decrypt
                byte[] plainBytes = provider.CreateDecryptor().TransformFinalBlock(
                                                                                     encryptedBytes,0, encryptedBytes.Length);


                Plain = utf8Encoding.GetString(plainBytes);
            }
            catch
            {
                // Bad base64 or a padding error from a wrong key lands here. An empty result is
                // also what a real empty plaintext decrypts to.
                Plain = "";
            }
            finally
            {
                //clear symetrical object for security
                provider.Clear();
            }

            //return value
            return Plain;
        }
    }
}
