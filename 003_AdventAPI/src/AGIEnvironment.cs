#nullable enable
using Advent.API.Models;
using Advent.API.Services;
using UnityEngine;

namespace Advent.API
{
    // Defines the available environments that the client can communicate with.
    public enum AGIEnvironment
    {
        /// <summary>
        /// Order gives the underlying values 0, 1, 2; reordering changes any stored numeric value.
        /// </summary>
        DEV,
        STAGE,
        PROD
    }

}
