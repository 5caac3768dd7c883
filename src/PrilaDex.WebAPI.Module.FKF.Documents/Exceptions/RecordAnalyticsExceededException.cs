/*
 * Exception for exceeding the analytics limit in a record; the code argument is used as the whole
 * message text.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class RecordAnalyticsExceededException : Exception
    {
        public const string SwaggerDescription = "W przypadku przekoroczenia limitu analityk w zapisie.";
        public RecordAnalyticsExceededException(string code) : base(code)
        {
        }
    }
}
