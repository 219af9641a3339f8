/*
 * Holds the value stored as the edit target when this object is clicked.
 */
using UnityEngine;

public class GalleryEditObject : MonoBehaviour
{
    public string objectToEdit;
}
