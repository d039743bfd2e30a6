/*
 * Wraps a native encryption context that is identified by a string handle. The constructor hands
 * the key's UTF-8 bytes to the native side. Encrypt and Decrypt forward the buffer, or a slice of
 * it, under the same handle. Dispose releases the native context, so call it once the coder is
 * done.
 */
namespace GARVATRO.CourseManager
{
    using System;
    using System.Text;

    public class Coder : IDisposable
    {
        //Methods 
        public Coder(string handle, string key)
        {
            _handle = handle;

            byte[] kb = Encoding.UTF8.GetBytes(key);
            Manager.NativeImplementation.initCoder(handle, kb, kb);
        }

        public void Dispose()
        {
            Manager.NativeImplementation.uninitCoder(_handle);
        }

        public byte[] Encrypt(byte[] data)
        {
            return Manager.NativeImplementation.encrypt(_handle, data, 0, data.Length);
        }

        public byte[] Decrypt(byte[] data)
        {
            return Manager.NativeImplementation.decrypt(_handle, data, 0, data.Length);
        }

        public byte[] Decrypt(byte[] data, int offset, int length)
        {
            return Manager.NativeImplementation.decrypt(_handle, data, offset, length);
        }
        /// <summary>
        /// The handle passed to every native call; it names the native context set up in the
        /// constructor.
        /// </summary>
        string _handle;
    }
}
