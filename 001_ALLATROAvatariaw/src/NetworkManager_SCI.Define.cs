/*
 * Type tags for ASR message frames: begin, data, end and results.
 */
namespace ALLATRO.Avatariaw
{
    public enum TlvType
    {
        Unknown = 0x00,
        AsrBegin = 0x10,
        AsrData = 0x11,
        AsrEnd = 0x12,
        AsrResult = 0x50,
        AsrResultFinish = 0x051,
    }
}
