/*
 * Encrypts, hashes and signs data with Triple DES, SHA512 and RSA, and restricts decryption by
 * checking the public key tokens of the assemblies on the call stack. The static des provider is
 * shared by all static members. CreateNewDes builds it lazily from the built-in key, but each
 * constructor call replaces it with a key derived from the constructor's password, so later static
 * calls use whichever key was set last. Object arguments are serialized with BinaryFormatter into
 * one stream before being encrypted, hashed or signed. CheckCallersStrongName compares the
 * outermost untrusted caller's token with this assembly's own token, skipping the tokens listed in
 * trustedTokens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Cryptography;
using System.Text;

using Utility.Helpers;
using Utility.Logging;

namespace Shared
{
    public class Crypto
    {
        /// <summary>
        /// Decrypt holds this lock around lazy creation and decryption; Transform locks on the des
        /// instance instead.
        /// </summary>
        static readonly object sync = new object();

        /// <summary>
        /// These are the password bytes from which CreateNewDes derives the default 3DES key, which
        /// is used until a constructor installs a password-derived one.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        static readonly byte[] key = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // placeholder: supply the real key bytes
        /// <summary>
        /// Shared by every instance and every static member; it stays null until Encrypt, Decrypt
        /// or a constructor sets it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        static TripleDESCryptoServiceProvider des;
        /// <summary>
        /// Keyed with the same 3DES key that the constructor derives.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        readonly MACTripleDES m3des;
        /// <summary>
        /// Set only when the constructor receives key XML; ComputeSignature and VerifySignature
        /// sign and check with it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        RSACryptoServiceProvider rsa;
        [System.Reflection.Obfuscation(Exclude = false)]
        readonly string hardwareHash = string.Empty;

        /// <summary>
        /// Holds public key tokens, in GetAssemblyToken's hex form, whose assemblies
        /// CheckCallersStrongName passes over; the static constructor seeds it.
        /// </summary>
        static readonly List<string> trustedTokens;
        [System.Reflection.Obfuscation(Exclude = false)]
        static readonly ASCIIEncoding textConverter;

        public Crypto(string pswd, string publicPrivateKey)
        {
            // A fresh random salt is made for each call, and the fallback path in DeriveKey does
            // not use it.
            var salt = new byte[8];
            var secureRandom = new RNGCryptoServiceProvider();
            secureRandom.GetBytes(salt);
            var converter = new UTF8Encoding();
            var cryptBytes = converter.GetBytes(pswd);

            var pdb = new PasswordDeriveBytes(cryptBytes, salt);
            var tripleDES = new TripleDESCryptoServiceProvider();
            // This is the same 8-byte IV that CreateNewDes uses; 3DES works on 8-byte blocks, and
            // DeriveKey also takes the IV.
            tripleDES.IV = new byte[] { 251, 87, 16, 105, 24, 96, 17, 3 };
            tripleDES.Key = DeriveKey(pdb, cryptBytes, tripleDES.IV);
            // Overwrites the static provider, so from here on every static Encrypt and Decrypt,
            // whether called through an instance or not, uses this password's key.
            des = tripleDES;
            m3des = new MACTripleDES(des.Key);
            if (!string.IsNullOrEmpty(publicPrivateKey))
            {
                // Creates a 384-bit provider whose key FromXmlString then replaces. Signing needs
                // the private parts in the XML; verifying needs only the public ones.
                rsa = new RSACryptoServiceProvider(384);
                rsa.FromXmlString(publicPrivateKey);
            }
        }

        /// <summary>
        /// Serializes every argument into one stream, takes its SHA1 hash, signs that hash with
        /// PKCS#1 v1.5 and returns the signature as Base64. VerifySignature must receive the same
        /// objects in the same order to succeed.
        /// </summary>
        public string ComputeSignature(params object[] list)
        {
            IFormatter formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                foreach (var item in list)
                {
                    formatter.Serialize(stream, item);
                }

                var hashAlgorithm = new SHA1CryptoServiceProvider();
                // GetBuffer returns the whole internal buffer, which can be longer than the data
                // written, so the hash also covers its unused zero bytes. VerifySignature and
                // Encrypt(object[]) read the stream the same way, so switching only one of them to
                // ToArray would stop results matching.
                var hash = hashAlgorithm.ComputeHash(stream.GetBuffer());
                var rsaFormatter = new RSAPKCS1SignatureFormatter(rsa);
                rsaFormatter.SetHashAlgorithm("SHA1");
                var signedHashValue = rsaFormatter.CreateSignature(hash);
                return Convert.ToBase64String(signedHashValue);
            }
        }

        public bool VerifySignature(string signature, params object[] list)
        {
            // A signature that is not valid Base64 throws FormatException here instead of
            // returning false.
            var signatureBytes = Convert.FromBase64String(signature);
            IFormatter formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                foreach (var item in list)
                {
                    formatter.Serialize(stream, item);
                }

                var hashAlgorithm = new SHA1CryptoServiceProvider();
                var hash = hashAlgorithm.ComputeHash(stream.GetBuffer());
                var deformatter = new RSAPKCS1SignatureDeformatter(rsa);
                deformatter.SetHashAlgorithm("SHA1");
                return deformatter.VerifySignature(hash, signatureBytes);
            }
        }

        /// <summary>
        /// Creates the shared provider on first use, then encrypts with it through Transform.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule", Justification = "Reviewed.")]
        public static byte[] Encrypt(byte[] bytes)
        {
            if (des == null)
            {
                CreateNewDes();
            }

            return Transform(bytes, des.CreateEncryptor());
        }

        public static string EncryptString(string sourceString)
        {
            // Converts the string to UTF-16 bytes, encrypts them and Base64-encodes the result;
            // DecryptString reverses each step.
            return Convert.ToBase64String(Encrypt(Encoding.Unicode.GetBytes(sourceString)));
        }

        /// <summary>
        /// If the list holds a single primitive or string, DesDecrypt can read the result once it
        /// is Base64-decoded.
        /// </summary>
        public static string EncryptToString(params object[] list)
        {
            return Convert.ToBase64String(Encrypt(list));
        }

        [SuppressMessage("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule", Justification = "Reviewed.")]
        public static string ComputeHashWithAssemblyCheck(params object[] list)
        {
            // Throws SecurityException unless the stack check passes, then hashes exactly as
            // ComputeHash does.
            CheckCallersStrongName();
            return ComputeHash(list);
        }

        /// <summary>
        /// Hashes the encrypted serialization, so with the fixed IV and an unchanged key the same
        /// arguments give the same result, but a new key from a constructor changes it. The 64-byte
        /// SHA512 hash comes out as 88 Base64 characters.
        /// </summary>
        public static string ComputeHash(params object[] list)
        {
            var algorithm = SHA512.Create();
            byte[] hash = algorithm.ComputeHash(Encrypt(list));
            string output = Convert.ToBase64String(hash);
            return output;
        }

        public static byte[] Encrypt(params object[] list)
        {
            IFormatter formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                foreach (var item in list)
                {
                    formatter.Serialize(stream, item);
                }

                var bytes = stream.GetBuffer();
                return Encrypt(bytes);
            }
        }

        [SuppressMessage("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule", Justification = "Reviewed.")]
        public static byte[] Decrypt(byte[] bytes)
        {
            // Only callers that pass the stack check may decrypt; the Encrypt methods run no such
            // check.
            CheckCallersStrongName();
            lock (sync)
            {
                if (des == null)
                {
                    CreateNewDes();
                }

                using (var transform = des.CreateDecryptor())
                {
                    // A wrong key or altered data usually fails the padding check and throws
                    // CryptographicException.
                    return transform.TransformFinalBlock(bytes, 0, bytes.Length);
                }
            }
        }

        [SuppressMessage("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule", Justification = "Reviewed.")]
        public static string DecryptString(string sourceString)
        {
            // The stack check runs here and again inside Decrypt.
            CheckCallersStrongName();
            return Encoding.Unicode.GetString(Decrypt(Convert.FromBase64String(sourceString)));
        }

        /// <summary>
        /// Works like DecryptString but turns any failure, including bad Base64, a wrong key or a
        /// SecurityException from Decrypt's stack check, into a logged warning, a null result and
        /// false.
        /// </summary>
        public static bool TryDecryptString(string sourceString, out string decryptedString)
        {
            try
            {
                decryptedString = Encoding.Unicode.GetString(Decrypt(Convert.FromBase64String(sourceString)));
                return true;
            }
            catch (Exception exception)
            {
                Log.Warning(exception, "Error decrypting string");
                decryptedString = null;
                return false;
            }
        }

        static Crypto()
        {
            textConverter = new ASCIIEncoding();
            trustedTokens = new List<string>();

            // Adds the token of the assembly that defines System.Object, so the stack check skips
            // core framework frames.
            var token = GetAssemblyToken(typeof(object).Assembly);
            trustedTokens.Add(token);

            // This value is compared as text with GetAssemblyToken output, so it must be in that
            // same unpadded hex form.
            const string thisToken = "b03f5f7f11d5a3a";
            trustedTokens.Add(thisToken);
        }

        /// <summary>
        /// Throws SecurityException unless the outermost stack frame whose assembly is neither
        /// dynamic nor trusted belongs to an assembly with this assembly's token. For example, if
        /// App.Main calls Decrypt and the framework frames are trusted, the frames left are
        /// Crypto's and App's. The last of these is App, so the call passes only if App carries the
        /// same token.
        /// </summary>
        public static void CheckCallersStrongName()
        {
            string accptedToken = GetAssemblyToken(Assembly.GetExecutingAssembly());
            var trace = new StackTrace();
            // StackTrace lists frames innermost first, so the assemblies keep that order.
            var assemblies = trace.GetFrames().Select(GetFrameAssembly).WhereAssigned();
            var queryThirdParty = assemblies.WhereNot((Assembly a) => a.IsDynamic);
            
            var withoutKnownAssemblies = queryThirdParty.WhereNot(IsTrusted);
            // LastOrDefault picks the outermost remaining frame; if none remains, the call is
            // refused.
            Assembly suspectedAssembly = withoutKnownAssemblies.LastOrDefault();
            if (suspectedAssembly == null)
            {
                throw new SecurityException("Permission denied. Cannot verify caller assembly.");
            }

            var suspectToken = GetAssemblyToken(suspectedAssembly);
            if (!suspectToken.Equals(accptedToken))
            {
                throw new SecurityException("Permission denied. Caller assembly public key does not match. Assembly: {0}. Token: {1}".FormatWith(suspectedAssembly.FullName, GetAssemblyToken(suspectedAssembly)));
            }
        }

        static string GetAssemblyToken(Assembly assembly)
        {
            // Writes each byte as lowercase hex without zero padding, so the bytes 0x0a and 0xff
            // give "aff"; stored tokens must use this form.
            return string.Join(string.Empty, assembly.GetName().GetPublicKeyToken().Select(b => "{0:x}".FormatWith(b)).ToArray());
        }

        private static bool IsTrusted(Assembly assembly)
        {
            var token = GetAssemblyToken(assembly);
            bool isTrusted = trustedTokens.Contains(token);

            return isTrusted;
        }

        /// <summary>
        /// Returns null when the frame, its method or the declaring type is missing.
        /// </summary>
        private static Assembly GetFrameAssembly(StackFrame fr)
        {
            if (fr == null)
            {
                Log.Diagnostics("Frame is null");
                return null;
            }

            var method = fr.GetMethod();
            if (method == null)
            {
                Log.Diagnostics("Method is null");
                return null;
            }

            var type = method.DeclaringType;
            if (type == null)
            {
                Log.Diagnostics(string.Format("Declaring type is null. Method: {0}.", method));
                return null;
            }

            if (type.Assembly == null)
            {
                Log.Trace("Assembly is null");
            }

            return type.Assembly;
        }

        /// <summary>
        /// Trusts every assembly that shares the public key token of the given type's assembly.
        /// </summary>
        public static void AddTrustedPublisher(Type assemblyObectType)
        {
            Log.Trace("Adding trusted publisher for type: {0}", assemblyObectType);
            var trustedToken = GetAssemblyToken(assemblyObectType.Assembly);
            AddTrustedPublisher(trustedToken);
        }

        /// <summary>
        /// Runs the stack check first, so only callers that pass it can widen the trusted set; a
        /// token already present is not added a second time.
        /// </summary>
        public static void AddTrustedPublisher(string trustedToken)
        {
            Log.Trace("Adding trusted token: {0}", trustedToken);
            CheckCallersStrongName();
            if (!trustedTokens.Contains(trustedToken))
            {
                Log.Trace("Adding trusted token: {0}", trustedToken);
                trustedTokens.Add(trustedToken);
            }
        }

        /// <summary>
        /// Decrypts with the shared static key, not a per-instance one, and deserializes only the
        /// first object. The zero bytes that Encrypt(object[]) carries after the serialized data
        /// are therefore never read, and PrimitiveBinder limits which types may come back.
        /// </summary>
        public string DesDecrypt(byte[] encryptedData)
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new PrimitiveBinder();
            var bytes = Decrypt(encryptedData);
            using (var stream = new MemoryStream(bytes))
            {
                return formatter.Deserialize(stream).ToString();
            }
        }

        private sealed class PrimitiveBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type from its name and assembly. For an unknown type, or any type other
            /// than a primitive, string, decimal, DateTime, Guid or TimeSpan, it throws
            /// SerializationException, which ends deserialization.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !(type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan)))
                {
                    throw new SerializationException("Unexpected type: " + typeName);
                }

                return type;
            }
        }

        public static void GenerateRsaKeys()
        {
            var rsaClient = new RSACryptoServiceProvider(384);
        }

        /// <summary>
        /// Holds a lock on des while pushing the input through a CryptoStream. FlushFinalBlock adds
        /// the padding, so with the provider's default PKCS7 padding the output is the input
        /// rounded up to the next multiple of 8: 10 bytes give 16, and 16 give 24.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        static byte[] Transform(byte[] input, ICryptoTransform cryptoTransform)
        {
            lock (des)
            {
                var memoryStream = new MemoryStream();
                var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
                cryptoStream.Write(input, 0, input.Length);
                cryptoStream.FlushFinalBlock();
                memoryStream.Position = 0;
                var result = new byte[memoryStream.Length];
                memoryStream.Read(result, 0, result.Length);
                cryptoStream.Close();
                memoryStream.Close();

                return result;
            }
        }

        /// <summary>
        /// Mono has no CryptoAPI and so no CryptDeriveKey; there the same key is made the way
        /// CryptDeriveKey documents it for 3DES from a SHA1 hash of the password.
        /// </summary>
        static byte[] DeriveKey(PasswordDeriveBytes pdb, byte[] password, byte[] iv)
        {
            try
            {
                // Asks CryptoAPI for a 192-bit key from a SHA1 hash of the password, passing in
                // the IV.
                return pdb.CryptDeriveKey("TripleDES", "SHA1", 192, iv);
            }
            catch (NotSupportedException)
            {
                using (var sha1 = SHA1.Create())
                {
                    var hash = sha1.ComputeHash(password);
                    // Builds 64 bytes in which each of the first 20 is the constant XORed with the
                    // matching hash byte and the rest are the bare constant, then hashes them down
                    // to 20 bytes.
                    byte[] Pad(byte constant) => sha1.ComputeHash(Enumerable.Range(0, 64).Select(i => (byte)(constant ^ (i < hash.Length ? hash[i] : 0))).ToArray());
                    // The two 20-byte hashes make 40 bytes, of which the first 24 form the 192-bit
                    // key.
                    return Pad(0x36).Concat(Pad(0x5C)).Take(24).ToArray();
                }
            }
        }

        /// <summary>
        /// Builds the default provider from the built-in key with the same IV and key derivation as
        /// the constructor; Encrypt and Decrypt call it when des is null.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Reviewed. Suppression is OK here.")]
        static void CreateNewDes()
        {
            var salt = new byte[8];
            using (var secureRandom = new RNGCryptoServiceProvider())
            {
                secureRandom.GetBytes(salt);
            }

            var pdb = new PasswordDeriveBytes(key, salt);
            var tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.IV = new byte[] { 251, 87, 16, 105, 24, 96, 17, 3 };
            des = tripleDES;
            des.Key = DeriveKey(pdb, key, des.IV);
        }
    }

    public delegate void AsyncProgress(IAsyncResult2 ar, int progress, string status, object details);

    public delegate void AsyncComplete(IAsyncResult2 ar);

    /// <summary>
    /// Extends IAsyncResult with a settable cancel flag, a list of errors and an EndInvoke that
    /// returns nothing.
    /// </summary>
    public interface IAsyncResult2 : IAsyncResult
    {
        bool IsCancelled { get; set; }

        List<Exception> Errors { get; }

        void EndInvoke();
    }
}
