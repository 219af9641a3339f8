using UnityEngine;
using System.IO;

/// <summary>
/// Hidden once a saved JSON exists for this snowflake.
/// </summary>
public class GalleryDrawingBoundary : MonoBehaviour
{
    public string filename;

    // Start is called before the first frame update
    void Start()
    {
        string filepath = Application.persistentDataPath + "/" + filename + ".json";
        if (File.Exists(filepath))
        {
            gameObject.SetActive(false);
        }
    }
}
