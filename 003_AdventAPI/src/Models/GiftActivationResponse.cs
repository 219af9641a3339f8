using System;

namespace Advent.API.Models
{
    // Answer of a code activation (PUT on the redemption link); callers only look at success.
    [Serializable]
    public class GiftActivationResponse
    {
    }
}
