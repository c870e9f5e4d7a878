/*
 * Result of a ticket request returned to Ajax callers; Href starts as "#" and Error empty.
 */
using System.Web;

namespace WelreRia.ServiceData
{
    public class GenTicketResponse
    {
        public GenTicketResponse()
        {
            Href = "#";
            Error = "";
        }

        public string Download { get; set; }
        public string Href { get; set; }
        public string Error { get; set; }
    }
}
