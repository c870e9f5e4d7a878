/*
 * Request body naming a document id; zero means no document given.
 */
using System.Web;

namespace WelreRia.ServiceData
{
    public class RequestDoctoData
    {
        public int IdDocto { get; set; }

        public RequestDoctoData()
        {
            IdDocto = 0;
        }
    }
}
