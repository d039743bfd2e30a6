namespace PELLERIX.BinaryPCL
{
    /// <summary>
    /// Callers must call setKey before encrypt or decrypt.
    /// </summary>
    public interface ICryptor
    {
        void setKey(byte[] key, byte[] iv);
        byte[] encrypt(byte[] data, int offset, int length);
        byte[] decrypt(byte[] data, int offset, int length);
    }
}
