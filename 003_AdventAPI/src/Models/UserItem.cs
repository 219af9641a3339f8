using System;

namespace Advent.API.Models
{
    // The account part of a UserResponse; an id of 0 means none was sent.
    [Serializable]
    public class UserItem
    {
        public int id;
    }
}
