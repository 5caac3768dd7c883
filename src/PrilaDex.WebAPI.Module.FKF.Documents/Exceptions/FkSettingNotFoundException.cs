/*
 * Exception carrying a caller-built message for a missing FK setting.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class FkSettingNotFoundException : Exception
    {
        public FkSettingNotFoundException(string message) : base(message) { }
    }
}
