using System;
using System.Diagnostics;

namespace ZALBEREN.Infrastructure.Common.Exceptions
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Logs the exception under its policy; returns true when the caller should rethrow.
        /// </summary>
        public static bool ProcessException(Exception ex, string policyName)
        {
            Trace.WriteLine(string.Format("[{0}] {1}", policyName, ex));
            return policyName != "Presentation";
        }
    }
}
