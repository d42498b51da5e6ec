/*
 * Sets a button's sprite by name on Init and shows or hides it by playing its TweenScale forward
 * or in reverse. It allows or blocks clicks by toggling its BoxCollider, which Init disables
 * unless enabled is true.
 */
using UnityEngine;

public class CarButtonBehaviour : MonoBehaviour {

    public UISprite ButtonSprite;

    public void Init(string spritename, bool enabled = false)
    {
        ButtonSprite.spriteName = spritename;
        if(enabled)
        {
            EnableButton();
        }
        else
        {
            DisableButton();
        }
    }

	// Use this for initialization
	void Start () 
    {
    
	}
	
	// Update is called once per frame
	void Update () 
    {
        ButtonSprite.MakePixelPerfect();
	}

    public void ShowButton(){
        this.GetComponent<TweenScale>().PlayForward();
    }

    public void HideButton(){
        this.GetComponent<TweenScale>().PlayReverse();
    }

    public void EnableButton()
    {
        GetComponent<BoxCollider>().enabled = true;
    }

    public void DisableButton()
    {
        GetComponent<BoxCollider>().enabled = false;
    }
}
