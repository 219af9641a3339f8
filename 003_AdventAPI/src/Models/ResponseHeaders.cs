namespace Advent.API.Models
{
    // The response headers kept on a Result; Location stays the raw header text.
    public class ResponseHeaders
    {
        public string Location;
    }
}
