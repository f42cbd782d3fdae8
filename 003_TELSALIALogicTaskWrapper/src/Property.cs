using Ctx.Errors;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TELSALIA.Logic.TaskWrapper.Property
{
    /// <summary>
    /// What the engine tells about a property beyond its value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PropertyInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string localizedName;

        public static PropertyInfo Default
        {
            get { return new PropertyInfo() { localizedName = "" }; }
        }
    }

    public class PropertyNamesResult
    {
        public CtxResult Result { get; set; }

        public List<string> Names { get; set; }
    }

    public class PropertyInfoResult
    {
        public CtxResult Result { get; set; }

        public PropertyInfo Info { get; set; }
    }

    public class PropertyValueResult<T>
    {
        public CtxResult Result { get; set; }

        public T Value { get; set; }
    }

    public class PropertyArrayResult<T>
    {
        public CtxResult Result { get; set; }

        public T[] Value { get; set; }
    }

    public class PropertyIntervalResult<T>
    {
        public CtxResult Result { get; set; }

        public T Minimum { get; set; }

        public T Maximum { get; set; }

        public T Increment { get; set; }
    }

    /// <summary>
    /// The values a property can take (Hardcoded) with their display names (Localized).
    /// </summary>
    public class PropertyEnumerationResult<T>
    {
        public CtxResult Result { get; set; }

        public List<T> Hardcoded { get; set; }

        public List<string> Localized { get; set; }
    }
}
