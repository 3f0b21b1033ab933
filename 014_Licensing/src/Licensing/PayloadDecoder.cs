/*
 * Reads a resource stream whose fourth byte, bit-inverted, holds flags, then DES-decrypts and/or
 * deflate-decompresses the rest and returns the bytes. DecodePayload does the work, writing into
 * two static MemoryStreams that every call resets and reuses, so concurrent callers must go
 * through DecodeSynchronized, which holds a lock. DecodeWithFallback retries without the lock if
 * that call throws. The DES key is read from the stream or, when stored as zeros, taken from the
 * executing assembly's public key token.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Reflection;

namespace Licensing
{
    sealed class PayloadDecoder
    {
        static readonly int DefaultCapacity = int.MaxValue;
        static readonly int DeflateCapacity = int.MinValue;

        /// <summary>
        /// Shared output buffers that each decode empties first, so a result only survives once
        /// ToArray has copied it out.
        /// </summary>
        static readonly MemoryStream decryptedStream = new MemoryStream(0);
        static readonly MemoryStream decompressedStream = new MemoryStream(0);

        static readonly object lockDecrypt = new object();
        /// <summary>
        /// Returns the 8-byte public key token parsed from the assembly's FullName, or null when
        /// the name has no token, the token is "null", or parsing fails.
        /// </summary>
        static byte[] GetPublicKeyTokenFromAssemblyName(Assembly asm)
        {
            try
            {
                string sAQN = asm.FullName;
                int n = sAQN.IndexOf("PublicKeyToken=");
                if (n < 0)
                {
                    n = sAQN.IndexOf("publickeytoken=");
                }
                if (n < 0)
                {
                    return null;
                }
                // 15 is the length of "PublicKeyToken=", so n now points at the token's first
                // character.
                n += 15;
                if (sAQN[n] == 'n' || sAQN[n] == 'N')
                {
                    return null;
                }
                string pkt = sAQN.Substring(n, 16);
                // Example: "0102030405060708" parses to 0x0102030405060708; on a little-endian
                // machine GetBytes gives 08..01 and the reverse restores 01..08, the order of the
                // hex text.
                long keyval = Int64.Parse(pkt, System.Globalization.NumberStyles.HexNumber);
                byte[] keyarr = BitConverter.GetBytes(keyval);
                Array.Reverse(keyarr);
                return keyarr;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the simple name, the part of FullName before the first comma.
        /// </summary>
        static private string cleanAssemblyName(Assembly asm)
        {
            string asmname = asm.FullName;
            // remove remains like ", version ="
            int i = asmname.IndexOf(',');
            if (i >= 0) asmname = asmname.Substring(0, i);
            return asmname;
        }

        static internal byte[] DecodeSynchronized(Stream resstream)
        {
            lock (lockDecrypt)
            {
                return DecodePayload(0x61, resstream);
            }
        }
        static internal byte[] DecodeWithFallback(long filesize, Stream resstream)
        {
            try
            {
                return DecodeSynchronized(resstream);
            }
            catch
            {
            }
            return DecodePayload(0x61, resstream);
        }
        static internal byte[] DecodePayload(long filesize, object gz)
        {
            Stream sIn = gz as Stream;
            Stream sOut = sIn;
            MemoryStream ms = null;
            int r;
            // The first three bytes are skipped unchecked; the fourth is the flag byte.
            for (r = 1; r < 4; r++)
            {
                int b = sIn.ReadByte();
            }
            ushort flags = ((ushort)sIn.ReadByte());
            // Flags are stored inverted: a stored 0xF5 becomes low byte 0x0A, setting bit 1
            // (decrypt) and bit 3 (decompress), which run in that order.
            flags = (ushort)~flags;

            if ((flags & (1 << 1)) != 0)
            {
                DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
                byte[] iv = new byte[0x08];
                // After the flag byte come an 8-byte IV and an 8-byte key, so ciphertext starts at
                // the stream's twentieth byte.
                int es = sIn.Read(iv, 0, 8);
                dcsp.IV = iv;
                byte[] keytoken = new byte[8];
                int es2 = sIn.Read(keytoken, 0, 8);
                bool buildkey = true;
                foreach (byte b in keytoken)
                {
                    if (b != 0)
                    {
                        buildkey = false;
                        break;
                    }
                }
                if (buildkey)
                {
                    keytoken = GetPublicKeyTokenFromAssemblyName(Assembly.GetExecutingAssembly());
                }
                dcsp.Key = keytoken;
                if (decryptedStream == null)
                {
                    if (DefaultCapacity == int.MaxValue)
                    {
                        decryptedStream.Capacity = (int)sIn.Length;
                    }
                    else
                    {
                        decryptedStream.Capacity = DefaultCapacity;
                    }
                }
                decryptedStream.Position = 0;
                decryptedStream.SetLength(0);
                ICryptoTransform decryptor = dcsp.CreateDecryptor();
                int inbufsize = decryptor.InputBlockSize;
                int outbufsize = decryptor.OutputBlockSize;
                byte[] outbytes = new byte[decryptor.OutputBlockSize];
                byte[] bytes = new byte[decryptor.InputBlockSize];
                // Full blocks go through TransformBlock while more than one block remains; e.g.
                // with 8-byte blocks, p = 20 and length 44, blocks at 20 and 28 are transformed
                // and the last 8 bytes are left for the final call.
                int p = (int)sIn.Position;
                int br;
                while ((p + inbufsize) < sIn.Length)
                {
                    int inbytes = sIn.Read(bytes, 0, inbufsize);
                    br = decryptor.TransformBlock(bytes, 0, inbufsize, outbytes, 0);
                    decryptedStream.Write(outbytes, 0, br);
                    p += inbufsize;
                }
                br = sIn.Read(bytes, 0, (int)(sIn.Length - p));
                // TransformFinalBlock takes the remaining 1 to 8 bytes and returns the plain text
                // left after padding is handled.
                byte[] finalbytes = decryptor.TransformFinalBlock(bytes, 0, ((int)(sIn.Length - p)));
                decryptedStream.Write(finalbytes, 0, finalbytes.Length);
                // Decompression, if flagged, reads from the decrypted buffer rather than the raw
                // input.
                sOut = decryptedStream;
                sOut.Position = 0;
                ms = decryptedStream;
            }
            if ((flags & (1 << 3)) != 0)
            {
                if (decompressedStream == null)
                {
                    if (DeflateCapacity == int.MinValue)
                    {
                        decompressedStream.Capacity = (int)sOut.Length * 2;
                    }
                    else
                    {
                        decompressedStream.Capacity = DeflateCapacity;
                    }
                }
                decompressedStream.Position = 0;
                decompressedStream.SetLength(0);
                DeflateStream des = new DeflateStream(sOut, CompressionMode.Decompress);
                int defbufsize = 1000;
                var defbuf = new Byte[defbufsize];
                int defread;
                // Reading stops at the first read that returns fewer than 1000 bytes.
                do
                {
                    defread = des.Read(defbuf, 0, defbufsize);
                    if (defread > 0)
                    {

                        decompressedStream.Write(defbuf, 0, defread);
                    }
                } while (defread >= defbufsize);
                ms = decompressedStream;
            }
            if (ms != null)
            {
                return ms.ToArray();
            }
            else
            {
                // With neither flag set, the bytes after the flag byte are returned as they are.
                var ays = new Byte[sIn.Length - sIn.Position];
                var yr = sIn.Read(ays, 0, ays.Length);
                return ays;
            }
        }
    }
}
