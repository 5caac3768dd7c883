/*
 * Exception for a link that is not a valid URL; the rejected link is included in the message.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class RdfUrlLinkInvalidException:Exception
    {
        public const string SwaggerDescription = "Link nie jest prawidłowym formatem URL.";
        public RdfUrlLinkInvalidException(string uri) : base($"Link {uri} nie jest prawidłowym formatem URL.") { }
    }
}
