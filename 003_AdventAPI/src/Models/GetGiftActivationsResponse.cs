using System;
using System.Collections.Generic;

namespace Advent.API.Models
{
    // Answer of a GET on the user's redemption link.
    [Serializable]
    public class GetGiftActivationsResponse
    {
        public List<OwnedDigitalGift> owned_digital_gifts = new List<OwnedDigitalGift>();
    }
}
