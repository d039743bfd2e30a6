using System.Text;
using static GARVATRO.CourseManager.Manager;

namespace GARVATRO
{
    /// <summary>
    /// Cryptor of the remote-control messages and download info files: the native coder
    /// registered under the name "RemoteControl". No caller sets a key, so it is keyed when made.
    /// </summary>
    public class RemoteControlCryptor : PELLERIX.BinaryPCL.ICryptor
    {
        public RemoteControlCryptor()
        {
            byte[] key = Encoding.UTF8.GetBytes("{REMOTE_CONTROL_KEY_PLACEHOLDER}");
            setKey(key, key);
        }

        public void setKey(byte[] key, byte[] iv)
        {
            NativeImplementation.initCoder("RemoteControl", key, iv);
        }

        public byte[] encrypt(byte[] data, int offset, int length)
        {
            return NativeImplementation.encrypt("RemoteControl", data, offset, length);
        }

        public byte[] decrypt(byte[] data, int offset, int length)
        {
            return NativeImplementation.decrypt("RemoteControl", data, offset, length);
        }
    }
}
