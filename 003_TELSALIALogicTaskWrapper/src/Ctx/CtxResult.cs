namespace Ctx.Errors
{
    /// <summary>
    /// How bad a result is: the top two bits of the code.
    /// </summary>
    public enum CtxSeverity
    {
        Success = 0,
        Informational = 1,
        Warning = 2,
        Error = 3,
    }

    /// <summary>
    /// A result code of the engine and of the logic around it. The code packs the severity in
    /// bits 30-31, the module that reports it in bits 16-23 and the module's own value in bits
    /// 0-15; e.g. 0x843B004E is a warning of module 59 with value 78. Zero is OK.
    /// </summary>
    public struct CtxResult
    {
        public static CtxResult OK { get { return new CtxResult(0u); } }

        public CtxResult(uint code)
        {
            Code = code;
        }

        public uint Code { get; }

        public int Module { get { return (int)((Code >> 16) & 0xFFu); } }

        public int Value { get { return (int)(Code & 0xFFFFu); } }

        public CtxSeverity Severity { get { return (CtxSeverity)(Code >> 30); } }

        public bool IsError { get { return Severity == CtxSeverity.Error; } }

        public static bool operator ==(CtxResult a, CtxResult b)
        {
            return a.Code == b.Code;
        }

        public static bool operator !=(CtxResult a, CtxResult b)
        {
            return a.Code != b.Code;
        }

        public override bool Equals(object obj)
        {
            return obj is CtxResult other && other.Code == Code;
        }

        public override int GetHashCode()
        {
            return (int)Code;
        }
    }

    /// <summary>
    /// The errors the managed logic reports itself (module 2), as opposed to the engine's.
    /// </summary>
    public static class CtxLogicErrors
    {
        private const int Module = 2;

        public enum CtxLogicErrorValue
        {
            /// <summary>A native call threw instead of returning an engine result.</summary>
            Task_PInvoke_Exception = 1,
        }

        public static CtxResult CreateCtxResult(CtxLogicErrorValue value)
        {
            return new CtxResult(((uint)CtxSeverity.Error << 30) | ((uint)Module << 16) | (uint)value);
        }
    }
}
