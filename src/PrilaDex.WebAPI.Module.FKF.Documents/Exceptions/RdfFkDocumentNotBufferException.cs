/*
 * Exception for an operation refused because the document, named in the message, does not come
 * from the buffer.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class RdfFkDocumentNotBufferException:Exception
    {
        public const string SwaggerDescription = "Dokument nie pochodzi z Bufora. Operacja niemożliwa do wykonania.";
        public RdfFkDocumentNotBufferException(string documentCode) : base($"Dokument {documentCode} nie pochodzi z Bufora. Operacja niemożliwa do wykonania.") { }
    }
}
