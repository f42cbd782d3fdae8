/*
 * Picks which CtxResult codes to pass over and formats a code with its message for display.
 */
using Ctx.Errors;


namespace SmartWorks_MFP6
{
    public static class ErrorHandler
    {
        /// <summary>
        /// Only the module/value pairs 61/2999 and 76/1 are ignored; every other result returns
        /// false.
        /// </summary>
        public static bool IgnoreError(CtxResult result)
        {
            // see CtxResult.h and *Error.h
            if ( (result.Module == 61 && result.Value == 2999) ||
                (result.Module == 76 && result.Value == 1) )
            {
                return true;
            }

            return false;
        }

        public static string FormatError(CtxResult result, string message)
        {
            // For example, module 61, value 2999 and some text give "61-2999", then a newline,
            // then the text.
            return string.Format("{0}-{1}\n{2}", result.Module, result.Value, message);
        }
    }
}
