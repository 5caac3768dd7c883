/*
 * Holds the bodies for adding or updating a document's attachment or link. An attachment carries a
 * file name, a description and its content as a string; a link carries a URL and a description.
 */
namespace PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Rdf
{
    public class RdfDocumentAttachment
    {
        public string FileName { get; set; }
        public string Description { get; set; }
        public string Content { get; set; }
    }

    public class RdfDocumentLink
    {
        public string URL { get; set; }
        public string Description { get; set; }
    }
}
