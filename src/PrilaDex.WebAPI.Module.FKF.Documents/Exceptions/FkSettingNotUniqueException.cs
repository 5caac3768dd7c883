/*
 * Exception for FK settings that are not unique; the caller supplies the message, and
 * SwaggerDescription is fixed.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class FkSettingNotUniqueException : Exception
    {
        public const string SwaggerDescription = "W przypadku braku unikalności ustawień FK.";
        public FkSettingNotUniqueException(string message) : base(message) { }


    }
}
