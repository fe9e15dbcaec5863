/*
 * Turns a raw 16-byte identifier in native memory into a managed Guid, and offers the class,
 * interface, media type and format identifiers that the filter code refers to. The identifiers are
 * plain static Guid fields, built once when the class is first used. The conversion method works
 * apart from them and keeps no state.
 */
using System;
using System.Runtime.InteropServices;

using _GUID = global::System.Int64;

namespace Evdador
{
    public class Clsid
    {
        /// <summary>
        /// Reads the identifier field by field in host byte order: a 32-bit value at offset 0,
        /// 16-bit values at offsets 4 and 6, then single bytes at offsets 8 to 15. The pointer is
        /// typed as the 64-bit alias, but 16 bytes must be readable from it.
        /// </summary>
        public unsafe static Guid ConvertGUIDToClsid(_GUID* guid)
        {
            Guid r = new Guid(*((UInt32*)guid),  *((UInt16*)((byte*)guid + 4)),  *((UInt16*)((byte*)guid + 6)), *((byte*)guid + 8), *((byte*)guid + 9), *((byte*)guid + 10), *((byte*)guid + 11), *((byte*)guid + 12), *((byte*)guid + 13), *((byte*)guid + 14), *((byte*)guid + 15));

            return r;
        }

        public static Guid WaveParser     =     new Guid(0xd51bd5a1,0x7548,0x11cf,0xa5,0x20,0x00,0x80,0xc7,0x7e,0xf5,0x8a);
        public static Guid WavDest =    new Guid(0x3C78B8E2, 0x6C4D, 0x11D1, 0xAD, 0xE2, 0x00, 0x00, 0xF8, 0x75, 0x4B, 0x99);
        public static Guid FileWriter = new Guid(0x8596E5F0, 0x0DA5, 0x11D0, 0xBD, 0x21, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86);

        public static Guid LameAudioEncoder = new Guid(0xB8D27088, 0xFF5F, 0x4B7C, 0x98, 0xDC, 0x0E, 0x91, 0xA1, 0x69, 0x62, 0x86);

        // NOTE: The following CLSIDs and definitions must exactly match the ones used by the filters:
        public static Guid OggDemuxPacketSourceFilter = new Guid(0xc9361f5a, 0x3282, 0x4944, 0x98, 0x99, 0x6d, 0x99, 0xcd, 0xc5, 0x37, 0x0b);

        public static Guid FLACDecodeFilter = new Guid(0x3376086C, 0xD6F9, 0x4CE4, 0x8B, 0x89, 0x33, 0xCD, 0x57, 0x01, 0x06, 0xB5);
        public static Guid FLACEncodeFilter = new Guid(0x77E3A6A3, 0x2A24, 0x43FA, 0xB9, 0x29, 0x00, 0x74, 0x7E, 0x4B, 0x56, 0x0B);

        public static Guid MP4Writer = new Guid(0x38B89F93, 0xE2C1, 0x4AEC, 0x95, 0x79, 0xFD, 0x4E, 0x0D, 0x5D, 0x2A, 0x77);

        public static Guid IID_IMP4Props = new Guid(0x7C6ECC69, 0xB82A, 0x4613, 0x8B, 0x75, 0xB9, 0x55, 0xD5, 0x5C, 0x21, 0xC5);

        public static Guid MEDIATYPE_OggPacketStream = new Guid(0x60891713, 0xc24f, 0x4767, 0xb6, 0xc9, 0x6c, 0xa0, 0x5b, 0x33, 0x38, 0xfc);
        public static Guid FORMAT_OggIdentHeader     = new Guid(0x95388704, 0x162c, 0x42a9, 0x81, 0x49, 0xc3, 0x57, 0x7c, 0x12, 0xaa, 0xf9);

    }
}
