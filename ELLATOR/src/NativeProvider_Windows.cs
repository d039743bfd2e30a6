/*
 * Keeps named pairs of block coders, one in the default mode and one in ECB mode, both built from
 * the same key and IV, and routes encrypt and decrypt calls to them by handle. A handle must go
 * through initCoder before use; calls for an unknown handle return null. uninitCoder disposes both
 * coders and frees the handle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ObveRia;

namespace GARVATRO
{
    /// <summary>
    /// Owns both coders and disposes them together.
    /// </summary>
    public class AESCoderContainer: IDisposable
    {
        public AESCoderContainer(string key, string iv)
        {
            coder = new AESCoder(key, iv);
            coderECB = new AESCoder_ECB(key, iv);
        }

        public void Dispose()
        {
            coder.Dispose();
            coderECB.Dispose();
        }

        public AESCoder Coder()
        {
            return coder;
        }

        public AESCoder_ECB CoderECB()
        {
            return coderECB;
        }

        private AESCoder coder;
        private AESCoder_ECB coderECB;
    }

    public partial class NativeProvider_Windows : GARVATRO.CourseManager.INativeProvider
    {
        public void initCoder(string handle, byte[] key, byte[] iv)
        {
            // A handle that already exists is left unchanged, so a second init with a different
            // key has no effect until uninitCoder.
            if (!coders.ContainsKey(handle))
            {
                // The key and IV bytes are passed to the coder constructors as ASCII strings.
                coders[handle] = new AESCoderContainer(ASCIIEncoding.ASCII.GetString(key), ASCIIEncoding.ASCII.GetString(iv));
            }
        }

        public byte[] encrypt(string handle, byte[] data, int offset, int length)
        {
            if (coders.ContainsKey(handle))
            {
                return coders[handle].Coder().Encrypt(data, offset, length);
            }
            return null;
        }

        public byte[] decrypt(string handle, byte[] data, int offset, int length)
        {
            if (coders.ContainsKey(handle))
            {
                return coders[handle].Coder().Decrypt(data, offset, length);
            }
            return null;
        }

        /// <summary>
        /// Same lookup as encrypt, but uses the ECB coder of the pair.
        /// </summary>
        public byte[] encrypt_ECB(string handle, byte[] data, int offset, int length)
        {
            if (coders.ContainsKey(handle))
            {
                return coders[handle].CoderECB().Encrypt(data, offset, length);
            }
            return null;
        }

        public byte[] decrypt_ECB(string handle, byte[] data, int offset, int length)
        {
            if (coders.ContainsKey(handle))
            {
                return coders[handle].CoderECB().Decrypt(data, offset, length);
            }
            return null;
        }

        public void uninitCoder(string handle)
        {
            if (coders.ContainsKey(handle))
            {
                coders[handle].Dispose();
                coders.Remove(handle);
            }
        }

        public void ClearCourseThumbRequest()
        {
            Controls.CourseThumbRenderer.Clear();
        }

        /// <summary>
        /// Keyed by caller-chosen handle; each entry is removed and disposed only by uninitCoder.
        /// </summary>
        private Dictionary<string, AESCoderContainer> coders = new Dictionary<string, AESCoderContainer>();

        public NativeProvider_Windows()
        {
        }
    }
}
