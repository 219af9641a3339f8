using System;

namespace Advent.API.Models
{
    // Answer of /simple/oauth.
    [Serializable]
    public class LoginResponse
    {
        /// <summary>
        /// Spelled like the JSON key, because serializers that match by field name need the exact
        /// name.
        /// </summary>
        public string access_token;
    }
}
