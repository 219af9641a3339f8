using System;

namespace Advent.API.Models
{
    // One entry of owned_digital_gifts: the product it is for and its state ("redeemed", ...).
    [Serializable]
    public class OwnedDigitalGift
    {
        public string item_id;
        public string status;
    }
}
