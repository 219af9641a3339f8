using System;

namespace Advent.API.Models
{
    // Body of a code activation; JsonUtility writes it as {"activation_key":"..."}.
    [Serializable]
    public class ActivationData
    {
        public string activation_key;
    }
}
