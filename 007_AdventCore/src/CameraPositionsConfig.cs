using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Camera position to use when entering the named scene through navigation.
    /// </summary>
    [System.Serializable]
    public class ReturnCameraPositionData
    {
        /// <summary>
        /// Must match the scene name exactly for the entry to be found.
        /// </summary>
        public string SceneName;
        public Vector3 CameraPosition;
    }

    [CreateAssetMenu(fileName = "CameraStartingPositionsConfig", menuName = "ScriptableObjects/Camera Starting Positions Config", order = 3)]
    public class CameraPositionsConfig : ScriptableObject
    {
        // for when the player enters a scene directly -> not from a nav button press
        public Vector3 DefaultStartingPosition;

        // to specify where the player should appear on the
        // map for each scene navigation
        public List<ReturnCameraPositionData> ReturnCameraPositions;
    }
}
