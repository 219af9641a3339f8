using UnityEngine;
using DG.Tweening;

public class SnowGlobe : MonoBehaviour, Advent.Core.IAdventEEToggle, Advent.Core.InteractiveObject
{
    //member vars
    Sequence ShakeGlobe;
    public SpriteRenderer snow;
    public bool isActive;
    float myY;
    public AudioClip sfx;

    private void Start()
    {
	    myY = gameObject.transform.position.y;
		// The sequence is kept alive and paused, so playEE can restart it on every tap.
		TweenParams tp = new TweenParams().SetEase(EaseFactory.StopMotion(14)).SetAutoKill(false);
        ShakeGlobe = DOTween.Sequence()
                            .Append(transform.DORotate(new Vector3(0, 0, 0), 0f))
                            .Append(transform.DORotate(new Vector3(0, 0, -13.2f), .33f))
                            .Append(transform.DORotate(new Vector3(0, 0, 18.3f), .25f))
                            .Append(transform.DORotate(new Vector3(0, 0, -8.7f), .25f))
                            .Append(transform.DORotate(new Vector3(0, 0, 0), .33f))
                            .Insert(0, transform.DOMoveY(myY + 0.25f, 1.25f)).SetEase(Ease.InOutSine)
                            .Append(transform.DOMoveY(myY, .5f))
                            .SetEase(Ease.InOutSine);
		ShakeGlobe.SetAs(tp);
		ShakeGlobe.Pause();
    }

    private void OnDestroy()
    {
        // KillAll stops every DOTween tween in the game, not only this globe's.
        DOTween.KillAll();
    }



    /// <summary>
    /// Returns the state to store: 1 for snow on, 0 for off. While the shake plays, taps only
    /// report the current state.
    /// </summary>
    public int playEE() {
			if (!ShakeGlobe.IsPlaying())
			{
				if (!isActive)
				{
					//play the animation 
					ShakeGlobe.Restart(true, -1);
					if (sfx != null)  { Advent.Core.SFXPlayer.instance.PlaySFXInterruptable(sfx); }
					//apply the new state
					showEE();
					//animation not complete
					return 1;

				}
				//svg is already on
				else
				{
					hideEE();
					return 0; //flip on next tap
				}

			}
			//anitmation just running just returns last running
			else
			{
				//if its on, return 1 to toggle on next tap
				if (isActive) { return 1; } 
				//if its off, return 0 to toggle on next tap
				else { return 0; }
			}
    }

    /// <summary>
    /// Sets alpha instantly with no fade. Any nonzero value counts as on.
    /// </summary>
    public void applyCurrentState(int apply) {
        if (apply == 0) {
            snow.color = new Color(1f, 1f, 1f, 0f);
            isActive = false;
        } else {
            snow.color = new Color(1f, 1f, 1f, 1f);
            isActive = true;
        }
    }


    private void showEE()
    {
        isActive = true;
        snow.DOFade(1f, 0.5f);
    }


    private void hideEE()
    {
        isActive = false;
        snow.DOFade(0f, 0.5f);
    }

}
