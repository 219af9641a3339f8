using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggles an Image between the sprite it had at Start and swapSprite.
/// </summary>
public class ImageSwapper : MonoBehaviour 
{
    // Be aware this will only work the current image to the new image
    public Sprite swapImage;  //Set this in inspector and assign the sprite or image you want to swap
    // if your button will only swap once you may change this to private but if you want to be able to swap back don't change this
    private Sprite defaultImage;	// the image of the associated image component
    public Image Image;
	
	void Start () 
       {
		if(Image == null)
		{
			Image = GetComponent<Image>();		//try to get an image component if its not set in inspector
		}

		// Captured once at Start; later changes to the sprite from elsewhere are not seen as the
		// default.
		defaultImage = Image.sprite;		//set the default image based on incoming image, the "currently" set image
	}
	//add this function to a ui button or other function that needs to 
	//switch between the two images set
	public void SwapImage()
	{
        // Any sprite other than the default counts as swapped, so the toggle always returns to the
        // default next.
        if (Image.sprite == defaultImage)
        {
			Image.sprite = swapImage;
		}
		else
		{
			Image.sprite = defaultImage;
		}
		
	}

	public void SetDefault()
	{
		Image.sprite = defaultImage;
	}

	public void SetAlt()
	{
		Image.sprite = swapImage;
	}

}
