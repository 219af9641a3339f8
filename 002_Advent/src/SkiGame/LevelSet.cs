using UnityEngine;

namespace SkiGame
{
    /// <summary>
    /// Empty component; it has no behaviour.
    /// </summary>
    public class LevelSet : MonoBehaviour
    {
        #region Unused
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
        #endregion
    }
}
