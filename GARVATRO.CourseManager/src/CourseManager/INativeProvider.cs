/*
 * Declares ImportTrackPoint, a 3D coordinate with an optional timestamp, and INativeProvider,
 * which leaves to an implementation the zipping and unzipping of bytes with a result length,
 * zipped CDATA reading and writing, encryption and decryption of a byte range in plain and ECB
 * form under a string handle given a key and IV by initCoder, and clearing course thumbnail
 * requests.
 */
using System;

using WMGeo;

namespace GARVATRO.CourseManager
{
    public struct ImportTrackPoint
    {
        public Point3D Coord;
        public DateTime? Time;
    }
	
	public interface INativeProvider
    {
        byte[] zip(byte[] src, out int resultLen);
        byte[] unzip(byte[] src, out int resultLen);
        byte[] writezippedCDATA(byte[] data);
        byte[] readzippedCDATA(byte[] data);
	
        void initCoder(string handle, byte[] key, byte[] iv);
        byte[] encrypt(string handle, byte[] data, int offset, int length);
        byte[] decrypt(string handle, byte[] data, int offset, int length);
        byte[] encrypt_ECB(string handle, byte[] data, int offset, int length);
        byte[] decrypt_ECB(string handle, byte[] data, int offset, int length);
        void uninitCoder(string handle);

        void ClearCourseThumbRequest();
    }
}
