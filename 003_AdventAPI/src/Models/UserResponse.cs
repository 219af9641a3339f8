using System;
using System.Collections.Generic;

namespace Advent.API.Models
{
    /// <summary>
    /// Answer of /simple/user: the account and its links by relation name ("self", "redemption",
    /// "purchases"). A dictionary, so it is read with Newtonsoft rather than JsonUtility.
    /// </summary>
    [Serializable]
    public class UserResponse
    {
        public UserItem item;
        public Dictionary<string, string> rels;
    }
}
